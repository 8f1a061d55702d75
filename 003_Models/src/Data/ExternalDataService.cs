/*
 * Stores plugin values on iikoFront orders by key. Reads go straight to
 * TryGetOrderExternalDataByKey. Each write builds a fresh edit session holding one
 * AddOrderExternalData edit with isPublic false, then submits it with the credentials given at
 * construction, so every write is a submit of its own.
 */
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;

namespace ZallaTix.Sdk.Data
{
    /// <summary>Keeps values in the external data of the order in iikoFront.</summary>
    public class ExternalDataService : IExternalDataService
    {
        private readonly IOperationService _operationService;
        private readonly ICredentials _credentials;

        public ExternalDataService(IOperationService operationService, ICredentials credentials)
        {
            _operationService = operationService;
            _credentials = credentials;
        }

        public string TryGetOrderExternalData(string key, IOrder order) =>
            _operationService.TryGetOrderExternalDataByKey(order, key);

        public void SetOrderExternalData(string key, string value, IOrder order)
        {
            var session = _operationService.CreateEditSession();
            session.AddOrderExternalData(key, value, false, order);
            _operationService.SubmitChanges(session, _credentials);
        }
    }
}
