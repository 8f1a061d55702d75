/*
 * Queries the promo-code endpoints: info for a code, search with an optional user, the list for a
 * given user, and a calculation request built from caller-supplied parameters. Each method reads
 * LoginClient.Config once, builds a client with CreateClient, fills request values from its
 * arguments and runs the request. Only GetPromocodeInfo goes through CachedExecute with AppCache
 * and no explicit lifetime; the other three call Execute on every invocation. Exceptions raised
 * after the client exists are logged and returned as a RestResponse with ErrorException and
 * ErrorMessage set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clients.General.Extensions;
using Clients.General.HttpClient.DelegatingHandlers;
using Clients.PelnoLor.Extensions;
using Clients.PelnoLor.Interfaces;
using Clients.PelnoLor.Params;
using Clients.PelnoLor.ResponceContent;
using LazyCache;
using RestSharp;
using Serilog;
using Clients.PelnoLor.Base;
using TerminalMonitoring.Sdk.Interfaces;

namespace Clients.PelnoLor.Clients
{
    public class PromocodeClient : BaseClient, IPromocodeClient
    {
        private const string UriPathForGetPromocodeInfo = "api/v2/promocodes/info";
        private const string UriPathForSearchPromocode = "api/v2/promocodes/search";
        private const string UriPathForGetPromocodesForUser = "api/v2/promocodes/list-for-user";
        private const string UriPathForGetPromocodeMtsPremium = "api/v2/marketing-actions/calc/light";

        public PromocodeClient(ILoginClient loginClient, ILogger logger, IRequestItemProcessingService processingService, IAppCache appCache) : base(loginClient, logger, processingService, appCache)
        {
        }

        public RestResponse<PromocodesResponceContent> GetPromocodeInfo(string number)
        {
            var pelnoLorConfig = LoginClient.Config;
            // Outside the try: a CreateClient failure propagates to the caller instead of becoming
            // an error response.
            using var client = CreateClient(pelnoLorConfig, LoginClient);
            try
            {
                // number is added with AddParameter directly and its encode flag set to true,
                // unlike the other methods, which use AddParameterIfNotNull.
                var restRequest = new RestRequest
                {
                    Resource = UriPathForGetPromocodeInfo,
                    Method = Method.Get
                }.AddParameter("number", number, true);
                // No lifetime argument is given, so CachedExecute uses the default of its optional
                // span parameter.
                return client.CachedExecute<PromocodesResponceContent>(
                    restRequest,
                    Logger,
                    AppCache);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "The request for information on the promo code ended with an error: {ErrorMessage}", exception.Message);
                return new RestResponse<PromocodesResponceContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }

        public RestResponse<PromocodesResponceContent> SearchPromocode(string number, KeyValuePair<UserIdParam, object>? userIdParam = null)
        {
            var pelnoLorConfig = LoginClient.Config;
            using var client = CreateClient(pelnoLorConfig, LoginClient);
            try
            {
                var restRequest = new RestRequest
                {
                    Resource = UriPathForSearchPromocode,
                    Method = Method.Get
                }.AddParameterIfNotNull("number", number);
                
                // The user parameter is nullable: it is added only when the caller supplies one,
                // and .Value unwraps the pair for the extension method.
                if (userIdParam != null)
                {
                    restRequest.AddParameterIfNotNull(userIdParam.Value);
                }
                return client.Execute<PromocodesResponceContent>(
                    restRequest,
                    Logger);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Promo code search failed: {ErrorMessage}", exception.Message);
                return new RestResponse<PromocodesResponceContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }
        
        /// <summary>
        /// Unlike SearchPromocode, the user identifier is required here and is always passed to the
        /// request.
        /// </summary>
        public RestResponse<PromocodesResponceContent> GetPromocodesForUser(KeyValuePair<UserIdParam, object> userIdParam, string number)
        {
            var pelnoLorConfig = LoginClient.Config;
            using var client = CreateClient(pelnoLorConfig, LoginClient);
            try
            {
                var restRequest = new RestRequest
                    {
                        Resource = UriPathForGetPromocodesForUser,
                        Method = Method.Get
                    }.AddParameterIfNotNull("number", number)
                    .AddParameterIfNotNull(userIdParam);
                return client.Execute<PromocodesResponceContent>(
                    restRequest,
                    Logger);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Request for guest promo code information: {ErrorMessage}", exception.Message);
                return new RestResponse<PromocodesResponceContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }

        /// <summary>
        /// requestParams supplies the calculation values keyed by CalcParam; the optional user pair
        /// defaults to a zero key with a null Value.
        /// </summary>
        public RestResponse<CalcResponceContent> SearchPromocodeMtsPremium(Dictionary<CalcParam, object> requestParams,
            KeyValuePair<UserIdParam, object> userIdParam = default)
        {
            var pelnoLorConfig = LoginClient.Config;
            using var client = CreateClient(pelnoLorConfig, LoginClient);
            try
            {
                var restRequest = new RestRequest
                {
                    Resource = UriPathForGetPromocodeMtsPremium,
                    Method = Method.Get
                };
                
                // Entries with a null value are dropped before adding; ToList is needed because
                // ForEach is a List method. A null requestParams makes Where throw inside the try,
                // so it comes back as an error response.
                requestParams.Where(param => param.Value != null).ToList().ForEach(param => restRequest.AddParameterIfNotNull(param));
                // Added on every call, including when the caller relies on the default pair, whose
                // Value is null.
                restRequest.AddParameterIfNotNull(userIdParam);
                
                // Uncached, so each calculation request reaches the server.
                return client.Execute<CalcResponceContent>(
                    restRequest,
                    Logger);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Promo code search failed: {ErrorMessage}", exception.Message);
                return new RestResponse<CalcResponceContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }
    }
}
