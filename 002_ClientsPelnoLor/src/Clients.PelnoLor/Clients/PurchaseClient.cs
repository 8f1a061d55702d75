/*
 * Wraps the purchase endpoints of a remote REST API: creating and deleting purchases, listing and
 * adding purchase attributes, and a light marketing calculation. Each public method reads the
 * config from the shared login client and builds a new REST client through the base class. It then
 * sends one GET request with query parameters and disposes the client afterwards. Exceptions
 * raised while the request is built or sent are logged and turned into a RestResponse carrying
 * ErrorException and ErrorMessage, so callers check the response instead of catching. Creation and
 * deletion pass long retry budgets to SafeExecute, attribute calls pass shorter ones, and Calc
 * goes through CachedExecute with the app cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clients.General.Extensions;
using Clients.General.Settings;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Extensions;
using Clients.PelnoLor.Interfaces;
using Clients.PelnoLor.Params;
using Clients.PelnoLor.ResponceContent;
using RestSharp;
using Serilog;
using TerminalMonitoring.Sdk.Interfaces;

namespace Clients.PelnoLor.Clients
{
    public class PurchaseClient : BaseClient, IPurchaseClient
    {
        /// <summary>
        /// Resource paths are relative; deletion uses a v1 route while the other endpoints use v2.
        /// </summary>
        private const string UriPathForCreatePurchase = "api/v2/purchases/new";
        private const string UriPathForDeletePurchase = "api/v1/purchases/delete";
        private const string UriPathForCalc = "api/v2/marketing-actions/calc/light";
        private const string UriPathGetPurchaseAttributeList = "api/v2/purchases/purchase-attributes/list";
        private const string UriPathAddPurchaseAttribute = "api/v2/purchases/purchase-attributes/add";
        private const string StoreDepartmentIdKey = "store_department_id";
        private const string NameParamOrderNum = "order_num";
        private const string NameParamDiscountPointsWriteoff = "discount_points_writeoff";
        /// <summary>
        /// Calc always sends this as the points write-off value, added before any caller-supplied
        /// parameters.
        /// </summary>
        private const string EmptyDiscountPointsWriteoffValue = "0";
        public PurchaseClient(ILoginClient loginClient, ILogger logger, IRequestItemProcessingService processingService, LazyCache.IAppCache appCache) : base(loginClient, logger, processingService, appCache)
        {

        }



        /// <summary>
        /// Sends each non-null entry of requestParams and the optional user id as query parameters;
        /// a default userIdParam has a null Value. A null requestParams makes Where throw inside
        /// the try, so the caller gets an error response instead of an exception.
        /// </summary>
        public RestResponse<PurchaseResponceContent> CreatePurchase(Dictionary<CreatePurchaseParam, object> requestParams, KeyValuePair<UserIdParam, object> userIdParam = default)
        {
            try
            {
                var pelnolorConfig = LoginClient.Config;
                // Unlike the other methods, client creation sits inside the try, so a failure
                // while building the client is also logged and returned as an error response.
                var client = CreateClient(pelnolorConfig, LoginClient);
                using (client)
                {
                    var request = new RestRequest
                    {
                        Resource = UriPathForCreatePurchase,
                        Method = Method.Get,
                        Timeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds
                    }
                    .AddParameterIfNotNull(userIdParam);


                    requestParams.Where(param => param.Value != null).ToList()
                        .ForEach(param =>
                        {
                            request.AddParameterIfNotNull(param);
                        });
                    // The retry interval is passed in seconds while Timeout is in milliseconds: 25
                    // attempts, 120 seconds apart, each capped at 20000 ms.
                    return client.SafeExecute<PurchaseResponceContent>(request, Logger,
                        retryAttempts: 25,
                         retryInterval: (int)TimeSpan.FromMinutes(2).TotalSeconds);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occurred while creating the order: {ErrorMessage}", ex.Message);

                return new RestResponse<PurchaseResponceContent>() { ErrorException = ex, ErrorMessage = ex.Message };
            }
        }

        public RestResponse<DeletedPurchaseResponceContent> DeletePurchase(string orderNum)
        {
            var pelnolorConfig = LoginClient.Config;
            // CreateClient runs before the try, so its exceptions propagate to the caller instead
            // of becoming an error response.
            var client = CreateClient(pelnolorConfig, LoginClient);
            using (client)
            {
                try
                {
                    var request = new RestRequest
                    {
                        Resource = UriPathForDeletePurchase,
                        Method = Method.Get,
                        Timeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds
                    }
                        .AddParameterIfNotNull(NameParamOrderNum, orderNum);
                    // Same 25 attempts as creation, but at a 60-second interval.
                    return client.SafeExecute<DeletedPurchaseResponceContent>(request, Logger,
                        retryAttempts: 25,
                        retryInterval: (int)TimeSpan.FromMinutes(1).TotalSeconds);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while deleting the order: {ErrorMessage}", ex.Message);

                    return new RestResponse<DeletedPurchaseResponceContent>() { ErrorException = ex, ErrorMessage = ex.Message };
                }
            }
        }

        public RestResponse<PurchaseAttributeResponseContent> GetPurchaseAttribute()
        {
            var pelnolorConfig = LoginClient.Config;
            var client = CreateClient(pelnolorConfig, LoginClient);
            using (client)
            {
                try
                {
                    // The department id comes from the same config object used to create the
                    // client and is sent as store_department_id.
                    var request = new RestRequest
                    {
                        Resource = UriPathGetPurchaseAttributeList,
                        Method = Method.Get,
                        Timeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds
                    }
                        .AddParameterIfNotNull(StoreDepartmentIdKey, pelnolorConfig.StoreDepartmentId);
                    // Shorter budget than the purchase calls: 10 attempts, 5 seconds apart.
                    return client.SafeExecute<PurchaseAttributeResponseContent>(request,
                        Logger, retryAttempts: 10, retryInterval: (int)TimeSpan.FromSeconds(5).TotalSeconds);
                }
                catch (Exception ex)
                {
                    // Failures here are logged at Information level, and the null-conditional
                    // operator skips logging when Logger is null.
                    Logger?.Information(ex, "[Error] getting purchase attribute are failed: {ErrorMessage}", ex.Message);
                    return new RestResponse<PurchaseAttributeResponseContent>() { ErrorException = ex, ErrorMessage = ex.Message };
                }
            }
        }

        public RestResponse<CreatePurchaseAttributeResponseContent> CreatePurchaseAttribute(string attributeName)
        {
            var pelnolorConfig = LoginClient.Config;
            var client = CreateClient(pelnolorConfig, LoginClient);
            using (client)
            {
                try
                {
                    // Sends attributeName as the alias with value_type fixed to str, under the
                    // configured store department.
                    var request = new RestRequest
                    {
                        Resource = UriPathAddPurchaseAttribute,
                        Method = Method.Get,
                        Timeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds
                    }.AddParameterIfNotNull(StoreDepartmentIdKey, pelnolorConfig.StoreDepartmentId)
                        .AddParameterIfNotNull("alias", attributeName)
                        .AddParameterIfNotNull("value_type", "str");
                    return client.SafeExecute<CreatePurchaseAttributeResponseContent>(request,
                        Logger, retryAttempts: 10, retryInterval: (int)TimeSpan.FromSeconds(5).TotalSeconds);
                }
                catch (Exception ex)
                {
                    Logger?.Information(ex, "[Error] getting purchase attribute are failed: {ErrorMessage}", ex.Message);
                    return new RestResponse<CreatePurchaseAttributeResponseContent>() { ErrorException = ex, ErrorMessage = ex.Message };
                }
            }
        }

        /// <summary>
        /// Builds the calculation request from the fixed write-off value, the optional user id and
        /// the non-null caller parameters. It passes AppCache and a 10-minute span to
        /// CachedExecute, and it gives no retry arguments.
        /// </summary>
        public RestResponse<CalcResponceContent> Calc(Dictionary<CalcParam, object> requestParams, KeyValuePair<UserIdParam, object> userIdParam = default)
        {
            var pelnolorConfig = LoginClient.Config;
            var client = CreateClient(pelnolorConfig, LoginClient);

            using (client)
            {
                // The check runs before the try, so a null requestParams throws
                // ArgumentNullException to the caller instead of returning an error response. The
                // client created above is still disposed by the using.
                if (requestParams == null)
                    throw new ArgumentNullException(nameof(requestParams));
                try
                {
                    // A 3-second timeout, the shortest of the calls in this client.
                    var request = new RestRequest
                    {
                        Resource = UriPathForCalc,
                        Method = Method.Get,
                        Timeout = (int)TimeSpan.FromSeconds(3).TotalMilliseconds
                    }.AddParameterIfNotNull(NameParamDiscountPointsWriteoff, EmptyDiscountPointsWriteoffValue)
                    .AddParameterIfNotNull(userIdParam);

                    requestParams.Where(param => param.Value != null).ToList()
                        .ForEach(param =>
                        {
                            request.AddParameterIfNotNull(param);
                        });

                    return client.CachedExecute<CalcResponceContent>(request,
                        Logger,
                        AppCache,
                        TimeSpan.FromMinutes(10));

                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while calculating preferences: {ErrorMessage}", ex.Message);
                    return new RestResponse<CalcResponceContent>() { ErrorException = ex, ErrorMessage = ex.Message };

                }
            }
        }
    }
}
