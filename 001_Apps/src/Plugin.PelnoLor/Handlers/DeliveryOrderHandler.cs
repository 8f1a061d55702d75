/*
 * Watches delivery-order change notifications and reacts to orders in the New and Closed statuses.
 * For every such order it writes PelnoLor attributes. For new orders it also looks up the client's
 * first name by phone and appends it to the comment of the last cooking item it has not handled
 * yet. Notifications are grouped by order id and throttled for one second, so a burst of changes
 * to one order produces a single call carrying the latest snapshot. The shared id bag remembers
 * handled items, so later changes to the same order do not comment them again. Dispose ends both
 * pipelines.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Clients.PelnoLor.Params;
using Plugin.PelnoLor.App.Extensions;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Exceptions;
using Serilog;

namespace Plugin.PelnoLor.App.Handlers
{
    /// <summary>
    /// Обработчик для создания комментариев к позициям при отправке доставки в кухню
    /// </summary>
    public sealed class DeliveryOrderHandler : IDisposable
    {
        /// <summary>
        /// Holds both notification pipelines; disposing it stops all handling.
        /// </summary>
        private readonly IDisposable _subscription;
        /// <summary>
        /// Ids of cooking items already handled. Entries are only ever added, so it grows for the
        /// handler's lifetime. It is a concurrent collection because each notification is handled
        /// in its own thread-pool task.
        /// </summary>
        private readonly ConcurrentBag<Guid> _commentedItems;

        internal DeliveryOrderHandler()
        {
            _commentedItems = new ConcurrentBag<Guid>();
            
            // Throttle runs inside each id group, so orders are debounced independently. Example:
            // changes to one order at 0.0s, 0.4s and 0.9s cause one call about 1s after the last,
            // and another order's changes are not delayed by these.
            _subscription = new CompositeDisposable
            {
                PluginContext.Notifications.DeliveryOrderChanged.Select(item => item.Entity)
                    .Where(item => item.Status == OrderStatus.New)
                    .GroupBy(item => item.Id).SelectMany(order => order.Throttle(TimeSpan.FromSeconds(1)))
                    .Subscribe(OnDeliveryCreated),
                
                PluginContext.Notifications.DeliveryOrderChanged.Select(item => item.Entity)
                    .Where(item => item.Status == OrderStatus.Closed)
                    .GroupBy(item => item.Id).SelectMany(order => order.Throttle(TimeSpan.FromSeconds(1)))
                    .Subscribe(deliveryOrder => deliveryOrder.SetPelnoLorAttributes(deliveryOrder.GetOrderAttributes()))
            };
        }
        
        /// <summary>
        /// The lookup and the edit run in Task.Run, so the notification pipeline does not wait for
        /// them; every failure is caught and logged inside the task.
        /// </summary>
        private void OnDeliveryCreated(IDeliveryOrder deliveryOrder)
        {
            Task.Run(() =>
            {
                try
                {
                    // Takes the first phone and strips plus signs, so "+7..." becomes "7...". A
                    // null anywhere in the chain gives null, and the method returns.
                    var phone = deliveryOrder?.Client?.Phones?.FirstOrDefault()?.Value?.Replace("+", "");

                    if (string.IsNullOrWhiteSpace(phone))
                    {
                        return;
                    }
                    
                    // A null Data throws NullReferenceException here, which the catch below logs
                    // at information level.
                    var clientFirstName = PluginContext.UserClient
                        .GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, phone)).Data.FirstName;
                    // Reloads the order so its items and comments reflect the current state rather
                    // than the throttled snapshot.
                    deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);
                    
                    // Observable.Start runs the attribute write in the background without awaiting
                    // it, so its failure never reaches the catch blocks below.
                    Observable.Start(() => deliveryOrder.SetPelnoLorAttributes(deliveryOrder.GetOrderAttributes()));
                    
                    // Lazy query, so it is re-evaluated at Any, Last and ToList, each time against
                    // the bag's current contents.
                    var cookingItems = deliveryOrder.Items.Where(item => !_commentedItems.Contains(item.Id))
                        .Where(item => item is IOrderCookingItem).Cast<IOrderCookingItem>();
                    
                    if (cookingItems.Any() && !string.IsNullOrEmpty(clientFirstName))
                    {
                        var session = PluginContext.Operations.CreateEditSession();

                        // Only the last pending cooking item receives the name; the others are
                        // just marked as handled afterwards.
                        var item = cookingItems.Last();
                        var comment = (item.Comment?.Comment ?? string.Empty);
                        
                        if (!comment.Contains(clientFirstName))
                        {
                            // Example: comment "no onions" and name "Anna" give "no onions Anna";
                            // an empty comment gives "Anna" after Trim.
                            var commentText = $"{comment} {clientFirstName}".Trim();

                            session.ChangeOrderItemComment(commentText, deliveryOrder, item);

                            session.SubmitChanges();

                            // Marks every pending cooking item, not only the edited one, and only
                            // after the submit succeeded.
                            cookingItems.ToList().ForEach(item => _commentedItems.Add(item.Id));
                        }
                    }
                }
                catch (EntityAlreadyInUseException ex)
                {
                    // A locked or concurrently changed order is logged at information level and
                    // not retried.
                    Log.Information("Unable to edit delivery order comment: {ErMsg}", ex.Message);
                }
                catch (EntityModifiedException ex)
                {
                    Log.Information("Unable to edit delivery order comment: {ErMsg}", ex.Message);
                }
                catch (NullReferenceException ex)
                {
                    Log.Information(ex, ex.Message);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }
            });
        }

        public void Dispose()
        {
            _subscription.Dispose();
            
            GC.SuppressFinalize(this);
        }
    }
}
