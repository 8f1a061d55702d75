using System;
using Newtonsoft.Json;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.PelnoLor.App.Extensions.Order
{
    /// <summary>
    /// Values that the plugin keeps, as JSON, in the external data of an order.
    /// </summary>
    public static class OrderExtensions
    {
        public static T GetExternalData<T>(this IOrder order, string key, IOperationService operationService = null)
        {
            var json = (operationService ?? PluginContext.Operations).TryGetOrderExternalDataByKey(order, key);
            return string.IsNullOrWhiteSpace(json) ? default : JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>Keeps the value on the order; null clears it. False where the order could not be changed.</summary>
        public static bool TrySetExternalData<T>(this IOrder order, string key, T value, IOperationService operationService = null)
        {
            try
            {
                operationService ??= PluginContext.Operations;
                var session = operationService.CreateEditSession();
                session.AddOrderExternalData(key, value == null ? string.Empty : JsonConvert.SerializeObject(value), false, order);
                session.SubmitChanges(operationService);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Order {Number}: {Key} could not be saved: {ErrorMessage}", order.Number, key, ex.Message);
                return false;
            }
        }

        /// <summary>The order as iikoFront has it now.</summary>
        public static IOrder GetCurrentVersion(this IOrder order, IOperationService operationService = null) =>
            (operationService ?? PluginContext.Operations).TryGetOrderById(order.Id) ?? order;
    }
}
