/*
 * One key whose EnumMember text is from_user_phone; compare ToUserParam.
 */
using System.Runtime.Serialization;

namespace Clients.PelnoLor.Params
{
    public enum FromUserParam
    {
        [EnumMember(Value = "from_user_phone")] Phone
    }
}
