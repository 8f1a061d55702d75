/*
 * Five keys mapped by EnumMember to snake_case names; FirstName and LastName become name and
 * surname, not first_name.
 */
using System.Runtime.Serialization;

namespace Clients.PelnoLor.Params
{
    public enum UpdateUserParam
    {
        [EnumMember(Value = "name")] FirstName,
        [EnumMember(Value = "surname")] LastName,
        [EnumMember(Value = "middle_name")] MiddleName,
        [EnumMember(Value = "birth_date")] BirthDate,
        [EnumMember(Value = "sex")] Sex
    }
}
