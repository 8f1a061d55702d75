/*
 * One key, FirstName, whose EnumMember text is name, not first_name.
 */
using System.Runtime.Serialization;

namespace Clients.PelnoLor.Params
{
    public enum CreateUserParam
    {
        [EnumMember(Value = "name")] FirstName
    }
}
