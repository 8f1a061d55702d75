// Stand-in for iikoFront itself: a plain in-memory host with orders and their items, payments, tables and external
// data; payment types with their payment system keys; users and their shifts; edit sessions that apply their edits when
// submitted; notifications as Rx subjects that the host fires; plugin-menu and order-screen buttons that the host can
// press; a view manager that answers popups as it was told.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Organization.Sections;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.InMemory
{
    public class Product : IProduct
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public decimal VatPercent { get; set; }
        public bool IsActive { get; set; } = true;
    }

    public class ItemComment : IOrderItemComment
    {
        public string Comment { get; set; }
        public bool Deleted { get; set; }
    }

    public class OrderItem : IOrderCookingItem
    {
        public Guid Id { get; } = Guid.NewGuid();
        public Product Product { get; set; }
        public string Name { get => Product?.Name; set => Product = new Product { Name = value }; }
        public decimal Price { get; set; }
        public decimal Amount { get; set; } = 1;
        public decimal ResultSum => Price * Amount;
        public OrderItemStatus Status { get; set; }
        public ItemComment Comment { get; set; }
        IProduct IOrderCookingItem.Product => Product;
        IOrderItemComment IOrderCookingItem.Comment => Comment;
    }

    public class RestaurantSection : IRestaurantSection
    {
        public bool OrderItemCommentsEnabled { get; set; } = true;
    }

    public class Table : ITable
    {
        public RestaurantSection RestaurantSection { get; set; } = new RestaurantSection();
        IRestaurantSection ITable.RestaurantSection => RestaurantSection;
    }

    public class Terminal : ITerminal
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; } = "Terminal 1";
    }

    public class Order : IOrder
    {
        public Guid Id { get; } = Guid.NewGuid();
        public int Number { get; set; }
        public OrderStatus Status { get; set; }
        public DateTime OpenTime { get; set; } = DateTime.Now;
        public DateTime? CloseTime { get; set; }
        public Guid LastChangedTerminalId { get; set; }
        public User Waiter { get; set; }
        public List<OrderItem> Items { get; } = new List<OrderItem>();
        public List<Table> Tables { get; } = new List<Table>();
        public List<PaymentItem> PaymentItems { get; } = new List<PaymentItem>();
        public Dictionary<string, string> ExternalData { get; } = new Dictionary<string, string>();
        public decimal ResultSum => Items.Sum(item => item.ResultSum);
        IUser IOrder.Waiter => Waiter;
        IReadOnlyList<IOrderItem> IOrder.Items => Items.ToList();
        IReadOnlyList<ITable> IOrder.Tables => Tables.ToList();
        public IReadOnlyList<IPaymentItem> Payments => PaymentItems.ToList();
    }

    public class Phone : IPhone
    {
        public string Value { get; set; }
    }

    public class Client : IClient
    {
        public List<Phone> Phones { get; } = new List<Phone>();
        IReadOnlyList<IPhone> IClient.Phones => Phones.ToList();
    }

    public class DeliveryOrder : Order, IDeliveryOrder
    {
        public Client Client { get; set; }
        IClient IDeliveryOrder.Client => Client;
    }

    public class PaymentItem : IPaymentItem
    {
        public Guid Id { get; } = Guid.NewGuid();
        public bool IsExternal { get; set; } = true;
        public decimal Sum { get; set; }
        public IPaymentType Type { get; set; }
        public PaymentStatus Status { get; set; }
    }

    public class PaymentType : IPaymentType
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public string PaymentSystemKey { get; set; }
    }

    public class User : IUser, ICredentials
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Code { get; set; }
        public bool IsSessionOpen { get; set; }
    }

    internal class Screen : IOrderEditScreen, IPaymentScreen, IUnknownScreen
    {
        public IOrder Order { get; set; }
        public Guid OrderId => Order?.Id ?? Guid.Empty;
    }

    internal class OperationContext : INavigatingToPaymentScreenOperationContext
    {
    }

    internal class SubmittedEntities : ISubmittedEntities
    {
    }

    public class EditSession : IEditSession
    {
        internal readonly List<(Guid OrderId, Action<Order> Edit)> Edits = new List<(Guid, Action<Order>)>();

        public bool HasChanges => Edits.Count > 0;

        private void Edit(IOrderStub order, Action<Order> edit) => Edits.Add((order.Id, edit));

        private static OrderItem Item(Order order, IOrderItemStub item) => order.Items.Single(i => i.Id == item.Id);

        public IPaymentItemStub AddExternalPaymentItem(decimal sum, bool isProcessed, ExternalPaymentItemAdditionalData additionalData,
            object secureData, IPaymentType paymentType, IOrderStub order)
        {
            var item = new PaymentItem { Sum = sum, Type = paymentType, Status = isProcessed ? PaymentStatus.Processed : PaymentStatus.None };
            Edit(order, o => o.PaymentItems.Add(item));
            return item;
        }

        public void ChangePaymentItemSum(decimal sum, decimal tipSum, decimal totalSum, IPaymentItemStub paymentItem, IOrderStub order) =>
            Edit(order, o => o.PaymentItems.Single(p => p.Id == paymentItem.Id).Sum = sum);

        public void DeleteExternalPaymentItem(IPaymentItemStub paymentItem, IOrderStub order) =>
            Edit(order, o => o.PaymentItems.RemoveAll(p => p.Id == paymentItem.Id));

        /// <summary>
        /// isPublic is ignored here and any reader gets the value. In iikoFront, data added with
        /// isPublic false is visible only to the plugin that added it.
        /// </summary>
        public void AddOrderExternalData(string key, string value, bool isPublic, IOrderStub order) =>
            Edit(order, o => o.ExternalData[key] = value);

        public void ChangeOrderItemComment(string comment, IOrderStub order, IOrderItemStub orderItem) =>
            Edit(order, o => Item(o, orderItem).Comment = new ItemComment { Comment = comment });

        public void DeleteOrderItemComment(IOrderStub order, IOrderItemStub orderItem) =>
            Edit(order, o => Item(o, orderItem).Comment = null);

        public void DeletePrintedOrderItemComment(IOrderStub order, IOrderItemStub orderItem) =>
            Edit(order, o => Item(o, orderItem).Comment.Deleted = true);
    }

    /// <summary>Answers each popup as the host was told; keeps what it showed.</summary>
    public class ViewManager : IViewManager
    {
        public List<string> Shown { get; } = new List<string>();

        /// <summary>Who answers a permission popup; null answers it as cancelled.</summary>
        public User PermissionUser { get; set; }

        public void ShowOkPopup(string title, string message) => Shown.Add($"{title}: {message}");

        public void ShowErrorPopup(string message) => Shown.Add(message);

        public IUser ShowCheckPermissionPopup(string permissionCode)
        {
            Shown.Add($"permission {permissionCode}");
            // permissionCode is not checked against the user's rights in this stub, unlike
            // iikoFront, which asks for a user who holds that permission.
            return PermissionUser;
        }

        /// <summary>The cashier answers no.</summary>
        public bool ShowYesNoPopup(string title, string message)
        {
            Shown.Add($"{title}: {message}");
            // iikoFront instead shows the dialog and returns the cashier's real answer.
            return false;
        }

        /// <summary>The cashier cancels the keyboard.</summary>
        public string ShowKeyboard(string title, string initialText, int maxTextLength)
        {
            Shown.Add(title);
            // iikoFront instead shows the keyboard and returns the typed text, giving null only
            // when it is cancelled.
            return null;
        }
    }

    public class Log : ILog
    {
        public List<string> Lines { get; } = new List<string>();

        public void Info(string message)
        {
            lock (Lines) Lines.Add(message);
        }

        public void InfoFormat(string format, params object[] args) =>
            Info(args.Length == 0 ? format : $"{format} {string.Join(" ", args)}");

        /// <summary>
        /// Errors land in the same list as info lines and lose their level here; iikoFront's log
        /// keeps them as errors.
        /// </summary>
        public void Error(string message) => Info(message);
    }

    public class HandledNotification<T> : IHandledNotification<T>
    {
        private readonly List<Func<T, bool>> _handlers = new List<Func<T, bool>>();

        public IDisposable Subscribe(Func<T, bool> handler)
        {
            lock (_handlers) _handlers.Add(handler);
            return Disposable.Create(() => { lock (_handlers) _handlers.Remove(handler); });
        }

        /// <summary>Gives the value to each handler until one takes it.</summary>
        public bool Fire(T value)
        {
            List<Func<T, bool>> handlers;
            lock (_handlers) handlers = _handlers.ToList();
            return handlers.Any(handler => handler(value));
        }
    }

    public class Notifications : INotificationService
    {
        public Subject<EntityChangedEventArgs<IOrder>> OrderChanged { get; } = new Subject<EntityChangedEventArgs<IOrder>>();
        public Subject<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged { get; } = new Subject<EntityChangedEventArgs<IDeliveryOrder>>();
        public Subject<(IOrder order, Guid orderId, IUser user)> OrderStorned { get; } = new Subject<(IOrder, Guid, IUser)>();
        public Subject<(IPaymentScreen screen, IViewManager viewManager)> PaymentScreenUpdated { get; } = new Subject<(IPaymentScreen, IViewManager)>();
        public Subject<(IOrder order, IPointOfSale pointOfSale, IOperationService operationService, IViewManager viewManager,
            INavigatingToPaymentScreenOperationContext context)> NavigatingToPaymentScreen { get; } =
            new Subject<(IOrder, IPointOfSale, IOperationService, IViewManager, INavigatingToPaymentScreenOperationContext)>();
        public Subject<IScreen> ScreenChanged { get; } = new Subject<IScreen>();
        public Subject<(CultureInfo oldCulture, CultureInfo newCulture)> CurrentCultureChanged { get; } = new Subject<(CultureInfo, CultureInfo)>();
        public Subject<(IUser user, bool isOpened)> PersonalSessionChanged { get; } = new Subject<(IUser, bool)>();
        public HandledNotification<(string barcode, IOrder order, IOperationService operationService, IViewManager viewManager)> OrderEditBarcodeScanned { get; } =
            new HandledNotification<(string, IOrder, IOperationService, IViewManager)>();

        IObservable<EntityChangedEventArgs<IOrder>> INotificationService.OrderChanged => OrderChanged;
        IObservable<EntityChangedEventArgs<IDeliveryOrder>> INotificationService.DeliveryOrderChanged => DeliveryOrderChanged;
        IObservable<(IOrder order, Guid orderId, IUser user)> INotificationService.OrderStorned => OrderStorned;
        IObservable<(IPaymentScreen screen, IViewManager viewManager)> INotificationService.PaymentScreenUpdated => PaymentScreenUpdated;
        IObservable<(IOrder order, IPointOfSale pointOfSale, IOperationService operationService, IViewManager viewManager,
            INavigatingToPaymentScreenOperationContext context)> INotificationService.NavigatingToPaymentScreen => NavigatingToPaymentScreen;
        IObservable<IScreen> INotificationService.ScreenChanged => ScreenChanged;
        IObservable<(CultureInfo oldCulture, CultureInfo newCulture)> INotificationService.CurrentCultureChanged => CurrentCultureChanged;
        IObservable<(IUser user, bool isOpened)> INotificationService.PersonalSessionChanged => PersonalSessionChanged;
        IHandledNotification<(string barcode, IOrder order, IOperationService operationService, IViewManager viewManager)> INotificationService.OrderEditBarcodeScanned =>
            OrderEditBarcodeScanned;
    }

    public class InMemoryFront : IOperationService
    {
        private readonly object _sync = new object();
        private int _nextNumber = 1;

        public List<Order> Orders { get; } = new List<Order>();
        public List<PaymentType> PaymentTypes { get; } = new List<PaymentType>();
        public List<Product> Products { get; } = new List<Product>();
        public Terminal Terminal { get; } = new Terminal();
        public User Cashier { get; } = new User { Name = "Cashier", Code = "79000000000" };
        public User CurrentUser { get; set; }
        public ViewManager ViewManager { get; } = new ViewManager();
        public Notifications Notifications { get; } = new Notifications();
        public Log Log { get; } = new Log();
        public List<string> Messages { get; } = new List<string>();
        public Dictionary<string, Action<(IViewManager viewManager, IReceiptPrinter printer)>> PluginMenuButtons { get; } =
            new Dictionary<string, Action<(IViewManager, IReceiptPrinter)>>();
        public Dictionary<string, Action<(IOrder order, IOperationService operationService, IViewManager viewManager)>> OrderEditButtons { get; } =
            new Dictionary<string, Action<(IOrder, IOperationService, IViewManager)>>();

        /// <summary>Payment systems that plugins tried to register.</summary>
        public List<IPaymentProcessor> RefusedPaymentSystems { get; } = new List<IPaymentProcessor>();

        /// <summary>How many of the next submits fail, as when another terminal changed the order first.</summary>
        public int ModifiedElsewhereSubmits { get; set; }

        public InMemoryFront()
        {
            CurrentUser = Cashier;
        }

        /// <summary>Makes this host the one that plugins see through <see cref="PluginContext"/>.</summary>
        public InMemoryFront Install()
        {
            PluginContext.Operations = this;
            PluginContext.Notifications = Notifications;
            PluginContext.Log = Log;
            return this;
        }

        private TOrder Add<TOrder>(TOrder order, (string Name, decimal Price, decimal Amount)[] items) where TOrder : Order
        {
            lock (_sync)
            {
                order.Number = _nextNumber++;
                order.LastChangedTerminalId = Terminal.Id;
                order.Waiter = CurrentUser;
                order.Tables.Add(new Table());
                order.Items.AddRange(items.Select(i => new OrderItem { Product = ProductNamed(i.Name), Price = i.Price, Amount = i.Amount }));
                Orders.Add(order);
            }

            return order;
        }

        private Product ProductNamed(string name)
        {
            var product = Products.FirstOrDefault(p => p.Name == name);
            if (product == null)
                Products.Add(product = new Product { Name = name, VatPercent = 20 });
            return product;
        }

        /// <summary>A new order with its items, as the cashier makes it.</summary>
        public Order AddOrder(params (string Name, decimal Price, decimal Amount)[] items)
        {
            var order = Add(new Order(), items);
            Notifications.OrderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order, EntityEventType.Created));
            return order;
        }

        public DeliveryOrder AddDeliveryOrder(Client client, params (string Name, decimal Price, decimal Amount)[] items)
        {
            var order = Add(new DeliveryOrder { Client = client }, items);
            Notifications.DeliveryOrderChanged.OnNext(new EntityChangedEventArgs<IDeliveryOrder>(order, EntityEventType.Created));
            return order;
        }

        public PaymentType AddPaymentType(string name, string paymentSystemKey = null)
        {
            var type = new PaymentType { Name = name, PaymentSystemKey = paymentSystemKey };
            lock (_sync) PaymentTypes.Add(type);
            return type;
        }

        /// <summary>Pays the rest of the order with the payment type and closes it.</summary>
        public void CloseOrder(Order order, PaymentType paymentType)
        {
            lock (_sync)
            {
                var rest = order.ResultSum - order.PaymentItems.Sum(p => p.Sum);
                if (rest > 0)
                    order.PaymentItems.Add(new PaymentItem { Sum = rest, Type = paymentType, IsExternal = paymentType.PaymentSystemKey != null });
                order.PaymentItems.ForEach(p => p.Status = PaymentStatus.Processed);
                order.Status = OrderStatus.Closed;
                order.CloseTime = DateTime.Now;
            }

            if (order is DeliveryOrder delivery)
                Notifications.DeliveryOrderChanged.OnNext(new EntityChangedEventArgs<IDeliveryOrder>(delivery, EntityEventType.Updated));
            else
                Notifications.OrderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order, EntityEventType.Updated));
        }

        /// <summary>Returns the payments of a closed order.</summary>
        public void StornoOrder(Order order)
        {
            lock (_sync)
            {
                order.PaymentItems.ForEach(p => p.Status = PaymentStatus.Storned);
                order.Status = OrderStatus.New;
            }

            Notifications.OrderStorned.OnNext((order, order.Id, CurrentUser));
        }

        /// <summary>The order open on the order edit screen.</summary>
        public Order CurrentOrder { get; private set; }

        public void OpenOrderEditScreen(Order order)
        {
            CurrentOrder = order;
            Notifications.ScreenChanged.OnNext(new Screen { Order = order });
        }

        public void TryEditCurrentOrder(Action<(IOrder order, IOperationService operation, IViewManager viewManager)> edit)
        {
            var order = CurrentOrder ?? throw new NotSupportedException("No order is open on the order edit screen");
            edit((order, this, ViewManager));
        }

        public void GoToPaymentScreen(Order order)
        {
            CurrentOrder = null;
            Notifications.NavigatingToPaymentScreen.OnNext((order, null, this, ViewManager, new OperationContext()));
            Notifications.PaymentScreenUpdated.OnNext((new Screen { Order = order }, ViewManager));
        }

        public bool ScanBarcode(string barcode, Order order) =>
            Notifications.OrderEditBarcodeScanned.Fire((barcode, order, this, ViewManager));

        public void PressOrderEditButton(string caption, Order order) => OrderEditButtons[caption]((order, this, ViewManager));

        public void PressPluginMenuButton(string caption) => PluginMenuButtons[caption]((ViewManager, null));

        public void OpenShift(User user) => OpenPersonalSession(user, null, user);

        public void CloseShift(User user)
        {
            user.IsSessionOpen = false;
            Notifications.PersonalSessionChanged.OnNext((user, false));
        }

        internal Order FindOrder(Guid orderId) => Orders.SingleOrDefault(o => o.Id == orderId);

        public IOrder GetOrderById(Guid orderId) =>
            TryGetOrderById(orderId) ?? throw new EntityNotFoundException($"Order {orderId} not found");

        public IOrder TryGetOrderById(Guid orderId)
        {
            lock (_sync) return FindOrder(orderId);
        }

        public IReadOnlyList<IOrder> GetOrders(bool includeDeleted = false, bool includeDeliveryOrders = false)
        {
            lock (_sync)
                return Orders.Where(o => (includeDeleted || o.Status != OrderStatus.Deleted) && (includeDeliveryOrders || !(o is DeliveryOrder))).ToList();
        }

        public IDeliveryOrder GetDeliveryOrderById(Guid orderId) =>
            GetOrderById(orderId) as IDeliveryOrder ?? throw new EntityNotFoundException($"Delivery order {orderId} not found");

        public IProduct TryGetProductById(Guid productId)
        {
            lock (_sync) return Products.FirstOrDefault(p => p.Id == productId);
        }

        public ITerminal GetHostTerminal() => Terminal;

        public IUser GetCurrentUser() => CurrentUser;

        /// <summary>
        /// The credentials and comment are ignored here and the user is cast to this stub's User,
        /// while iikoFront checks the credentials before opening the session.
        /// </summary>
        public void OpenPersonalSession(ICredentials credentials, string comment, IUser user)
        {
            ((User)user).IsSessionOpen = true;
            Notifications.PersonalSessionChanged.OnNext((user, true));
        }

        public void AddErrorMessage(string message, TimeSpan? timeout = null)
        {
            lock (Messages) Messages.Add(message);
        }

        /// <summary>
        /// Notifications and errors share one list in this stub and the timeout is ignored;
        /// iikoFront shows the two kinds differently and hides them once the timeout passes.
        /// </summary>
        public void AddNotificationMessage(string message, TimeSpan? timeout = null) => AddErrorMessage(message, timeout);

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager viewManager, IReceiptPrinter printer)> callback)
        {
            lock (_sync) PluginMenuButtons[caption] = callback;
            return Disposable.Create(() => { lock (_sync) PluginMenuButtons.Remove(caption); });
        }

        public IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> callback)
        {
            lock (_sync) OrderEditButtons[caption] = callback;
            return Disposable.Create(() => { lock (_sync) OrderEditButtons.Remove(caption); });
        }

        public IReadOnlyList<IPaymentType> GetPaymentTypes()
        {
            lock (_sync) return PaymentTypes.ToList();
        }

        public IPaymentType GetPaymentTypeById(Guid paymentTypeId) =>
            GetPaymentTypes().SingleOrDefault(p => p.Id == paymentTypeId) ?? throw new EntityNotFoundException($"Payment type {paymentTypeId} not found");

        public string GetPaymentSystemKey(IPaymentType paymentType) => (paymentType as PaymentType)?.PaymentSystemKey;

        public string TryGetOrderExternalDataByKey(IOrder order, string key)
        {
            lock (_sync) return FindOrder(order.Id)?.ExternalData.TryGetValue(key, out var value) == true ? value : null;
        }

        public ICredentials GetCredentials() => CurrentUser;

        public IEditSession CreateEditSession() => new EditSession();

        public ISubmittedEntities SubmitChanges(IEditSession editSession, ICredentials credentials)
        {
            if (credentials == null)
                throw new ArgumentNullException(nameof(credentials));
            var edits = ((EditSession)editSession).Edits;
            lock (_sync)
            {
                if (ModifiedElsewhereSubmits > 0)
                {
                    ModifiedElsewhereSubmits--;
                    throw new EntityModifiedException("The order was changed on another terminal");
                }
                foreach (var (orderId, edit) in edits)
                    edit(FindOrder(orderId) ?? throw new EntityNotFoundException($"Order {orderId} not found"));
            }

            // This stub returns an empty result, whereas iikoFront's result lists the entities
            // that the submit created or changed.
            return new SubmittedEntities();
        }

        public void DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrderStub order, ICredentials credentials)
        {
            var session = new EditSession();
            session.DeleteExternalPaymentItem(paymentItem, order);
            SubmitChanges(session, credentials);
        }

        /// <summary>The licence of this host allows no payment system: each registration is refused.</summary>
        public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor, bool canProcessPaymentsSilently,
            FiscalPaymentTypeGroup fiscalPaymentTypeGroup)
        {
            lock (_sync) RefusedPaymentSystems.Add(paymentProcessor);
            // When licensed, iikoFront instead registers the processor and returns a handle that
            // unregisters it.
            throw new LicenseRestrictionException($"The licence does not allow the payment system {paymentProcessor.PaymentSystemKey}");
        }
    }
}
