/*
 * JSON model of a payment order, with a constructor that builds a one-item cart for a given sum
 * and a converter that reads reasonCode leniently.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ZallaTix.Sdk.Enums;
using ZallaTix.Sdk.Extensions;

namespace ZallaTix.Sdk.Models.YandexModels
{
    public class Order
    {
        [JsonProperty("currencyCode")]
        public string CurrencyCode { get; set; }

        [JsonProperty("cart")]
        public Cart Cart { get; set; }

        [JsonProperty("merchantId")]
        public string MerchantId { get; set; }

        [JsonProperty("orderAmount")]
        public string OrderAmount { get; set; }

        [JsonProperty("orderId")]
        public string OrderId { get; set; }

        [JsonProperty("paymentMethod")]
        public PaymentMethod PaymentMethod { get; set; }

        [JsonProperty("shippingMethod")]
        public object ShippingMethod { get; set; }

        [JsonProperty("metadata")]
        public object Metadata { get; set; }

        [JsonProperty("created")]
        public DateTime? Created { get; set; }

        [JsonProperty("updated")]
        public DateTime? Updated { get; set; }

        [JsonProperty("paymentStatus")]
        public PaymentStatus? PaymentStatus { get; set; }

        [JsonProperty("reason")]
        public object Reason { get; set; }

        [JsonProperty("reasonCode")]
        [JsonConverter(typeof(ReasonCodeConverter))]
        public ReasonCode? ReasonCode { get; set; }

        [JsonProperty("paymentUrl")]
        public string PaymentUrl { get; set; }

        [JsonProperty("isPrepayment")]
        public bool IsPrepayment { get; set; }

        [JsonProperty("fiscalContact")]
        public string FiscalContact { get; set; }

        [JsonProperty("splitCode")]
        public string SplitCode { get; set; }

        [JsonProperty("coolingPeriodExpiresAt")]
        public object CoolingPeriodExpiresAt { get; set; }

        /// <summary>
        /// The C# name Token maps to the JSON key quickpaySession.
        /// </summary>
        [JsonProperty("quickpaySession")]
        public string Token { get; set; }

        public Order()
        {
            
        }
        
        /// <summary>
        /// Puts the whole sum into a single item with ProductId "1", and the item and the cart
        /// total carry the same invariant-culture string. For example, 150.5m with count 2 gives
        /// Total "150.5" and Count "2"; count does not multiply the amount.
        /// </summary>
        public Order(string orderId, decimal sum, int count, string token, CultureInfo cultureInfo = null)
        {
            OrderId = orderId;
            Cart = new Cart()
            {
                Items = new List<Item>()
                {
                    new Item(){Total = sum.ToString(CultureInfo.InvariantCulture), ProductId = "1", Quantity = new Quantity(){Count = count.ToString()}, Title = "Продажа iiko"}
                },
                Total = new Total(){Amount = sum.ToString(CultureInfo.InvariantCulture)}
            };
            
            Token = token;
            // cultureInfo may be null because GetCurrencyCode then uses the current culture.
            CurrencyCode = cultureInfo.GetCurrencyCode();
            PaymentStatus = null;
        }

        /// <summary>
        /// Subclasses StringEnumConverter so writing keeps the base enum-as-string output, while
        /// reading maps bad strings to UNKNOWN instead of throwing.
        /// </summary>
        public class ReasonCodeConverter : StringEnumConverter
        {
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // A JSON null becomes null, matching the nullable property, so
                // GetCheckStatusPipeline sees no reason code.
                if (reader.TokenType == JsonToken.Null)
                {
                    return null; 
                }

                if (reader.TokenType == JsonToken.String)
                {
                    var stringValue = reader.Value?.ToString();
                    
                    // A blank string becomes UNKNOWN, not null, so it still counts as a reason
                    // code and stops PENDING polling in GetCheckStatusPipeline.
                    if (string.IsNullOrWhiteSpace(stringValue))
                    {
                        return Enums.ReasonCode.UNKNOWN;
                    }

                    // Matching ignores case, so "not_enough_funds" parses. Enum.TryParse also
                    // accepts numeric strings, even ones that match no named member.
                    if (Enum.TryParse<ReasonCode>(stringValue, true, out var parsedEnum))
                    {
                        return parsedEnum;
                    }

                    return Enums.ReasonCode.UNKNOWN;
                }

                // Tokens other than null and string, such as integers, are handled by the base
                // StringEnumConverter.
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
        }
    }
}
