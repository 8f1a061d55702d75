/*
 * Calls on a PelnoLor user: create, read, update and merge; tags and tag categories; action
 * balances; attributes and custom variables; marketing actions; and check-in. Most methods name
 * the user by a pair of an identifier kind and a value. Some take the phone as a string instead,
 * and GetUserTags has both forms.
 */
using System.Collections.Generic;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Models;
using Clients.PelnoLor.Params;
using Clients.PelnoLor.ResponceContent;
using RestSharp;

namespace Clients.PelnoLor.Interfaces
{
    public interface IUserClient
    {
        RestResponse<UserData> CreateUser(Dictionary<UserIdParam, object> userIdParams, Dictionary<CreateUserParam, object> requestParams = null);
        /// <summary>
        /// history defaults to 1 when the caller gives none.
        /// </summary>
        RestResponse<UserData> GetUserInfo(KeyValuePair<UserIdParam, object> userIdParam, int history = 1);
        RestResponse<UserData> UpdateUser(KeyValuePair<UserIdParam, object> userIdParam, Dictionary<UpdateUserParam, object> requestParams);
        RestResponse<UserData> MergeUsers(KeyValuePair<FromUserParam, object> fromUserIdParam, KeyValuePair<ToUserParam, object> toUserIdParam);
        RestResponse<CategoriesResponceContent> GetCategoriesList();
        RestResponse<CategoryTagsResponceContent> GetCategoryTags(string parent_id);
        RestResponse<UserTagsResponceContent> GetUserTags(string userPhone, List<string> tags = null);
        RestResponse<UserTagsResponceContent> GetUserTags(KeyValuePair<UserIdParam, object> userIdParam, List<string> tags = null);
        /// <summary>
        /// The tag list is optional here but required for AddUserTags.
        /// </summary>
        RestResponse<UserTagsResponseContent> DeleteUserTags(KeyValuePair<UserIdParam, object> userId, AddTagsParams requestParams, List<string> tags = null);
        RestResponse<UserTagsResponseContent> AddUserTags(KeyValuePair<UserIdParam, object> userId, AddTagsParams requestParams, List<string> tags);
        RestResponse<ActionsBalanceResponceContent> GetUserActionsBalance(KeyValuePair<UserIdParam, object> userIdParam);
        RestResponse<UserAttributesResponceContent> GetUserAttributes(string user_phone);
        /// <summary>
        /// Returns a plain response with no typed body.
        /// </summary>
        RestResponse AddCustomVar(string user_phone, string key, string value);
        RestResponse<MarketingActionsResponceContent> GetMarketingActions(string user_phone);
        RestResponse<BasePelnoLorResponceContent> CheckinStart(string user_phone);
        RestResponse<BasePelnoLorResponceContent> CheckinStop(string user_phone);
    }
}
