/*
 * Creates, deletes and calculates purchases from parameter dictionaries and an optional user. It
 * also reads and creates the purchase attributes that CheckDepartmentAttributeWorker keeps in line
 * with PurchaseAttributes.
 */
using System.Collections.Generic;
using Clients.PelnoLor.Params;
using Clients.PelnoLor.ResponceContent;
using RestSharp;

namespace Clients.PelnoLor.Interfaces
{
    public interface IPurchaseClient
    {
        RestResponse<PurchaseResponceContent> CreatePurchase(Dictionary<CreatePurchaseParam, object> requestParams, KeyValuePair<UserIdParam, object> userIdParam = default);
        RestResponse<DeletedPurchaseResponceContent> DeletePurchase(string orderNum);
        RestResponse<PurchaseAttributeResponseContent> GetPurchaseAttribute();
        RestResponse<CreatePurchaseAttributeResponseContent> CreatePurchaseAttribute(string attributeName);
        RestResponse<CalcResponceContent> Calc(Dictionary<CalcParam, object> requestParams, KeyValuePair<UserIdParam, object> userIdParam = default);
    }
}
