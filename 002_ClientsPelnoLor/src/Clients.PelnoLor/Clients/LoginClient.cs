/*
 * Authenticates the terminal against the partner API and exposes the configuration, logger and
 * cache that other clients read. Config re-invokes the injected factory on each access, and Login
 * snapshots it once so the request body and cache key come from the same settings. GetLoginClient
 * builds a RestSharp client with a short timeout, the monitoring message handler and Newtonsoft
 * JSON, and Login posts form-encoded credentials through CachedExecute with a twelve-hour span.
 */
using System;
using System.Net;
using Clients.General.Extensions;
using Clients.General.HttpClient.DelegatingHandlers;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Interfaces;
using Clients.PelnoLor.ResponceContent;
using LazyCache;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using TerminalMonitoring.Sdk.Interfaces;

namespace Clients.PelnoLor.Clients
{
    public class LoginClient : ILoginClient
    {
        private const string UriPathForLogin = "api/v2/login/";

        public ILogger Logger { get; protected set; }
        public IAppCache AppCache { get; protected set; }

        private readonly Func<IPelnoLorConfig> _getConfig;
        private readonly IRequestItemProcessingService _processingService;

        /// <summary>
        /// Not stored: each read calls the factory again, which is why callers copy it to a local
        /// before using several fields.
        /// </summary>
        public IPelnoLorConfig Config => _getConfig();

        public LoginClient(Func<IPelnoLorConfig> getConfig, ILogger logger, IRequestItemProcessingService processingService, IAppCache appCache)
        {
            Logger = logger;
            _processingService = processingService;
            AppCache = appCache;
            _getConfig = getConfig;
        }

        public RestClient GetLoginClient(IPelnoLorConfig pelnoLorConfig)
        {
            // ServicePointManager is static, so this switches Nagle off for the whole process each
            // time a client is built.
            ServicePointManager.UseNagleAlgorithm = false;

            // Timeout is 5000 milliseconds and at most one redirect is followed; the handler
            // passed in as item is not used, and MonitoringMessageHandler is returned in its
            // place.
            var client = new RestClient(new RestClientOptions
            {
                BaseUrl = new Uri(pelnoLorConfig.Server),
                MaxTimeout = (int)TimeSpan.FromSeconds(5).TotalMilliseconds,
                FollowRedirects = true,
                MaxRedirects = 1,
                ConfigureMessageHandler = item => new MonitoringMessageHandler(Logger, _processingService)
            });
            client.UseNewtonsoftJson();
            return client;
        }

        public RestResponse<LoginResponceContent> Login()
        {
            try
            {
                var config = Config;
                using var client = GetLoginClient(config);
                var bodyRequest = new RequestBody.LoginRequestBody(config.StoreDepartmentId,
                    config.StoreDepartmentKey, config.PinCode);
                var request = new RestRequest(UriPathForLogin, Method.Post)
                    .AddHeader("accept", "application/json")
                    .AddHeader("content-type", "application/x-www-form-urlencoded")
                    .AddParameter("application/x-www-form-urlencoded", bodyRequest.ToString(), ParameterType.RequestBody);

                // The cache key holds server, department id, key and PIN, so a change to any of
                // them misses the earlier entry and sends a new login instead of reusing the
                // previous response.
                return client.CachedExecute<LoginResponceContent>(request, Logger, AppCache, TimeSpan.FromHours(12),
                    $"login-{config.Server}-{config.StoreDepartmentId}-{config.StoreDepartmentKey}-{config.PinCode}");
            }
            catch (Exception exception)
            {
                // Unlike the other clients, the client is created inside the try, so a bad Server
                // value in the configuration also comes back as an error response.
                Logger.Error(exception, "Authorization request failed with error: {ErrorMessage}", exception.Message);
                return new RestResponse<LoginResponceContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }
    }
}
