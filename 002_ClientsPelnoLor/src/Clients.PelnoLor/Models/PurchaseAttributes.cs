/*
 * Purchase metadata for the service: payment and delivery types, open and close times, cashier
 * details, the earlier points total, optional string flags, and the restaurant, terminal group and
 * terminal it came from. Several members carry JsonIgnore and so never reach the JSON, while most
 * optional strings drop their key when null.
 */
using System;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class PurchaseAttributes
    {
        [JsonProperty("payment_type")]
        public string PaymentType { get; set; }

        [JsonProperty("delivery_type")]
        public string DeliveryType { get; set; }

        [JsonProperty("open_date_time")]
        public DateTime OpenDateTime { get; set; }

        /// <summary>
        /// CloseDateTime is nullable but sets no Ignore handling, unlike the string flags below.
        /// </summary>
        [JsonProperty("close_sate_time")]
        public DateTime? CloseDateTime { get; set; }

        [JsonProperty("cashier_id")]
        [JsonIgnore] // we are using [CashierName] instead
        public Guid? CashierId { get; set; }

        [JsonProperty("cashier_name")]
        public string CashierName { get; set; }

        [JsonProperty("cashier_role")]
        public string CashierRole { get; set; }

        /// <summary>
        /// As with CashierId, JsonIgnore takes precedence over the JsonProperty name, so waiter_id
        /// is neither written nor read; the same holds for employee_with_openshift.
        /// </summary>
        [JsonProperty("waiter_id")]
        [JsonIgnore]
        public Guid? WaiterId { get; set; }

        [JsonProperty("before_total_points")]
        public int? BeforeTotalPoints { get; set; }

        /// <summary>
        /// These string flags use NullValueHandling.Ignore, so a null leaves the key out of the
        /// JSON rather than sending null.
        /// </summary>
        [JsonProperty("not_discount", NullValueHandling = NullValueHandling.Ignore)]
        public string NotDiscount { get; set; }

        [JsonProperty("timeout", NullValueHandling = NullValueHandling.Ignore)]
        public string Timeout { get; set; }

        [JsonProperty("premium", NullValueHandling = NullValueHandling.Ignore)]
        public string Premium { get; set; }

        [JsonProperty("source", NullValueHandling = NullValueHandling.Ignore)]
        public string Source { get; set; }

        [JsonProperty("discount_deleted", NullValueHandling = NullValueHandling.Ignore)]
        public string DiscountDeleted { get; set; }

        /// <summary>
        /// CheckInByHand is a non-nullable bool, so the Ignore setting has nothing to skip and
        /// false is written as false.
        /// </summary>
        [JsonProperty("check_in_by_hand", NullValueHandling = NullValueHandling.Ignore)]
        public bool CheckInByHand { get; set; }

        [JsonProperty("iiko_restaurant_name")]
        public string IikoRestaurantName { get; set; }

        [JsonProperty("iiko_restaurant_address")]
        public string IikoRestaurantAddress { get; set; }

        /// <summary>
        /// The terminal group and terminal ids are non-nullable Guids, so null skipping does not
        /// apply to them.
        /// </summary>
        [JsonProperty("iiko_terminals_group_id")]
        public Guid IikoTerminalsGroupId { get; set; }

        [JsonProperty("iiko_terminals_group_name")]
        public string IikoTerminalsGroupName { get; set; }

        [JsonProperty("iiko_terminal_id")]
        public Guid IikoTerminalId { get; set; }

        [JsonProperty("iiko_terminal_name")]
        public string IikoTerminalName { get; set; }

        [JsonProperty("employee_with_openshift")]
        [JsonIgnore]
        public string EmployeeWithOpenshift { get; set; }

        [JsonProperty("payment_bin", NullValueHandling = NullValueHandling.Ignore)]
        public string PaymentBin { get; set; }

        /// <summary>
        /// The key holds a dot and capitals and must be given exactly as written, since it differs
        /// from the property name.
        /// </summary>
        [JsonProperty("Ready_to_YA.PAY", NullValueHandling = NullValueHandling.Ignore)]
        public string ReadyToYA { get; set; }
    }
}
