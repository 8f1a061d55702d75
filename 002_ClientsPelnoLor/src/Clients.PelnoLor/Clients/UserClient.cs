/*
 * Wraps the user-related endpoints of the remote API. Each public method reads LoginClient.Config,
 * builds a fresh RestClient through the base CreateClient, adds query parameters to a GET request
 * and returns the typed RestResponse. Lookups such as categories, tags, balance, attributes and
 * marketing actions go through CachedExecute with the shared AppCache. Calls that change data,
 * such as create, update, merge, tag changes, custom vars and check-in, go through Execute or
 * SafeExecute with the logger. Exceptions raised while building or sending a request are logged
 * and returned as a RestResponse carrying ErrorException and ErrorMessage instead of propagating.
 * Each RestClient is disposed when its method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Enums;
using Clients.PelnoLor.Extensions;
using Clients.PelnoLor.Interfaces;
using Clients.PelnoLor.Models;
using Clients.PelnoLor.Params;
using Clients.PelnoLor.ResponceContent;
using RestSharp;
using Serilog;
using TerminalMonitoring.Sdk.Interfaces;
using Clients.General;
using Clients.General.Extensions;
using LazyCache;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Clients
{
    /// <summary>
    /// Inherits Logger, AppCache and LoginClient from BaseClient; every method reads
    /// LoginClient.Config first, so LoginClient must be non-null before any call.
    /// </summary>
    public class UserClient : BaseClient, IUserClient
    {
        /// <summary>
        /// All paths are relative to the config's Server base URL set in CreateClient; every
        /// request below is sent as GET, including the ones that create, update, merge or delete.
        /// </summary>
        private const string UriPathForAdd = "api/v2/users/add";
        private const string UriPathForGetInfo = "api/v2/users/info";
        private const string UriPathForUpdate = "api/v2/users/update";
        private const string UriPathForMerge = "api/v2/users/merge";
        private const string UriPathForGetCategoriesList = "api/v2/tags/tree/flat-categories-list";
        private const string UriPathForGetCategoryTagList = "api/v2/tags/tree/flat-list";
        private const string UriPathForGetTagList = "api/v2/users/tags/list";
        private const string UriPathForAddTagList = "api/v2/users/tags/add/";
        private const string UriPathForRemoveTagList = "api/v2/users/tags/delete/";
        private const string UriPathForGetActionsBalance = "api/v2/marketing-actions/balance";
        private const string UriPathForGetUserAttributes = "api/v2/users/attributes/get-values-by-user";
        private const string UriPathForAddCustomVars = "api/v2/users/custom-vars/add";
        private const string UriPathForMarketingActions = "api/v2/marketing-actions/list";
        private const string UriPathForCheckinStart = "api/v2/users/checkin/start";
        private const string UriPathForCheckinStop = "api/v2/users/checkin/stop";
        /// <summary>
        /// Serves both as the default for the history argument of GetUserInfo and as the only value
        /// for which that call goes through CachedExecute.
        /// </summary>
        private const int HistoryDefaultValue = 1;

        /// <summary>
        /// All four dependencies go to the base constructor; LoginClient later supplies both the
        /// config and the authenticator for every request.
        /// </summary>
        public UserClient(ILoginClient loginClient, ILogger logger, IRequestItemProcessingService processingService, IAppCache appCache)
            : base(loginClient, logger, processingService, appCache)
        {

        }

        /// <summary>
        /// Create user
        /// </summary>
        /// <param name="userIdParams">List of params for create user</param>        
        /// <param name="requestParams">Optional request params</param>
        /// <returns>UserData</returns>
        public RestResponse<UserData> CreateUser(Dictionary<UserIdParam, object> userIdParams, Dictionary<CreateUserParam, object> requestParams = null)
        {
            // Read outside the try: a failing config read or CreateClient call, for example a
            // Server value that is not a valid URI, throws to the caller instead of becoming an
            // error response.
            var pelnolorConfig = LoginClient.Config;
            using (var restClient = CreateClient(pelnolorConfig, LoginClient))
            {
                try
                {
                    // A per-request 10-second timeout is set here in place of the client's
                    // 5-second default from CreateClient.
                    var request = new RestRequest
                    {
                        Resource = UriPathForAdd,
                        Method = Method.Get,
                        Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds
                    };

                    // Entries with null values are dropped before being added; a null userIdParams
                    // dictionary makes Where throw, which the catch turns into an error response.
                    // Identity parameters are added before the optional ones.
                    userIdParams.Where(param => param.Value != null).ToList().ForEach(param =>
                    {
                        request.AddParameterIfNotNull(param);
                    });

                    // requestParams is optional; when it is null only the identity parameters are
                    // sent.
                    if (requestParams != null)
                    {
                        requestParams.Where(param => param.Value != null).ToList().ForEach(param =>
                        {
                            request.AddParameterIfNotNull(param);
                        });
                    }

                    // Goes through Execute with the logger, not through CachedExecute.
                    return restClient.Execute<UserData>(request, Logger);
                }
                catch (Exception ex)
                {
                    // Any exception inside the try ends here; the caller gets a response with no
                    // data whose ErrorException and ErrorMessage hold the failure, so callers must
                    // inspect those fields rather than catch. The other methods follow the same
                    // pattern.
                    Logger.Error(ex, "An error occurred while creating the user: {ErrorMessage}", ex.Message);

                    var response = new RestResponse<UserData>
                    {
                        ErrorException = ex,
                        ErrorMessage = ex.Message
                    };

                    return response;
                }
            }
        }


        /// <summary>
        /// Gets the core info of a client
        /// </summary>
        /// <param name="userIdParam">UserId param</param>
        /// <param name="history">Get user history same day as response</param>
        /// <returns>UserData</returns>
        public RestResponse<UserData> GetUserInfo(KeyValuePair<UserIdParam, object> userIdParam, int history = HistoryDefaultValue)
        {
            // Same structure as CreateUser: config read and client creation outside the try,
            // request building and execution inside it.
            var pelnolorConfig = LoginClient.Config;
            using (var restClient = CreateClient(pelnolorConfig, LoginClient))
            {
                try
                {
                    var request = new RestRequest
                    {
                        Resource = UriPathForGetInfo,
                        Method = Method.Get,
                        Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds
                    };

                    request.AddParameterIfNotNull(userIdParam);
                    // history is always sent, even when it has its default value.
                    request.AddParameterIfNotNull("history", history);

                    // Only the default history of 1 goes through CachedExecute, with no logger;
                    // any other value, for example history = 0, is sent through Execute with the
                    // logger.
                    if (history == HistoryDefaultValue)
                    {
                        return restClient.CachedExecute<UserData>(request, null, AppCache);
                    }
                    else
                    {
                        return restClient.Execute<UserData>(request, Logger);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while requesting user information: {ErrorMessage}", ex.Message);

                    var response = new RestResponse<UserData>
                    {
                        ErrorException = ex,
                        ErrorMessage = ex.Message
                    };

                    return response;
                }
            }
        }

        /// <summary>
        /// Updates a client's contact information
        /// </summary>
        /// <param name="userIdParam">UserId param</param>
        /// <returns>UserData</returns>
        public RestResponse<UserData> UpdateUser(KeyValuePair<UserIdParam, object> userIdParam, Dictionary<UpdateUserParam, object> requestParams)
        {
            var pelnolorConfig = LoginClient.Config;
            using (var restClient = CreateClient(pelnolorConfig, LoginClient))
            {
                try
                {
                    // No per-request timeout is set here, unlike CreateUser and GetUserInfo.
                    var request = new RestRequest
                    {
                        Resource = UriPathForUpdate,
                        Method = Method.Get
                    };

                    request.AddParameterIfNotNull(userIdParam);

                    // requestParams is required: a null dictionary makes Where throw and yields an
                    // error response, while null-valued entries are skipped.
                    requestParams.Where(param => param.Value != null).ToList().ForEach(param =>
                    {
                        request.AddParameterIfNotNull(param);
                    });

                    return restClient.Execute<UserData>(request, Logger);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while updating user data: {ErrorMessage}", ex.Message);

                    var response = new RestResponse<UserData>
                    {
                        ErrorException = ex,
                        ErrorMessage = ex.Message
                    };

                    return response;
                }

            }
        }

        /// <summary>
        /// Merge user accounts.
        /// </summary>
        /// <param name="fromUserIdParam">pelnolorUserId or phone of user to be merged with the profile of “to_user_…”</param>
        /// <param name="toUserIdParam">pelnolorUserId or phone of user to be merged with the profile of “from_user_…”</param>        
        /// <returns>UserData</returns>
        public RestResponse<UserData> MergeUsers(KeyValuePair<FromUserParam, object> fromUserIdParam,
            KeyValuePair<ToUserParam, object> toUserIdParam)
        {
            var pelnolorConfig = LoginClient.Config;
            using (var restClient = CreateClient(pelnolorConfig, LoginClient))
            {
                try
                {
                    var request = new RestRequest
                    {
                        Resource = UriPathForMerge,
                        Method = Method.Get
                    };

                    // Source and target identities go into one request, source first; with a null
                    // Value in either pair the merge still proceeds with whatever
                    // AddParameterIfNotNull adds.
                    request.AddParameterIfNotNull(fromUserIdParam);
                    request.AddParameterIfNotNull(toUserIdParam);

                    return restClient.Execute<UserData>(request, Logger);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while merging users: {ErrorMessage}", ex.Message);

                    var response = new RestResponse<UserData>
                    {
                        ErrorException = ex,
                        ErrorMessage = ex.Message
                    };

                    return response;
                }

            }
        }

        /// <summary>
        /// Gets the flat-categories list
        /// </summary>        
        /// <returns>CategoriesResponceContent</returns>
        public RestResponse<CategoriesResponceContent> GetCategoriesList()
        {
            var pelnolorConfig = LoginClient.Config;
            using (var restClient = CreateClient(pelnolorConfig, LoginClient))
            {
                try
                {
                    var request = new RestRequest
                    {
                        Resource = UriPathForGetCategoriesList,
                        Method = Method.Get
                    };

                    // Passed to CachedExecute with AppCache and a 30-minute span; the request
                    // carries no user-specific parameters.
                    return restClient.CachedExecute<CategoriesResponceContent>(request, null, AppCache, TimeSpan.FromMinutes(30));
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while getting categories list: {ErrorMessage}", ex.Message);

                    var response = new RestResponse<CategoriesResponceContent>
                    {
                        ErrorException = ex,
                        ErrorMessage = ex.Message
                    };

                    return response;
                }
            }
        }

        /// <summary>
        /// Gets the category tags list
        /// </summary>        
        /// <returns>CategoryTagsResponceContent</returns>
        public RestResponse<CategoryTagsResponceContent> GetCategoryTags(string parent_id)
        {
            var pelnolorConfig = LoginClient.Config;
            using (var restClient = CreateClient(pelnolorConfig, LoginClient))
            {
                try
                {
                    // Paging is fixed: per_page is always 1000 and page always 1, and no further
                    // page is requested.
                    var per_page = "1000";
                    var page = "1";
                    var request = new RestRequest
                    {
                        Resource = UriPathForGetCategoryTagList,
                        Method = Method.Get
                    };
                    request.AddParameter("per_page", per_page);
                    request.AddParameter("page", page);
                    // parent_id is added with plain AddParameter rather than
                    // AddParameterIfNotNull.
                    request.AddParameter("parent_id", parent_id);

                    // Sent through CachedExecute with AppCache and a 30-minute span, like the
                    // categories list.
                    return restClient.CachedExecute<CategoryTagsResponceContent>(request, null, AppCache, TimeSpan.FromMinutes(30));
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while getting category tags: {ErrorMessage}", ex.Message);

                    var response = new RestResponse<CategoryTagsResponceContent>
                    {
                        ErrorException = ex,
                        ErrorMessage = ex.Message
                    };

                    return response;
                }
            }
        }

        /// <summary>
        /// Gets the tag list of a client
        /// </summary>
        /// <param name="userPhone">User phone</param>
        /// <param name="tags">Tags list</param>
        /// <returns>UserTagsResponceContent</returns>
        public RestResponse<UserTagsResponceContent> GetUserTags(string userPhone, List<string> tags = null)
        {
            // Phone-only overload: wraps the phone as a UserPhone identity pair and delegates, so
            // both overloads share one request path.
            return GetUserTags(new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, userPhone), tags);
        }

        /// <summary>
        /// Gets the tag list of a client
        /// </summary>
        /// <param name="userIdParam">UserId param</param>
        /// <param name="tags">Tags list</param>
        /// <returns>UserTagsResponceContent</returns>
        public RestResponse<UserTagsResponceContent> GetUserTags(KeyValuePair<UserIdParam, object> userIdParam, List<string> tags = null)
        {
            var pelnolorConfig = LoginClient.Config;
            using (var restClient = CreateClient(pelnolorConfig, LoginClient))
            {
                try
                {
                    var request = new RestRequest
                    {
                        Resource = UriPathForGetTagList,
                        Method = Method.Get
                    };

                    request.AddParameterIfNotNull(userIdParam);
                    // The tags list is passed as the list object itself, not joined into a comma
                    // string as in AddUserTags and DeleteUserTags.
                    request.AddParameterIfNotNull("tags", tags);

                    // Goes through CachedExecute with AppCache and no explicit span or logger.
                    return restClient.CachedExecute<UserTagsResponceContent>(request, null, AppCache);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while getting user tags: {ErrorMessage}", ex.Message);

                    var response = new RestResponse<UserTagsResponceContent>
                    {
                        ErrorException = ex,
                        ErrorMessage = ex.Message
                    };

                    return response;
                }

            }
        }

        /// <summary>
        /// Delete a tag from the user's list of tags
        /// </summary>
        /// <param name="userId">Params name - "user_id"</param>
        /// <param name="requestParams">Params - "Params"</param>
        /// <param name="tags">Params name - "tags"</param>
        /// <returns>UserTagsResponseContent</returns>
        public RestResponse<UserTagsResponseContent> DeleteUserTags(KeyValuePair<UserIdParam, object> userId,
            AddTagsParams requestParams,
            List<string> tags = null)
        {
            var pelnolorConfig = LoginClient.Config;
            using (var restClient = CreateClient(pelnolorConfig, LoginClient))
            {
                try
                {
                    var request = new RestRequest
                    {
                        Resource = UriPathForRemoveTagList,
                        Method = Method.Get
                    };

                    // Overwrites StoreDepartmentId on the caller's own AddTagsParams object with
                    // the configured value before serialization; a null requestParams throws here
                    // and becomes an error response.
                    requestParams.StoreDepartmentId = pelnolorConfig.StoreDepartmentId;
                    request.AddParameterIfNotNull(userId);
                    // A null tags list is passed on as null; otherwise tags are comma-joined, e.g.
                    // vip and new become "vip,new".
                    request.AddParameterIfNotNull("tags", tags == null ? null : string.Join(",", tags));
                    // requestParams goes as one compact JSON string in the params parameter, with
                    // null properties left out, so only set fields plus the department id are
                    // sent.
                    request.AddParameterIfNotNull("params", JsonConvert.SerializeObject(requestParams, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));

                    // Goes through Execute with the logger, not through CachedExecute.
                    return restClient.Execute<UserTagsResponseContent>(request, Logger);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while adding user tags: {ErrorMessage}", ex.Message);

                    var response = new RestResponse<UserTagsResponseContent>
                    {
                        ErrorException = ex,
                        ErrorMessage = ex.Message
                    };

                    return response;
                }
            }
        }
        /// <summary>
        /// Add tags to the user's list of tags
        /// </summary>
        /// <param name="userId">Params name - "user_id"</param>
        /// <param name="requestParams">Params - "Params"</param>
        /// <param name="tags">Params name - "tags"</param>
        /// <returns>UserTagsResponseContent</returns>
        public RestResponse<UserTagsResponseContent> AddUserTags(KeyValuePair<UserIdParam, object> userId,
            AddTagsParams requestParams, 
            List<string> tags)
        {
            var pelnolorConfig = LoginClient.Config;
            using (var restClient = CreateClient(pelnolorConfig, LoginClient))
            {
                try
                {
                    var request = new RestRequest
                    {
                        Resource = UriPathForAddTagList,
                        Method = Method.Get
                    };

                    // As in DeleteUserTags, the caller's AddTagsParams object receives the
                    // configured StoreDepartmentId.
                    requestParams.StoreDepartmentId = pelnolorConfig.StoreDepartmentId;
                    request.AddParameterIfNotNull(userId);
                    // Unlike DeleteUserTags, tags has no null guard: string.Join throws
                    // ArgumentNullException on a null list, which the catch returns as an error
                    // response; an empty list joins to an empty string.
                    request.AddParameterIfNotNull("tags", string.Join(",", tags));
                    request.AddParameterIfNotNull("params", JsonConvert.SerializeObject(requestParams, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));

                    return restClient.Execute<UserTagsResponseContent>(request, Logger);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while adding user tags: {ErrorMessage}", ex.Message);

                    var response = new RestResponse<UserTagsResponseContent>
                    {
                        ErrorException = ex,
                        ErrorMessage = ex.Message
                    };

                    return response;
                }
            }
        }

        /// <summary>
        /// Getting the balance of a client
        /// </summary>
        /// <returns>ActionsBalanceResponceContent</returns>
        public RestResponse<ActionsBalanceResponceContent> GetUserActionsBalance(KeyValuePair<UserIdParam, object> userIdParam)
        {
            var pelnolorConfig = LoginClient.Config;
            using (var restClient = CreateClient(pelnolorConfig, LoginClient))
            {
                try
                {
                    var request = new RestRequest
                    {
                        Resource = UriPathForGetActionsBalance,
                        Method = Method.Get
                    };

                    // Only the identity pair is sent.
                    request.AddParameterIfNotNull(userIdParam);

                    // Goes through CachedExecute with AppCache and no explicit span or logger.
                    return restClient.CachedExecute<ActionsBalanceResponceContent>(request, null, AppCache);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while getting the user's share balance: {ErrorMessage}", ex.Message);

                    var response = new RestResponse<ActionsBalanceResponceContent>
                    {
                        ErrorException = ex,
                        ErrorMessage = ex.Message
                    };

                    return response;
                }
            }
        }

        /// <summary>
        /// Gets client attributes
        /// </summary>
        /// <param name="user_phone">The phone number of the client in the E.164 format</param>
        /// <returns>UserAttributesResponceContent</returns>
        public RestResponse<UserAttributesResponceContent> GetUserAttributes(string user_phone)
        {
            var pelnolorConfig = LoginClient.Config;
            using (var restClient = CreateClient(pelnolorConfig, LoginClient))
            {
                try
                {
                    var request = new RestRequest
                    {
                        Resource = UriPathForGetUserAttributes,
                        Method = Method.Get
                    };

                    // user_phone is added with plain AddParameter.
                    request.AddParameter("user_phone", user_phone);

                    // Attribute names come from UserAttributesResult.JsonPropertyNames; when that
                    // is null or empty the attributes parameter is left out, otherwise the names
                    // are comma-joined, e.g. names a and b give "a,b".
                    var attributeNames = UserAttributesResult.JsonPropertyNames;
                    if (attributeNames != null && attributeNames.Count > 0)
                    {
                        request.AddParameterIfNotNull("attributes", string.Join(",", attributeNames));
                    }

                    // The only CachedExecute call in this class that passes Logger; its span is 20
                    // seconds.
                    return restClient.CachedExecute<UserAttributesResponceContent>(request, Logger, AppCache, TimeSpan.FromSeconds(20));
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while getting user attributes: {ErrorMessage}", ex.Message);

                    var response = new RestResponse<UserAttributesResponceContent>
                    {
                        ErrorException = ex,
                        ErrorMessage = ex.Message
                    };

                    return response;
                }
            }
        }


        /// <summary>
        /// Adding a custom variable to a client
        /// </summary>
        /// <param name="user_phone">The phone number of the client in the E.164 format</param>
        /// <param name="key">Variable Name</param>
        /// <param name="value">Variable Value</param>
        public RestResponse AddCustomVar(string user_phone, string key, string value)
        {
            var pelnolorConfig = LoginClient.Config;
            using (var restClient = CreateClient(pelnolorConfig, LoginClient))
            {
                try
                {
                    // vars is a one-entry JSON object, e.g. key points and value 10 give
                    // {"points":"10"}; a null key makes the Dictionary initializer throw, which
                    // becomes an error response.
                    var variables = new Dictionary<string, string> { { key, value } };
                    var varsSerialized = JsonConvert.SerializeObject(variables);
                    var request = new RestRequest
                    {
                        Resource = UriPathForAddCustomVars,
                        Method = Method.Get
                    };

                    request.AddParameter("user_phone", user_phone);
                    request.AddParameter("vars", varsSerialized);

                    // SafeExecute returns the untyped RestResponse, so the caller gets no typed
                    // content from this call.
                    return restClient.SafeExecute(request, Logger);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while set user's custom var: {ErrorMessage}", ex.Message);

                    var response = new RestResponse
                    {
                        ErrorException = ex,
                        ErrorMessage = ex.Message
                    };

                    return response;
                }
            }
        }


        /// <summary>
        /// Gets a list of actions with information about users who can take part in them
        /// </summary>
        /// <returns>MarketingActionsResponceContent</returns>
        public RestResponse<MarketingActionsResponceContent> GetMarketingActions(string user_phone)
        {
            var pelnolorConfig = LoginClient.Config;
            using (var restClient = CreateClient(pelnolorConfig, LoginClient))
            {
                try
                {
                    var request = new RestRequest
                    {
                        Resource = UriPathForMarketingActions,
                        Method = Method.Get
                    };

                    request.AddParameter("user_phone", user_phone);

                    // Goes through CachedExecute with AppCache and no explicit span or logger.
                    return restClient.CachedExecute<MarketingActionsResponceContent>(request, null, AppCache);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while getting user shares: {ErrorMessage}", ex.Message);

                    var response = new RestResponse<MarketingActionsResponceContent>
                    {
                        ErrorException = ex,
                        ErrorMessage = ex.Message
                    };

                    return response;
                }
            }
        }

        /// <summary>
        /// Marks the client as checked in at the store department
        /// </summary>
        /// <param name="user_phone">The phone number of the client in the E.164 format</param>
        public RestResponse<BasePelnoLorResponceContent> CheckinStart(string user_phone)
        {
            // Start and stop differ only in the path passed to Checkin.
            return Checkin(UriPathForCheckinStart, user_phone);
        }

        /// <summary>
        /// Ends the check-in of the client at the store department
        /// </summary>
        /// <param name="user_phone">The phone number of the client in the E.164 format</param>
        public RestResponse<BasePelnoLorResponceContent> CheckinStop(string user_phone)
        {
            return Checkin(UriPathForCheckinStop, user_phone);
        }

        /// <summary>
        /// Shared by CheckinStart and CheckinStop: sends the phone plus the configured department
        /// to uriPath and reads back only the common status, status code and message fields.
        /// </summary>
        private RestResponse<BasePelnoLorResponceContent> Checkin(string uriPath, string user_phone)
        {
            var pelnolorConfig = LoginClient.Config;
            using (var restClient = CreateClient(pelnolorConfig, LoginClient))
            {
                try
                {
                    var request = new RestRequest
                    {
                        Resource = uriPath,
                        Method = Method.Get
                    };

                    request.AddParameter("user_phone", user_phone);
                    // The department comes from the config, not from the caller.
                    request.AddParameterIfNotNull("store_department_id", pelnolorConfig.StoreDepartmentId);

                    // Goes through Execute with the logger, not through CachedExecute.
                    return restClient.Execute<BasePelnoLorResponceContent>(request, Logger);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while changing the user's check-in: {ErrorMessage}", ex.Message);

                    var response = new RestResponse<BasePelnoLorResponceContent>
                    {
                        ErrorException = ex,
                        ErrorMessage = ex.Message
                    };

                    return response;
                }
            }
        }
    }
}
