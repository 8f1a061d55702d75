using System.Runtime.Serialization;

namespace Clients.PelnoLor.Params
{
    public enum UserIdParam
    {
        [EnumMember(Value = "phone")] Phone,
        [EnumMember(Value = "user_phone")] UserPhone,
        [EnumMember(Value = "identificator")] Barcode
    }

    public enum FromUserParam
    {
        [EnumMember(Value = "from_user_id")] UserId,
        [EnumMember(Value = "from_user_phone")] Phone
    }

    public enum ToUserParam
    {
        [EnumMember(Value = "to_user_id")] UserId,
        [EnumMember(Value = "to_user_phone")] Phone
    }
}
