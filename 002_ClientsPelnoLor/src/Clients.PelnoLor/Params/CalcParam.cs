/*
 * Three keys, each tied by EnumMember to its snake_case text, e.g. Premium to premium_client_id.
 */
using System.Runtime.Serialization;

namespace Clients.PelnoLor.Params
{
    public enum CalcParam
    {
        [EnumMember(Value = "items")] Items,
        [EnumMember(Value = "promocodes")] Promocodes,
        [EnumMember(Value = "premium_client_id")] Premium
    }
}
