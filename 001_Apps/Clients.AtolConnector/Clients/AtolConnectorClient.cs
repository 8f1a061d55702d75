/*
 * Posts advance receipts and their refunds as JSON to the fiscal connector and returns the raw
 * response, so the caller decides what the status means. Each call reads the server address again
 * through the getServer delegate and builds its own client with a 30-second timeout. It logs the
 * status code and any transport error together with the receipt's external id. A thrown exception
 * is logged and becomes null, so callers must check for null as well as the status.
 */
using System;
using Atol.Connector.App.Endpoints.Fiscalization.Advance.Models;
using Clients.AtolConnector.Models;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

namespace Clients.AtolConnector.Clients
{
    /// <summary>
    /// The Atol connector, which prints fiscal receipts: 202 takes a receipt, 409 says it has it already.
    /// </summary>
    public class AtolConnectorClient : IAtolConnectorClient
    {
        private const string UriPathForAdvance = "api/v1/fiscalization/advance";
        private const string UriPathForRefund = "api/v1/fiscalization/advance/refund";

        private readonly Func<string> _getServer;
        private readonly ILogger _logger;

        public AtolConnectorClient(Func<string> getServer, ILogger logger)
        {
            _getServer = getServer;
            _logger = logger ?? Log.Logger;
        }

        public RestResponse CreateFiscalization(FiscaliztionAdvance fiscalization) =>
            Post(UriPathForAdvance, fiscalization, fiscalization.ExternalId);

        public RestResponse RefundFiscalization(FiscaliztionAdvanceRefund refund) =>
            Post(UriPathForRefund, refund, refund.ExternalId);

        private RestResponse Post(string resource, object body, string externalId)
        {
            try
            {
                // A new client per call means a changed server address takes effect on the very
                // next receipt.
                using var client = new RestClient(new RestClientOptions(_getServer()) { MaxTimeout = 30000 });
                client.UseNewtonsoftJson();
                var response = client.Execute(new RestRequest(resource, Method.Post).AddJsonBody(body));
                _logger.Information("Atol connector {Resource} {ExternalId}: {StatusCode} {Error}", resource, externalId,
                    (int)response.StatusCode, response.ErrorMessage);
                return response;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Atol connector {Resource} {ExternalId} failed: {ErrorMessage}", resource, externalId, ex.Message);
                return null;
            }
        }
    }
}
