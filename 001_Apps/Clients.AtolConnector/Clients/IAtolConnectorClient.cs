/*
 * Posts an advance receipt or its refund to the fiscal connector and returns the connector's
 * response to read.
 */
using Atol.Connector.App.Endpoints.Fiscalization.Advance.Models;
using Clients.AtolConnector.Models;
using RestSharp;

namespace Clients.AtolConnector.Clients
{
    public interface IAtolConnectorClient
    {
        RestResponse CreateFiscalization(FiscaliztionAdvance fiscalization);

        RestResponse RefundFiscalization(FiscaliztionAdvanceRefund refund);
    }
}
