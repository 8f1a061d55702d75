/*
 * One key whose EnumMember text is to_user_phone, mirroring FromUserParam.
 */
using System.Runtime.Serialization;

namespace Clients.PelnoLor.Params
{
    public enum ToUserParam
    {
        [EnumMember(Value = "to_user_phone")] Phone
    }
}
