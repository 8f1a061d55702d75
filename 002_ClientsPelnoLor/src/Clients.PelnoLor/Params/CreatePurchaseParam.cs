/*
 * Six keys, each mapped by EnumMember to a lower snake_case name. A serializer that honours
 * EnumMember writes OrderNum as order_num.
 */
using System.Runtime.Serialization;

namespace Clients.PelnoLor.Params
{
    public enum CreatePurchaseParam
    {
        [EnumMember(Value = "order_num")] OrderNum,
        [EnumMember(Value = "items")] Items,
        [EnumMember(Value = "payment_type")] PaymentType,
        [EnumMember(Value = "discount")] Discount,
        [EnumMember(Value = "promocodes")] Promocodes,
        [EnumMember(Value = "attributes")] Attributes
    }
}
