// Stand-in for the QuickPay payment API: pay with a sale token, order status, rollback and refund, kept in memory.
// A payment service: it answers unpaid unless a test marked the sale token as paying.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Stubs.Services
{
    public enum SaleTokenState
    {
        /// <summary>The order is made, then fails: the guest did not pay.</summary>
        Unpaid,
        /// <summary>The guest pays: the order completes.</summary>
        Paying,
        /// <summary>The order waits with NOT_ENOUGH_FUNDS until it is rolled back.</summary>
        ShortOfFunds
    }

    public class QuickPayApi
    {
        public class QuickPayOrder
        {
            public string OrderId, Token, PaymentStatus, ReasonCode;
            public decimal Amount, Refunded;
        }

        private readonly object _sync = new object();
        private readonly Dictionary<string, SaleTokenState> _tokens = new Dictionary<string, SaleTokenState>();

        public Dictionary<string, QuickPayOrder> Orders { get; } = new Dictionary<string, QuickPayOrder>();

        /// <summary>A sale token that a guest's QuickPay app gave.</summary>
        public void GiveToken(string token, SaleTokenState state = SaleTokenState.Unpaid)
        {
            lock (_sync) _tokens[token] = state;
        }

        public QuickPayOrder FindOrder(string orderId)
        {
            lock (_sync) return Orders.TryGetValue(orderId, out var order) ? order : null;
        }

        private static StubResponse Answer(int code, object data = null, string reasonCode = null, string reason = null) =>
            StubResponse.Status(code, new JObject
            {
                ["code"] = code,
                ["status"] = code == 200 ? "success" : "fail",
                ["data"] = data == null ? null : JToken.FromObject(data),
                ["reasonCode"] = reasonCode,
                ["reason"] = reason
            });

        public StubResponse Handle(StubRequest request)
        {
            if (!request.Path.StartsWith("api/merchant/"))
                return null;
            if (!(request.Headers["Authorization"] ?? string.Empty).StartsWith("Api-Key "))
                return Answer(401, reasonCode: "MERCHANT_AUTH_ERROR", reason: "no merchant key");

            var parts = request.Path.Split('/');
            lock (_sync)
            {
                if (request.Method == "POST" && request.Path == "api/merchant/v1/quickpay/orders")
                    return Pay(JObject.Parse(request.Body));
                if (parts.Length < 5 || parts[3] != "orders")
                    return null;
                if (!Orders.TryGetValue(Uri.UnescapeDataString(parts[4]), out var order))
                    return Answer(404, reasonCode: "ORDER_NOT_FOUND", reason: "order not found");
                if (request.Method == "GET" && parts.Length == 5)
                    return Answer(200, Status(order));
                if (request.Method == "POST" && parts.Length == 6 && parts[5] == "rollback")
                    return Rollback(order);
                if (request.Method == "POST" && parts.Length == 6 && parts[5] == "refund")
                    return Refund(order, JObject.Parse(request.Body));
                return null;
            }
        }

        private StubResponse Pay(JObject body)
        {
            var token = (string)body["quickpaySession"];
            var orderId = (string)body["orderId"];
            if (token == null || !_tokens.TryGetValue(token, out var state))
                return Answer(400, reasonCode: "QUICKPAY_INVALID_BST", reason: "invalid sale token");
            if (string.IsNullOrEmpty(orderId) || Orders.ContainsKey(orderId))
                return Answer(400, reasonCode: "INVALID_REQUEST", reason: "Quickpay payment already exists");

            var order = new QuickPayOrder
            {
                OrderId = orderId,
                Token = token,
                Amount = decimal.Parse((string)body["cart"]?["total"]?["amount"] ?? "0", CultureInfo.InvariantCulture)
            };
            switch (state)
            {
                case SaleTokenState.Paying:
                    order.PaymentStatus = "COMPLETED";
                    break;
                case SaleTokenState.ShortOfFunds:
                    order.PaymentStatus = "PENDING";
                    order.ReasonCode = "NOT_ENOUGH_FUNDS";
                    break;
                default:
                    order.PaymentStatus = "FAILED";
                    order.ReasonCode = "USER_DID_NOT_START_PAYMENT";
                    break;
            }

            Orders[orderId] = order;
            return Answer(200, new { quickpayPaymentStatus = order.PaymentStatus });
        }

        private static object Status(QuickPayOrder order) => new
        {
            order = new
            {
                orderId = order.OrderId,
                orderAmount = order.Amount.ToString(CultureInfo.InvariantCulture),
                paymentStatus = order.PaymentStatus,
                reasonCode = order.ReasonCode
            }
        };

        private static StubResponse Rollback(QuickPayOrder order)
        {
            if (order.PaymentStatus != "PENDING")
                return Answer(400, reasonCode: "INVALID_REQUEST", reason: $"an order {order.PaymentStatus} can't be rolled back");
            order.PaymentStatus = "FAILED";
            return Answer(200, new { });
        }

        private static StubResponse Refund(QuickPayOrder order, JObject body)
        {
            var amount = decimal.Parse((string)body["refundAmount"] ?? "0", CultureInfo.InvariantCulture);
            if (order.PaymentStatus != "COMPLETED" && order.PaymentStatus != "PARTIALLY_REFUNDED" || amount <= 0 || order.Refunded + amount > order.Amount)
                return Answer(400, reasonCode: "INVALID_AMOUNT", reason: $"can't refund {amount} of an order {order.PaymentStatus}");
            order.Refunded += amount;
            order.PaymentStatus = order.Refunded == order.Amount ? "REFUNDED" : "PARTIALLY_REFUNDED";
            return Answer(200, new
            {
                operation = new
                {
                    operationId = Guid.NewGuid(),
                    operationType = "REFUND",
                    orderId = order.OrderId,
                    amount = amount.ToString(CultureInfo.InvariantCulture),
                    status = "SUCCESS",
                    externalOperationId = (string)body["externalOperationId"]
                }
            });
        }
    }
}
