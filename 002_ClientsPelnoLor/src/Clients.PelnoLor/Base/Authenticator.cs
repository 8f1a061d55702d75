/*
 * A RestSharp authenticator that asks the login client for a token before each request and sets it
 * as a Bearer Authorization header.
 */
using System.Threading.Tasks;
using Clients.PelnoLor.Interfaces;
using RestSharp;
using RestSharp.Authenticators;
using Serilog;

namespace Clients.PelnoLor.Base
{
    /// <summary>
    /// Puts the token of <see cref="ILoginClient.Login"/> on each request.
    /// </summary>
    public class Authenticator : IAuthenticator
    {
        private readonly ILoginClient _loginClient;
        private readonly ILogger _logger;

        public Authenticator(ILoginClient loginClient, ILogger logger)
        {
            _loginClient = loginClient;
            _logger = logger ?? Log.Logger;
        }

        public ValueTask Authenticate(RestClient client, RestRequest request)
        {
            // Login is called for every request; any caching of the token is up to the login
            // client.
            var token = _loginClient?.Login()?.Data?.Token;
            // Without a token the request is still sent, after a warning, only without the header.
            if (string.IsNullOrEmpty(token))
                _logger.Warning("No PelnoLor token for {Resource}", request.Resource);
            else
                request.AddOrUpdateHeader("Authorization", $"Bearer {token}");
            return default;
        }
    }
}
