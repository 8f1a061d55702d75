/*
 * Exercises the QuickPay payment, refund, sale-token and HTTP-client paths through QuickPayStand,
 * which joins a started plugin to a QuickPay server of its own. Tests with windows: true use the
 * stand's own kernel. Its view service takes scans from View.Scans and answers confirmations from
 * View.Confirm, so the scan window is driven by queued text. Payments go through the processor's
 * Pay and refunds through ReturnPayment. Results are read from the QuickPay server's orders and
 * requests, the order's data, the FailedPayments events and the plugin log.
 */
using System;
using System.Linq;
using System.Net.Http;
using Clients.General.HttpClient.Interfaces;
using Clients.General.HttpClient.Models.Configurations;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Extensions;
using Stubs.Services;
using Xunit;
using ZallaTix.Sdk.Services;

namespace Program.Tests.QuickPay
{
    [Collection(HostCollection.Name)]
    public class QuickPayTests
    {
        [Fact]
        public void Pay_TokenOnTheOrderPaysAndIsRemoved()
        {
            using var stand = new QuickPayStand();
            // The server knows this token as Paying, so the payment completes for 150 × 2 = 300.
            var order = stand.AddOrderWithToken("bst-1-of-a-sale", SaleTokenState.Paying, ("Soup", 150, 2));

            var transactionId = stand.Pay(order);

            // The QuickPay order id joins the order id and the transaction id with an underscore,
            // so each payment attempt has its own id.
            var quickPayOrder = stand.Server.QuickPay.FindOrder($"{order.Id}_{transactionId}");
            Assert.Equal(("COMPLETED", 300m, "bst-1-of-a-sale"), (quickPayOrder.PaymentStatus, quickPayOrder.Amount, quickPayOrder.Token));
            // The QuickPay order id is kept on the order, and the token is removed once paid.
            Assert.Equal(quickPayOrder.OrderId, stand.Service.GetOrderId(order, stand.Front));
            Assert.Null(stand.Service.GetToken(order, stand.Front));
            Assert.Empty(stand.FailedPayments);
            Assert.True(stand.Plugin.Logged("Get payment token"));
            // "bst-1" is a prefix of the token, so any logged token would match; only the step
            // name is logged.
            Assert.False(stand.Plugin.Logged("bst-1"));
        }

        [Fact]
        public void Pay_TokenFromTheScanWindowIsTakenFromItsLink()
        {
            using var stand = new QuickPayStand(windows: true);
            var order = stand.Front.AddOrder(("Tea", 90, 1));
            stand.Server.QuickPay.GiveToken("bst-2", SaleTokenState.Paying);
            // The surrounding spaces are trimmed, and the token is read from the link's token
            // parameter.
            stand.View.Scans.Enqueue(" https://pay.example/quickpay?token=bst-2 ");

            stand.Pay(order);

            Assert.Equal("COMPLETED", stand.Server.QuickPay.Orders.Values.Single().PaymentStatus);
        }

        [Fact]
        public void Pay_InvalidTokenIsRetriedThenFailsWithTheTokenMessage()
        {
            using var stand = new QuickPayStand(windows: true);
            var order = stand.Front.AddOrder(("Tea", 90, 1));
            stand.Service.AddYToken(order, "never-given", stand.Front);
            // Five scans are queued for a token the server never gave out.
            foreach (var _ in Enumerable.Range(0, 5))
                stand.View.Scans.Enqueue("never-given");

            var error = Assert.Throws<PaymentActionFailedException>(() => stand.Pay(order));

            Assert.Equal("Ошибка токена при оплате ZallaTix после 2 попыток", error.Message);
            Assert.Empty(stand.View.Scans);
            // One attempt with the token on the order plus five scanned ones makes six orders
            // requests, and the payment raises a single failed-payment event with the
            // invalid-token reason.
            Assert.Equal(6, stand.Server.Requests.Count(r => r.Path.EndsWith("quickpay/orders")));
            Assert.Equal(("QUICKPAY_INVALID_BST", order.Id), (stand.FailedPayments.Single().FailedReasonCode, stand.FailedPayments.Single().OrderId));
        }

