using System.Threading;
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
