/*
 * Refund request body: branch, external operation id and refund amount, all three serialized as
 * JSON strings.
 */
using Newtonsoft.Json;

namespace ZallaTix.Sdk.Models
{
    public class RefundRequest
    {
        [JsonProperty("branchId")] 
        public string? BranchId { get; set; }

        [JsonProperty("externalOperationId")]
        public string? ExternalOperationId { get; set; }

        [JsonProperty("refundAmount")]
        public string? RefundAmount { get; set; }
    }
}
