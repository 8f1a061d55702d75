/*
 * Looks up promo codes by number, with or without a user. SearchPromocode takes a nullable pair,
 * where null means no user; the other methods take a required or defaulted pair.
 */
using System.Collections.Generic;
using Clients.PelnoLor.Params;
using Clients.PelnoLor.ResponceContent;
using RestSharp;

namespace Clients.PelnoLor.Interfaces
{
    public interface IPromocodeClient
    {
        RestResponse<PromocodesResponceContent> GetPromocodeInfo(string number);
        RestResponse<PromocodesResponceContent> SearchPromocode(string number, KeyValuePair<UserIdParam, object>? userIdParam = null);
        RestResponse<PromocodesResponceContent> GetPromocodesForUser(KeyValuePair<UserIdParam, object> userIdParam, string number);
        RestResponse<CalcResponceContent> SearchPromocodeMtsPremium(Dictionary<CalcParam, object> requestParams, KeyValuePair<UserIdParam, object> userIdParam = default);
    }
}
