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
}
