using System;
using Atol.Connector.App.Endpoints.Fiscalization.Advance.Models;
using Clients.AtolConnector.Models;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

namespace Clients.AtolConnector.Clients
{
    public interface IAtolConnectorClient
    {
        RestResponse CreateFiscalization(FiscaliztionAdvance fiscalization);

        RestResponse RefundFiscalization(FiscaliztionAdvanceRefund refund);
    }
}
