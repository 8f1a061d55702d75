/*
 * Reacts to screen navigation in the front end and adds a loyalty button to the order editor.
 * Opening the order editor sends the order id to the Bravanex service, then either clears the
 * sent-to-PelnoLor mark or clears PelnoLor prefers and kitchen-item comments, and finally shows a
 * guest view. Moving to payment asks about an extra payment, then writes attributes, sends the
 * order, starts check-in, applies the PelnoLor discount, adds guest-name comments and runs the
 * loyalty action. Comment changes are timed through ExecuteMethodWithStopwatch and retried while
 * the order is locked. Most errors are logged and swallowed; OperationCanceledException is
 * rethrown on the payment path.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Awesome.Iiko.ViewSession.Models;
using Ninject;
using Oem.Core.Interfaces;
using Plugin.PelnoLor.App.Extensions;
using Plugin.PelnoLor.App.Extensions.Order;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Helpers;
using Plugin.PelnoLor.App.Interfaces;
using Plugin.PelnoLor.App.Models.Bravanex;
using Plugin.PelnoLor.App.Wpf.Views;
using Plugin.Sdk.Extensions;
using Polly;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Organization.Sections;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;
using Serilog;
using System.Reactive;
using System.Windows;

namespace Plugin.PelnoLor.App.Handlers
{
    /// <summary>
    /// Обработчик событий перехода по экранам
    /// </summary>
    public sealed class NavigatingScreenEventsHandler : IDisposable
    {
        /// <summary>
        /// Holds both subscriptions and the button registration, so Dispose removes all three.
        /// </summary>
        private readonly CompositeDisposable _disposable;
        
        /// <summary>
        /// Captured once at construction. OnScreenChanged uses this copy, while the payment path
        /// reads PluginContext.BravanexClientService directly.
        /// </summary>
        private readonly IBravanexClientService _bravanexService;
        
        public NavigatingScreenEventsHandler()
        {
            _bravanexService = PluginContext.BravanexClientService;

            _disposable = new CompositeDisposable
            {
                PluginContext.Notifications.NavigatingToPaymentScreen.Subscribe(OnNavigatingToPaymentScreen),
                PluginContext.Notifications.ScreenChanged.Subscribe(OnScreenChanged),
                PluginContext.Operations.AddButtonToOrderEditScreen(
                    CultureHelper.GetCultureString("string_loyalty_program"), OnOrderScreenButton)
            };
        }

        public void Dispose()
        {
            _disposable?.Dispose();
        }

        /// <summary>
        /// Logs a start entry and a completion entry with elapsed time around the action. If the
        /// action throws, the completion entry is skipped and the exception propagates, which is
        /// why callers put try/catch inside the action.
        /// </summary>
        private void ExecuteMethodWithStopwatch(string orderInfo, string method, string funcInfo, Action action)
        {
            Log.Information(
                "[{handler}:{order}:{method}] - start action. {info}.",
                nameof(NavigatingScreenEventsHandler), orderInfo, method, funcInfo);

            var sw = new Stopwatch();

            sw.Start();

            action.Invoke();

            sw.Stop();

            Log.Information(
                "[{handler}:{order}:{method}] - complete action. {info}. Elapsed: {elapsed}",
                nameof(NavigatingScreenEventsHandler), orderInfo, method, funcInfo,
                sw.Elapsed);
        }

        /// <summary>
        /// Delivery orders are ignored. Otherwise PelnoLor prefers are cleared, and the action
        /// selector is shown in the inner finally, so it opens even if clearing fails. The outer
        /// finally closes the view session in every case.
        /// </summary>
        private void OnOrderScreenButton((IOrder order, IOperationService operation, IViewManager viewManager) arg)
        {
            try
            {
                if (arg.order is IDeliveryOrder)
                {
                    return;
                }
                // InvalidOperationException from clearing is dropped silently; other errors are
                // logged at information level and do not stop the view from opening.
                try
                {
                    arg.operation.CreateEditSession()
                        .ClearPelnoLorPrefers(arg.order)
                        .SubmitChanges(arg.operation);
                }
                catch (InvalidOperationException)
                {
                }
                catch (Exception ex)
                {
                    Log.Information(ex, ex.Message);
                }
                finally
                {
                    PluginContext.ViewSession.ShowView(() =>
                        ActionSelectorView.Generator(arg.order.Id, arg.viewManager, _ => { }, arg.operation));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred while processing a button click on the order editor screen: {ErrorMessage}",
                    ex.Message);
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        /// <summary>
        /// The answer about the extra payment is read first, but the payment item is added last,
        /// after attributes, discount, guest comments and the loyalty action have run.
        /// </summary>
        private void OnNavigatingToPaymentScreen(
            (IOrder order, IPointOfSale pos, IOperationService operation, IViewManager viewManager,
                INavigatingToPaymentScreenOperationContext context) arg)
        {
            var orderInfo = arg.order.Number.ToString();
            ExecuteMethodWithStopwatch(orderInfo, nameof(OnNavigatingToPaymentScreen), "Navigating To Payment Screen", () =>
            {
                try
                {
                    var mustAddPayment = PluginContext.PriroTiaService
                        .ShowPaymentConfirmView(arg.order, arg.operation);
                    
                    OnNavigatingToPaymentScreen(arg.order, arg.operation, arg.viewManager);
                    
                    AddCommentAboutGuestToPosition(arg.order, arg.operation);
                    
                    PluginContext.Kernel!.Get<ILoyaltyService>().NavigatingOnPaymentScreenAction(arg);

                    if (mustAddPayment)
                    {
                        PluginContext.PriroTiaService.AddYPaymentItem(arg.order, arg.operation, arg.viewManager);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation passes through ExecuteMethodWithStopwatch to the caller; the
                    // finally still closes the view session.
                    throw; 
                }
                catch (Exception e)
                {
                    Log.Error(e, "An error occurred while executing the transition to payment screen script: {ErrorMessage}", e.Message);
                }
                finally
                {
                    PluginContext.ViewSession.Close();
                }
            });
        }

        /// <summary>
        /// Attribute failures are logged and do not stop the method. Orders with ResultSum zero or
        /// below, and delivery orders, stop right after the attributes. Example: an order with sum
        /// 0 gets attributes but is not sent, checked in or discounted.
        /// </summary>
        private void OnNavigatingToPaymentScreen(IOrder order, IOperationService operationService,
            IViewManager viewManager)
        {
            try
            {
                try
                {
                    // Uses the order's current version, so the attributes are computed from its
                    // latest state.
                    order.GetCurrentVersion().SetPelnoLorAttributes(order.GetCurrentVersion().GetOrderAttributes(), operationService);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Add PelnoLor attribute to order [{orderNum}|{orderId}] is failed: {ex.Message}",
                        order.Number, order.Id, ex.Message);
                }

                if (order.ResultSum <= 0)
                    return;
                
                if (order is IDeliveryOrder)
                    return;
                
                Log.Information("Proceed to the payment screen.");
                PluginContext.BravanexClientService.SendOrder.OnNext(new RxOrderEvent(order.Id));

                try
                {
                    try
                    {
                        // Check-in runs only when check-in data carries a phone; its failure is
                        // logged and does not block the recalculation and the discount.
                        if (!string.IsNullOrWhiteSpace(order.GetCheckinData()?.UserPhone))
                        {
                            PluginContext.UserClient.CheckinStart(order.GetCheckinData().UserPhone);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, e.Message);
                    }

                    // Runs before the discount. An InvalidOperationException from either step is
                    // logged at information level only.
                    viewManager.ShowRetryCalcIfError(operationService, order);

                    order.AddPelnoLorDiscount(operationService);
                }
                catch (InvalidOperationException e)
                {
                    Log.Information(e.Message);
                }
                catch (Exception e)
                {
                    Log.Error(e, e.Message);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Runs on the thread pool and branches on the screen type. The order editor triggers the
        /// send, cleanup and view flow. An unknown screen reopens the personal session if needed.
        /// Any other screen closes the current plugin view.
        /// </summary>
        private void OnScreenChanged(IScreen screen)
        {
            Task.Run(() =>
            {
                try
                {
                    if (screen is IOrderEditScreen orderEditScreen)
                    {
                        _bravanexService.SendOrder.OnNext(new RxOrderEvent
                            { OrderId = orderEditScreen.Order.Id });

                        // If the order is marked as sent to PelnoLor, only that mark is cleared,
                        // with no cleanup and no view. Otherwise prefers and item comments are
                        // removed, and any failure there is swallowed before a view is shown.
                        PluginContext.Operations.TryEditCurrentOrder(args =>
                        {
                            if (args.order.IsSendedToPelnoLor())
                            {
                                args.order.AsUnsendedToPelnoLor(args.operation);
                                return;
                            }
                            else
                            {
                                try
                                {
                                    ClearOrder(args);
                                    
                                    RemoveCommentAboutGuestToPosition(args.order, args.operation);
                                }
                                catch (InvalidOperationException)
                                {
                                }
                                catch (Exception e)
                                {
                                    Log.Error(e, e.Message);
                                }
                            }

                            // Check-in data is read from the screen's order snapshot, not from
                            // args.order.
                            var checkinData = orderEditScreen.Order.GetCheckinData();

                            // Without check-in data the action selector opens. With data, the
                            // guest info view opens, after the client's attribute cache is warmed
                            // by phone in the background.
                            if (checkinData == null)
                            {
                                PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(
                                    orderEditScreen.Order.Id, args.viewManager, _ => { }, args.operation));
                                return;
                            }

                            if (!string.IsNullOrEmpty(checkinData.UserPhone))
                                Task.Run(() =>
                                {
                                    Log.Information("Прогрев кэша атрибутов клиента запущен (открытие окна редактирования заказа)");
                                    PluginContext.UserClient.GetUserAttributes(checkinData.UserPhone);
                                });
                            
                            PluginContext.ViewSession.ShowView(() => OrderGuestInfoView.Generator(
                                orderEditScreen.Order.Id, args.viewManager, _ => { }, args.operation));
                        });
                    }
                    else if (screen is IUnknownScreen)
                    {
                        var currentUser = PluginContext.Operations.GetCurrentUser();
                        // When the current user has no open personal session, one is opened with
                        // the stored credentials.
                        if (!currentUser.IsSessionOpen)
                            PluginContext.Operations.OpenPersonalSession(
                                PluginContext.Credentials, null, currentUser);
                    }
                    else
                    {
                        var currentWindow = PluginContext.ViewSession.CurrentView;
                        // The view is closed through its Dispatcher because this code runs on a
                        // thread-pool thread.
                        currentWindow?.Dispatcher.Invoke(currentWindow.Close);
                    }
                }
                catch (NotSupportedException ex)
                {
                    Log.Information(ex, "An error occurred while trying to change order on the order edit screen: {ErrorMessage}",
                        ex.Message);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "An error occurred while going to the order screen: {ErrorMessage}", ex.Message);
                }
            });
        }
        
        /// <summary>
        /// Clears PelnoLor prefers in a fresh edit session and submits it; exceptions propagate to
        /// the caller.
        /// </summary>
        private void ClearOrder((IOrder order, IOperationService operation, IViewManager viewManager) arg)
        {
            arg.operation.CreateEditSession()
                .ClearPelnoLorPrefers(arg.order)
                .SubmitChanges(arg.operation);
        }
        
        /// <summary>
        /// Добавляет к кухонным позициям заказа комментарий с именем гостя
        /// </summary>
        /// <param name="order">Заказ</param>
        /// <param name="operationService">Сервис операций</param>
        private void AddCommentAboutGuestToPosition(IOrder order, IOperationService operationService)
        {
            var orderInfo = order.Number.ToString();
            ExecuteMethodWithStopwatch(orderInfo, nameof(AddCommentAboutGuestToPosition), "Add Comment About Guest To Position", () =>
            {
                try
                {
                    // The method is skipped if any table's section disables item comments. When
                    // Tables is null the check yields false and the method proceeds.
                    if (order.Tables?.Any(x => !x.RestaurantSection.OrderItemCommentsEnabled) == true)
                    {
                        Log.Information("The comment was not added because OrderItemCommentsEnabled is false for RestaurantSection, order [{OrderNum}]", order.Number);
                        
                        return;
                    }

                    // A phone is required. The name comes from check-in data, or else from a
                    // lookup by phone, and the method returns silently if either is missing.
                    var userPhone = order.GetCheckinData()?.UserPhone; // пробуем взять телефон
                    if (string.IsNullOrWhiteSpace(userPhone))
                        return;

                    var guestName = order.GetCheckinData()?.FirstName; // пробуем взять имя гостя
                    if (string.IsNullOrWhiteSpace(guestName))
                    {
                        guestName = PluginContext.UserClient
                            .GetUserInfo(new System.Collections.Generic.KeyValuePair<Clients.PelnoLor.Params.UserIdParam, object>(
                                Clients.PelnoLor.Params.UserIdParam.Phone, userPhone)).Data?.FirstName;
                        if (string.IsNullOrWhiteSpace(guestName))
                            return;
                    }
                    
                    // Items is read from the order as passed in, and the filter runs later in the
                    // loop. Only items whose comment is null or empty are kept.
                    var cookingItems = order.Items.Where(item => item is IOrderCookingItem)
                        .Cast<IOrderCookingItem>().Where(item => string.IsNullOrEmpty(item.Comment?.Comment));

                    var editSession = operationService.CreateEditSession(); // открываем сессию
                    
                    // Reloads the order so the edits target its current version, while the items
                    // still come from the earlier snapshot.
                    order = operationService.GetOrderById(order.Id);
                    foreach (var cookingItem in cookingItems) // добавляем комментарии к позициям
                    {
                        var comment = cookingItem.Comment?.Comment ?? string.Empty;
                        // The filter leaves only empty comments, so for a guest named "Anna" the
                        // text is " Anna" and Trim turns it into "Anna".
                        if (!comment.Contains(guestName))
                        {
                            var commentText = $"{comment} {guestName}".Trim();

                            editSession.ChangeOrderItemComment(commentText, order, cookingItem);
                        }
                    }

                    // This only logs; SubmitChanges still runs when the session has no changes.
                    if (!editSession.HasChanges)
                    {
                        Log.Information("The comment was not added because it had already been added earlier, order [{OrderNum}]", order.Number);
                    }

                    // On EntityAlreadyInUseException the submit is retried up to 5 more times with
                    // a one-second wait, so there are at most 6 attempts over about 5 seconds.
                    // Past that, the generic catch logs the error.
                    Polly.Policy.Handle<EntityAlreadyInUseException>()
                        .WaitAndRetry(5, _ => 1.Seconds(), (exception, span, attempt, _) =>
                        {
                            Log.Warning(exception, "[{0}/5] Add comment about guest to position is failed", attempt);
                        }).Execute(() => editSession.SubmitChanges(operationService));
                }
                catch (ConstraintViolationException)
                {
                    Log.Information("Can not change comment for printing position");
                }
                catch (Exception e)
                {
                    Log.Error(e, e.Message);
                }
            });
        }

        /// <summary>
        /// Удаляет комментарии у кухонных позиций заказа
        /// </summary>
        /// <param name="order">Заказ</param>
        /// <param name="operationService">Сервис операций</param>
        private void RemoveCommentAboutGuestToPosition(IOrder order, IOperationService operationService)
        {
            var orderInfo = order.Number.ToString();
            ExecuteMethodWithStopwatch(orderInfo, nameof(RemoveCommentAboutGuestToPosition), "Remove Comment About Guest To Position", () =>
            {
                try
                {
                    // Items is read from the order as passed in, before the reload below.
                    var cookingItems = order.Items.OfType<IOrderCookingItem>(); // получаем кухонные позиции заказа
                    var editSession = operationService.CreateEditSession(); // открываем сессию
                    order = operationService.GetOrderById(order.Id);
                    
                    // удаляем комментарии у позиций
                    foreach (var cookingItem in cookingItems.Where(q => !string.IsNullOrEmpty(q.Comment?.Comment) && !q.Comment.Deleted))
                    {
                        // Items still in the Added status use the plain delete; all other items
                        // use the printed-comment delete.
                        if (cookingItem.Status == OrderItemStatus.Added)
                            editSession.DeleteOrderItemComment(order, cookingItem);
                        else
                            editSession.DeletePrintedOrderItemComment(order, cookingItem);
                    }
                        
                    // The logged message is shared with the add path; here it means there were no
                    // comments to remove.
                    if (!editSession.HasChanges)
                    {
                        Log.Information("The comment was not added because it had already been added earlier, order [{OrderNum}]", order.Number);
                    }
                    
                    // Uses the same retry as the add path: up to 6 submit attempts, one second
                    // apart, while the order is locked.
                    Polly.Policy.Handle<EntityAlreadyInUseException>()
                        .WaitAndRetry(5, _ => 1.Seconds(), (exception, span, attempt, _) =>
                        {
                            Log.Warning(exception, "[{0}/5] Add comment about guest to position is failed", attempt);
                        }).Execute(() => editSession.SubmitChanges(operationService));
                }
                catch (ConstraintViolationException)
                {
                    Log.Information("Can not change comment for printing position");
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }
            });
        }
    }
}