        [Fact]
        public void Pay_ShortOfFundsIsRolledBackAndFailsWithItsMessage()
        {
            using var stand = new QuickPayStand();
            // A token in the ShortOfFunds state fails the payment with the funds message, sends a
            // rollback and leaves the QuickPay order FAILED.
            var order = stand.AddOrderWithToken("bst-poor", SaleTokenState.ShortOfFunds, ("Steak", 1200, 1));

            var error = Assert.Throws<PaymentActionFailedException>(() => stand.Pay(order));

            Assert.StartsWith("Недостаточно средств у покупателя", error.Message);
            Assert.Contains(stand.Server.Requests, r => r.Path.EndsWith("/rollback"));
            Assert.Equal("FAILED", stand.Server.QuickPay.Orders.Values.Single().PaymentStatus);
            Assert.Equal("NOT_ENOUGH_FUNDS", stand.FailedPayments.Single().FailedReasonCode);
        }

        [Fact]
        public void Pay_UnpaidServerErrorAndCancelledScanFail()
        {
            using var stand = new QuickPayStand();
            var unpaid = stand.AddOrderWithToken("bst-unpaid", SaleTokenState.Unpaid, ("Tea", 90, 1));
            // An Unpaid token fails with the general message and sends no rollback.
            Assert.Equal("Ошибка при оплате ZallaTix", Assert.Throws<PaymentActionFailedException>(() => stand.Pay(unpaid)).Message);
            Assert.DoesNotContain(stand.Server.Requests, r => r.Path.EndsWith("/rollback"));
            Assert.Equal("USER_DID_NOT_START_PAYMENT", stand.FailedPayments.Last().FailedReasonCode);

            var down = stand.AddOrderWithToken("bst-down", SaleTokenState.Paying, ("Tea", 90, 1));
            // The first request fails; the general message is shown, and the token is still
            // removed from the order.
            stand.Server.FailNextRequests = 1;
            Assert.Equal("Ошибка при оплате ZallaTix", Assert.Throws<PaymentActionFailedException>(() => stand.Pay(down)).Message);
            Assert.Null(stand.Service.GetToken(down, stand.Front));

            var rollbackUnseen = stand.AddOrderWithToken("bst-poor", SaleTokenState.ShortOfFunds, ("Tea", 90, 1));
            (stand.Server.PassNextRequests, stand.Server.FailNextRequests) = (3, 1);
            // Three requests pass and the next fails, so the error carries the 504 status instead
            // of the funds message.
            Assert.StartsWith("Ошибка \"504\"", Assert.Throws<PaymentActionFailedException>(() => stand.Pay(rollbackUnseen)).Message);

            var cancelled = stand.Front.AddOrder(("Tea", 90, 1));
            // With no token on the order, the payment fails with the invalid-payment-token reason.
            Assert.Throws<PaymentActionFailedException>(() => stand.Pay(cancelled));
            Assert.Equal("INVALID_PAYMENT_TOKEN", stand.FailedPayments.Last().FailedReasonCode);
        }

        [Fact]
        public void ReturnPayment_RefundsThePaidOrder()
        {
            using var stand = new QuickPayStand();
            var order = stand.AddOrderWithToken("bst-3", SaleTokenState.Paying, ("Soup", 150, 2));
            var transactionId = stand.Pay(order);

            // Refunding 300 marks the QuickPay order REFUNDED; a second refund of the same
            // transaction throws.
            stand.Processor.ReturnPayment(300, order.Id, stand.PaymentType.Id, transactionId, null, stand.Front.Cashier, null, stand.Front.ViewManager, null);

            Assert.Equal("REFUNDED", stand.Server.QuickPay.Orders.Values.Single().PaymentStatus);
            Assert.Throws<PaymentActionFailedException>(() =>
                stand.Processor.ReturnPayment(300, order.Id, stand.PaymentType.Id, transactionId, null, stand.Front.Cashier, null, stand.Front.ViewManager, null));
        }

