/*
 * Lets PelnoLor clients add a parameter keyed by an enum, using the member's EnumMember value as
 * the query name and the general value formatting.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Clients.General.Extensions;
using RestSharp;

namespace Clients.PelnoLor.Extensions
{
    public static class RestRequestExtensions
    {
        /// <summary>
        /// Adds a parameter whose query name is the <see cref="EnumMemberAttribute"/> of its key.
        /// </summary>
        public static RestRequest AddParameterIfNotNull<TParam>(this RestRequest request, KeyValuePair<TParam, object> parameter)
            where TParam : struct, Enum
        {
            // A null value skips the parameter, so a default pair adds nothing.
            return parameter.Value == null ? request : request.AddParameterIfNotNull(parameter.Key.GetQueryName(), parameter.Value);
        }

        public static string GetQueryName<TParam>(this TParam parameter) where TParam : struct, Enum
        {
            var name = parameter.ToString();
            // A member without EnumMember is sent under its own name.
            return typeof(TParam).GetField(name)?.GetCustomAttribute<EnumMemberAttribute>()?.Value ?? name;
        }
    }
}
