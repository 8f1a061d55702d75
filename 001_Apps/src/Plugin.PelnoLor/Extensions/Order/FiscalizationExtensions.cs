/*
 * Keeps a JSON file in the plugin settings folder listing the order ids whose refund still needs
 * fiscalizing. The list is loaded on first use under one lock and rewritten after each change.
 * GetFiscalizationItems does not use that list: it builds an order's fiscal lines and spreads the
 * PelnoLor discount payments over them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Clients.AtolConnector.Models;
using Newtonsoft.Json;
using Ninject;
using Plugin.PelnoLor.App.Helpers.Config;
using Resto.Front.Api.Data.Orders;

namespace Plugin.PelnoLor.App.Extensions.Order
{
    /// <summary>
    /// The queue of stornoed orders whose refund is still to be fiscalized, kept in the settings folder across restarts.
    /// </summary>
    public static class FiscalizationExtensions
    {
        private static readonly object Sync = new object();
        /// <summary>
        /// Null until first loaded, and holds each order id at most once.
        /// </summary>
        private static List<Guid> _queue;

        private static string QueuePath =>
            Path.Combine(PluginContext.Kernel.Get<PluginConfigLoader>().Folder, "FiscalizationRefundQueue.json");

        /// <summary>Reads the queue that the last run left.</summary>
        public static void InitializeQueue()
        {
            lock (Sync)
                _queue = File.Exists(QueuePath)
                    ? JsonConvert.DeserializeObject<List<Guid>>(File.ReadAllText(QueuePath)) ?? new List<Guid>()
                    : new List<Guid>();
        }

        public static void AddToFiscalizationQueue(this IOrder order)
        {
            lock (Sync)
            {
                // Loads the file on first use; the lock is reentrant, so InitializeQueue can take
                // it again.
                if (_queue == null)
                    InitializeQueue();
                // A duplicate id is ignored without rewriting the file.
                if (_queue.Contains(order.Id))
                    return;
                _queue.Add(order.Id);
                Save();
            }
        }

        public static List<Guid> GetFiscalizationRefundQueue()
        {
            lock (Sync)
            {
                if (_queue == null)
                    InitializeQueue();
                // Returns a copy, so callers can iterate over it while others change the queue.
                return _queue.ToList();
            }
        }

        public static void RemoveFromFiscalizationQueue(Guid orderId)
        {
            lock (Sync)
            {
                // Writes the file only when the id was present.
                if (_queue != null && _queue.Remove(orderId))
                    Save();
            }
        }

        /// <summary>
        /// The dishes of the order as they are fiscalized, the PelnoLor discount spread over them by their sums;
        /// null where the order has nothing to fiscalize.
        /// </summary>
        public static List<FiscalizationItem> GetFiscalizationItems(this IOrder order)
        {
            // Free and zero-sum dishes are skipped, which also keeps the total above zero for the
            // division below.
            var items = order.Items.OfType<IOrderCookingItem>().Where(item => item.ResultSum > 0)
                .Select(item => new FiscalizationItem { Name = item.Product?.Name, Sum = item.ResultSum, VatPercent = item.Product?.VatPercent })
                .ToList();
            if (items.Count == 0)
                return null;

            var discountTypeId = PluginContext.Operations.GetPelnoLorDiscountPaymentType()?.Id;
            var discount = order.Payments.Where(payment => payment.Type.Id == discountTypeId).Sum(payment => payment.Sum);
            var total = items.Sum(item => item.Sum);
            var rest = discount;
            foreach (var item in items.Take(items.Count - 1))
            {
                // Shares are rounded to cents; with a discount of 10 over three dishes of 1 each,
                // the first two get 3.33.
                item.Discount = Math.Round(discount * item.Sum / total, 2, MidpointRounding.AwayFromZero);
                rest -= item.Discount;
            }

            // The last dish takes what rounding left, 3.34 in that example, so the shares always
            // add up to the discount.
            items.Last().Discount = rest;
            return items;
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(QueuePath));
            File.WriteAllText(QueuePath, JsonConvert.SerializeObject(_queue));
        }
    }
}
