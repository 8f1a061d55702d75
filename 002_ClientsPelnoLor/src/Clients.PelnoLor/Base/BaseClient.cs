/*
 * Holds the shared dependencies of the API clients and builds a fresh RestClient per call. The
 * protected constructor stores the login client, logger, processing service and cache.
 * CreateClient then uses the config's Server as base URL, wires Logger and ProcessingService into
 * a MonitoringMessageHandler and the given login client into the authenticator, and switches JSON
 * handling to Newtonsoft.
 */
using System;
using LazyCache;
using RestSharp;
using Serilog;
using TerminalMonitoring.Sdk.Interfaces;
using Clients.PelnoLor.Interfaces;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using Clients.General.HttpClient.DelegatingHandlers;
using System.Net;

namespace Clients.PelnoLor.Base
{
    public abstract class BaseClient
    {
        public ILogger Logger { get; protected set; }
        public IRequestItemProcessingService ProcessingService { get; }
        public IAppCache AppCache { get; protected set; }
        public ILoginClient LoginClient { get; protected set; }

        /// <summary>
        /// Leaves all four properties null; ProcessingService is get-only, so it stays null.
        /// </summary>
        protected BaseClient()
        {            
        }

        protected BaseClient(ILoginClient loginClient,
            ILogger logger,
            IRequestItemProcessingService processingService,
            IAppCache appCache)
        {
            Logger = logger;
            ProcessingService = processingService;
            AppCache = appCache;
            LoginClient = loginClient;
        }        

        public RestClient CreateClient(IPelnoLorConfig pelnoLorConfig, ILoginClient loginClient = null)
        {
            // Static and process-wide: disables Nagle's algorithm for connections created after
            // this point, not just for this client.
            ServicePointManager.UseNagleAlgorithm = false;
            var client = new RestClient(new RestClientOptions()
            {
                BaseUrl = new Uri(pelnoLorConfig.Server),
                Timeout = (int)TimeSpan.FromSeconds(5).TotalMilliseconds,
                MaxTimeout = (int)TimeSpan.FromSeconds(30).TotalMilliseconds,
                FollowRedirects = true,
                MaxRedirects = 2,
                ThrowOnDeserializationError = false,
                Expect100Continue = true,
                ConfigureMessageHandler = item => new MonitoringMessageHandler(Logger, ProcessingService)
            });
            client.Authenticator = new Authenticator(loginClient, Logger);
            client.UseNewtonsoftJson();
            return client;
        }
    }
}
