/*
 * A contract only, with no behaviour of its own. Every member works on one iikoFront order and
 * takes the IOperationService it acts through; on ShowPaymentConfirmView that service is optional
 * and defaults to null. AddYPaymentItem also takes an IViewManager. Because it extends the empty
 * IYPayPayment, an IYPayService fits anywhere that type is asked for.
 */
using System;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using ZallaTix.Sdk.Models;

namespace ZallaTix.Sdk.Interfaces
{
    /// <summary>The sale token, the QuickPay order id and the automatic payment item kept on an iikoFront order.</summary>
    public interface IYPayService : IYPayPayment
    {
        bool ShowPaymentConfirmView(IOrder order, IOperationService operationService = null);
        string GetToken(IOrder order, IOperationService operationService);
        void AddYToken(IOrder order, string token, IOperationService operationService);
        void AddYToken(PriroTiaData data, IOperationService operationService);
        void RemoveYToken(IOrder order, bool removePaymentItem, IOperationService operationService);
        /// <summary>
        /// Overload keyed by the order's id instead of an IOrder.
        /// </summary>
        void RemoveYToken(Guid orderId, bool removePaymentItem, IOperationService operationService);
        bool AddYPaymentItem(IOrder order, IOperationService operationService, IViewManager viewManager);
        string AddYOrderId(IOrder order, Guid transactionId, IOperationService operationService);
        string GetOrderId(IOrder order, IOperationService operationService);
    }
}
