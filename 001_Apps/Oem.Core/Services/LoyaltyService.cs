/*
 * Recognises OEM clients in scanned barcodes, keeps the client's login on the order as external
 * data, and makes it the order's purchase source when the payment screen opens. A scan without the
 * prefix returns false. One with it returns true whether or not the client was added, and success
 * or the reason for failure is shown as a three-second message. An order holds at most one OEM
 * client: scanning the same login again succeeds, while a different login is refused.
 */
using System;
using Oem.Core.Interfaces;
using Plugin.PelnoLor.App.Extensions.Order;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;
using Serilog;

namespace Oem.Core.Services
{
    /// <summary>
    /// OEM clients on orders. A scan is an OEM client where it holds "OEM-" followed by the client's numeric login
    /// (for example "OEM-100245"). The client stays on the order and is the source of its purchase in PelnoLor.
    /// </summary>
    public class LoyaltyService : ILoyaltyService
    {
        private const string Prefix = "OEM-";
        private const string OemClientKey = "OemClientLogin";

        public long? GetOemClientIdFromScan(string scan)
        {
            var value = scan?.Trim() ?? string.Empty;
            // For example, " OEM-100245 " trims to "OEM-100245" and gives 100245, and "oem-7"
            // matches because case is ignored. "OEM-0", "OEM--5" (parsed as -5) and "OEM-abc" all
            // give null.
            return value.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase) && long.TryParse(value.Substring(Prefix.Length), out var login) && login > 0
                ? login
                : (long?)null;
        }

        public bool TryAuthorizate(long clientLogin, IOrder order, IOperationService operationService, out string message)
        {
            var current = order.GetExternalData<long?>(OemClientKey, operationService);
            // An equal login is a repeated scan of the same client, which falls through and writes
            // the same value again.
            if (current != null && current != clientLogin)
            {
                message = $"в заказе уже есть клиент ОЕМ {current}";
                return false;
            }

            if (!order.TrySetExternalData<long?>(OemClientKey, clientLogin, operationService))
            {
                message = "заказ не удалось изменить";
                return false;
            }

            message = null;
            return true;
        }

        public void NavigatingOnPaymentScreenAction((IOrder order, IPointOfSale pos, IOperationService operation, IViewManager viewManager,
            INavigatingToPaymentScreenOperationContext context) arg)
        {
            var login = arg.order.GetExternalData<long?>(OemClientKey, arg.operation);
            if (login == null)
                return;
            // Attributes are read from and written to the order's current version, not the
            // instance passed in.
            var order = arg.order.GetCurrentVersion(arg.operation);
            var attributes = order.GetOrderAttributes(arg.operation);
            // The source becomes "oem:" followed by the login, e.g. "oem:100245".
            attributes.Source = $"oem:{login}";
            order.SetPelnoLorAttributes(attributes, arg.operation);
            Log.Information("Order {Number}: OEM client {Login} is the source of the purchase", order.Number, login);
        }

        public bool OnIikoBarcodeScanned((string barcode, IOrder orderEditing, IOperationService operationService, IViewManager viewManager) arg)
        {
            var login = GetOemClientIdFromScan(arg.barcode);
            if (login == null)
                return false;
            if (TryAuthorizate(login.Value, arg.orderEditing, arg.operationService, out var message))
                arg.operationService.AddNotificationMessage("Клиент ОЕМ успешно отсканирован", TimeSpan.FromSeconds(3));
            else
                arg.operationService.AddErrorMessage("Не удалось добавить клиента ОЕМ: " + message, TimeSpan.FromSeconds(3));
            return true;
        }
    }
}
