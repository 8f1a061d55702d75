using Resto.Front.Api.Data.Orders;

namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// Values that a plugin keeps on an order, by key.
    /// </summary>
    public interface IExternalDataService
    {
        string TryGetOrderExternalData(string key, IOrder order);

        void SetOrderExternalData(string key, string value, IOrder order);
    }
}
