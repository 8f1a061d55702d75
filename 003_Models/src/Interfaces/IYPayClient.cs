using System;
using System.Threading;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using ZallaTix.Sdk.Models;

namespace ZallaTix.Sdk.Interfaces
{
    /// <summary>The QuickPay API; each call answers null when the server can't be reached.</summary>
    public interface IYPayClient
    {
        Response<PaymentResponse> Pay(string transactionId, decimal sum, string token);

        Response<StatusResponse> CheckStatus(string transactionId, CancellationToken cancellationToken = default);

        Response<RollbackResponse> Rollback(string transactionId);

        Response<RefundResponse> Refund(string transactionId, decimal sum, CancellationToken cancellationToken = default);
    }

    /// <summary>A QuickPay payment on an order.</summary>
    public interface IYPayPayment
    {
    }

    /// <summary>The sale token, the QuickPay order id and the automatic payment item kept on an iikoFront order.</summary>
    public interface IYPayService : IYPayPayment
    {
        bool ShowPaymentConfirmView(IOrder order, IOperationService operationService = null);
        string GetToken(IOrder order, IOperationService operationService);
        void AddYToken(IOrder order, string token, IOperationService operationService);
        void AddYToken(PriroTiaData data, IOperationService operationService);
        void RemoveYToken(IOrder order, bool quiet, IOperationService operationService);
        void RemoveYToken(Guid orderId, bool isStoreLevel, IOperationService operationService);
        bool AddYPaymentItem(IOrder order, IOperationService operationService, IViewManager viewManager);
        string AddYOrderId(IOrder order, Guid transactionId, IOperationService operationService);
        string GetOrderId(IOrder order, IOperationService operationService);
    }

    /// <summary>The QuickPay windows; each throws CancellationOperationException when the cashier cancels.</summary>
    public interface IYPayViewService
    {
        /// <summary>Asks the cashier to scan the guest's QuickPay code and returns what was scanned.</summary>
        string ShowScanRequestHandlingView();

        /// <summary>Asks the cashier to confirm the QuickPay payment.</summary>
        void ShowPaymentConfirmView();
    }
}
