using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;

namespace Oem.Core.Interfaces
{
    /// <summary>The loyalty of the OEM partner: its clients, who identify themselves with a scanned code.</summary>
    public interface ILoyaltyService
    {
        /// <summary>The OEM client's login that the scan holds; null where it holds none.</summary>
        long? GetOemClientIdFromScan(string scan);

        bool TryAuthorizate(long clientLogin, IOrder order, IOperationService operationService, out string message);

        void NavigatingOnPaymentScreenAction((IOrder order, IPointOfSale pos, IOperationService operation, IViewManager viewManager,
            INavigatingToPaymentScreenOperationContext context) arg);

        /// <summary>Takes a barcode scanned while an order is edited where it is an OEM client.</summary>
        bool OnIikoBarcodeScanned((string barcode, IOrder orderEditing, IOperationService operationService, IViewManager viewManager) arg);
    }
}
