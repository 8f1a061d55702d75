/*
 * JSON model of one payment operation. Amount is kept as a string, type and status deserialize
 * into enums, and Reason and Params stay untyped.
 */
using System;
using Newtonsoft.Json;
using ZallaTix.Sdk.Enums;

namespace ZallaTix.Sdk.Models.YandexModels
{
    public class Operation
    {
        [JsonProperty("operationId")]
        public Guid OperationId { get; set; }

        [JsonProperty("operationType")]
        public OperationType OperationType { get; set; }

        [JsonProperty("orderId")]
        public string OrderId { get; set; }

        [JsonProperty("amount")]
        public string Amount { get; set; }

        [JsonProperty("status")]
        public Status Status { get; set; }

        [JsonProperty("reason")]
        public object Reason { get; set; }

        [JsonProperty("params")]
        public object Params { get; set; }

        [JsonProperty("externalOperationId")]
        public string ExternalOperationId { get; set; }

        /// <summary>
        /// Created and Updated are not nullable, so a missing key leaves DateTime.MinValue, and a
        /// JSON null makes deserialization throw.
        /// </summary>
        [JsonProperty("created")]
        public DateTime Created { get; set; }

        [JsonProperty("updated")]
        public DateTime Updated { get; set; }

        [JsonProperty("approvalCode")]
        public string ApprovalCode { get; set; }
    }
}
