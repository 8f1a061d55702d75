/*
 * Three keys. Barcode maps to identificator, and Phone and UserPhone give different texts.
 */
using System.Runtime.Serialization;

namespace Clients.PelnoLor.Params
{
    public enum UserIdParam
    {
        [EnumMember(Value = "phone")] Phone,
        [EnumMember(Value = "user_phone")] UserPhone,
        [EnumMember(Value = "identificator")] Barcode
    }
}