        [Fact]
        public void SaleToken_AndTheAutomaticPaymentItem()
        {
            using var stand = new QuickPayStand();
            var order = stand.Front.AddOrder(("Soup", 150, 2));
            stand.Service.AddYToken(order, "bst-4", stand.Front);
            Assert.Equal("bst-4", stand.Service.GetToken(order, stand.Front));

            // With a token on the order, the item is added for the whole 300 with status None.
            Assert.True(stand.Service.AddYPaymentItem(order, stand.Front, stand.Front.ViewManager));
            Assert.Equal((300m, PaymentStatus.None), (order.PaymentItems.Single().Sum, order.PaymentItems.Single().Status));

            order.Items.Add(new Resto.Front.Api.InMemory.OrderItem { Name = "Tea", Price = 50 });
            // The front's next submit reports the order as modified elsewhere, yet the item still
            // ends at 300 + 50 = 350.
            stand.Front.ModifiedElsewhereSubmits = 1;
            stand.Service.AddYPaymentItem(order, stand.Front, stand.Front.ViewManager);
            Assert.Equal(350m, order.PaymentItems.Single().Sum);

            order.Items.Clear();
            // An empty order loses its QuickPay item.
            stand.Service.AddYPaymentItem(order, stand.Front, stand.Front.ViewManager);
            Assert.Empty(order.PaymentItems);

            stand.Service.RemoveYToken(order, true, stand.Front);
            Assert.Null(stand.Service.GetToken(order, stand.Front));
            // A new order without a token gets no item, and the call returns false.
            Assert.False(stand.Service.AddYPaymentItem(stand.Front.AddOrder(("Tea", 50, 1)), stand.Front, stand.Front.ViewManager));
        }

        [Fact]
        public void PaymentConfirm_CancelRemovesThePaymentItem()
        {
            using var stand = new QuickPayStand(windows: true);
            var order = stand.Front.AddOrder(("Soup", 150, 2));
            stand.Service.AddYToken(order, "bst-5", stand.Front);
            // Confirming sets the use flag to "True"; refusing removes the payment item and sets
            // the flag to an empty string.
            Assert.True(stand.Service.ShowPaymentConfirmView(order));
            Assert.Equal("True", order.ExternalData[PriroTiaService.UsePriroTiaAttributeKey]);

            stand.Service.AddYPaymentItem(order, stand.Front, stand.Front.ViewManager);
            stand.View.Confirm = false;
            Assert.False(stand.Service.ShowPaymentConfirmView(order));
            Assert.Empty(order.PaymentItems);
            Assert.Equal("", order.ExternalData[PriroTiaService.UsePriroTiaAttributeKey]);
        }

        [Fact]
        public async System.Threading.Tasks.Task HttpClientModule_ClientReachesTheServer()
        {
            using var stand = new QuickPayStand();
            var factory = stand.Kernel.Get<IGenericHttpClient.Factory>();

            // The factory's client reaches the server: an unknown order gives 404 with
            // ORDER_NOT_FOUND, and the plugin logs the path with its status.
            using var client = factory(new HttpClientOptions { BaseAddress = stand.Server.BaseUrl, Headers = { ["Authorization"] = "Api-Key k" } });
            using var response = await client.SendAsync(HttpMethod.Get, "api/merchant/v1/orders/none");

            Assert.Equal(404, (int)response.StatusCode);
            Assert.Equal("ORDER_NOT_FOUND", (await client.ReadAsync<ZallaTix.Sdk.Models.Response<object>>(response)).ReasonCode);
            Assert.True(stand.Plugin.Logged("api/merchant/v1/orders/none: 404"));
        }
    }
}
