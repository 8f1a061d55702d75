// Stand-in for the iikoFront plugin API (Resto.Front.Api), which no registry serves: the interfaces, data types, enums
// and exceptions that the plugin uses, with only the members that it calls. InMemoryFront.cs implements them.
using System;
using System.Collections.Generic;
using System.Globalization;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface IOperationService
    {
        IOrder GetOrderById(Guid orderId);
        IOrder TryGetOrderById(Guid orderId);
        IReadOnlyList<IOrder> GetOrders(bool includeDeleted = false, bool includeDeliveryOrders = false);
        IDeliveryOrder GetDeliveryOrderById(Guid orderId);
        IProduct TryGetProductById(Guid productId);
        ITerminal GetHostTerminal();
        IUser GetCurrentUser();
        void OpenPersonalSession(ICredentials credentials, string comment, IUser user);
        void AddErrorMessage(string message, TimeSpan? timeout = null);
        void AddNotificationMessage(string message, TimeSpan? timeout = null);
        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager viewManager, IReceiptPrinter printer)> callback);
        IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> callback);

        /// <summary>Edits the order open on the order edit screen; NotSupportedException where none is open.</summary>
        void TryEditCurrentOrder(Action<(IOrder order, IOperationService operation, IViewManager viewManager)> edit);
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        IPaymentType GetPaymentTypeById(Guid paymentTypeId);
        string GetPaymentSystemKey(IPaymentType paymentType);
        string TryGetOrderExternalDataByKey(IOrder order, string key);
        ICredentials GetCredentials();
        IEditSession CreateEditSession();
        ISubmittedEntities SubmitChanges(IEditSession editSession, ICredentials credentials);
        void DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrderStub order, ICredentials credentials);
        IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor, bool canProcessPaymentsSilently, FiscalPaymentTypeGroup fiscalPaymentTypeGroup);
    }

    /// <summary>The log of iikoFront.</summary>
    public interface ILog
    {
        void Info(string message);
        void InfoFormat(string format, params object[] args);
        void Error(string message);
    }

    /// <summary>A notification whose handlers answer whether they took it; the first that does ends it.</summary>
    public interface IHandledNotification<T>
    {
        IDisposable Subscribe(Func<T, bool> handler);
    }

    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
        IObservable<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged { get; }
        IObservable<(IOrder order, Guid orderId, IUser user)> OrderStorned { get; }
        IObservable<(IPaymentScreen screen, IViewManager viewManager)> PaymentScreenUpdated { get; }
        IObservable<(IOrder order, IPointOfSale pointOfSale, IOperationService operationService, IViewManager viewManager,
            INavigatingToPaymentScreenOperationContext context)> NavigatingToPaymentScreen { get; }
        IObservable<IScreen> ScreenChanged { get; }
        IObservable<(CultureInfo oldCulture, CultureInfo newCulture)> CurrentCultureChanged { get; }
        IObservable<(IUser user, bool isOpened)> PersonalSessionChanged { get; }
        IHandledNotification<(string barcode, IOrder order, IOperationService operationService, IViewManager viewManager)> OrderEditBarcodeScanned { get; }
    }

    /// <summary>A payment system that iikoFront calls to take, cancel and return its payments.</summary>
    public interface IPaymentProcessor
    {
        string PaymentSystemKey { get; }
        string PaymentSystemName { get; }

        void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier,
            IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale,
            IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale,
            IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService,
            IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService,
            IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);

        void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier,
            IReceiptPrinter printer, IViewManager viewManager);

        void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale,
            IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);

        void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId,
            IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);

        void ReturnPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale,
            IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);

        bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context);

        void OnPaymentDeleting(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService,
            IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
    }

    /// <summary>What iikoFront hands to a plugin.</summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
        public static ILog Log { get; set; }
    }
}

namespace Resto.Front.Api.Data.Common
{
    public enum EntityEventType
    {
        Created,
        Updated,
        Removed
    }

    public class EntityChangedEventArgs<T>
    {
        public EntityChangedEventArgs(T entity, EntityEventType eventType)
        {
            Entity = entity;
            EventType = eventType;
        }

        public T Entity { get; }
        public EntityEventType EventType { get; }
    }
}

namespace Resto.Front.Api.Data.Brd
{
    public interface IPhone
    {
        string Value { get; }
    }

    public interface IClient
    {
        IReadOnlyList<IPhone> Phones { get; }
    }
}

namespace Resto.Front.Api.Data.Screens
{
    public interface IScreen
    {
    }

    public interface IOrderEditScreen : IScreen
    {
        IOrder Order { get; }
    }

    public interface IPaymentScreen : IScreen
    {
        Guid OrderId { get; }
    }

    public interface IUnknownScreen : IScreen
    {
    }
}

namespace Resto.Front.Api.OperationContexts
{
    public interface INavigatingToPaymentScreenOperationContext
    {
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus
    {
        New,
        Bill,
        Closed,
        Deleted
    }

    public enum OrderItemStatus
    {
        Added,
        CookingStarted,
        CookingCompleted,
        Served
    }

    public interface IOrder : IOrderStub
    {
        int Number { get; }
        OrderStatus Status { get; }
        decimal ResultSum { get; }
        DateTime OpenTime { get; }
        DateTime? CloseTime { get; }
        Guid LastChangedTerminalId { get; }
        IUser Waiter { get; }
        IReadOnlyList<IOrderItem> Items { get; }
        IReadOnlyList<ITable> Tables { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
    }

    public interface IDeliveryOrder : IOrder
    {
        Resto.Front.Api.Data.Brd.IClient Client { get; }
    }

    public interface IOrderItem : IOrderItemStub
    {
        decimal Amount { get; }
        decimal Price { get; }
        decimal ResultSum { get; }
        OrderItemStatus Status { get; }
    }

    public interface IOrderItemComment
    {
        string Comment { get; }
        bool Deleted { get; }
    }

    /// <summary>A dish cooked in the kitchen.</summary>
    public interface IOrderCookingItem : IOrderItem
    {
        IProduct Product { get; }
        IOrderItemComment Comment { get; }
    }

    public interface IPaymentItem : IPaymentItemStub
    {
        bool IsExternal { get; }
        decimal Sum { get; }
        IPaymentType Type { get; }
        Resto.Front.Api.Extensions.PaymentStatus Status { get; }
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentType
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IPaymentDataContext
    {
    }

    public enum FiscalPaymentTypeGroup
    {
        Cash,
        Card,
        Other
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IPointOfSale
    {
    }

    public interface ITerminal
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface ITable
    {
        Resto.Front.Api.Data.Organization.Sections.IRestaurantSection RestaurantSection { get; }
    }

    public interface IProduct
    {
        Guid Id { get; }
        string Name { get; }
        decimal VatPercent { get; }
        bool IsActive { get; }
    }
}

namespace Resto.Front.Api.Data.Organization.Sections
{
    public interface IRestaurantSection
    {
        bool OrderItemCommentsEnabled { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
        Guid Id { get; }
        string Name { get; }
        string Code { get; }
        bool IsSessionOpen { get; }
    }

    /// <summary>Who submits the changes of an edit session.</summary>
    public interface ICredentials
    {
    }
}

namespace Resto.Front.Api.Extensions
{
    public enum PaymentStatus
    {
        None,
        Processed,
        Storned
    }
}

namespace Resto.Front.Api.Editors
{
    /// <summary>What a submitted edit session changed.</summary>
    public interface ISubmittedEntities
    {
    }

    /// <summary>Edits that change an order only when they are submitted.</summary>
    public interface IEditSession
    {
        bool HasChanges { get; }

        void ChangeOrderItemComment(string comment, IOrderStub order, IOrderItemStub orderItem);

        void DeleteOrderItemComment(IOrderStub order, IOrderItemStub orderItem);

        void DeletePrintedOrderItemComment(IOrderStub order, IOrderItemStub orderItem);

        void DeleteExternalPaymentItem(IPaymentItemStub paymentItem, IOrderStub order);

        IPaymentItemStub AddExternalPaymentItem(decimal sum, bool isProcessed, ExternalPaymentItemAdditionalData additionalData,
            object secureData, IPaymentType paymentType, IOrderStub order);

        void ChangePaymentItemSum(decimal sum, decimal tipSum, decimal totalSum, IPaymentItemStub paymentItem, IOrderStub order);

        void AddOrderExternalData(string key, string value, bool isPublic, IOrderStub order);
    }
}

namespace Resto.Front.Api.Editors.Stubs
{
    public interface IOrderStub
    {
        Guid Id { get; }
    }

    public interface IPaymentItemStub
    {
        Guid Id { get; }
    }

    public interface IOrderItemStub
    {
        Guid Id { get; }
    }

    public class ExternalPaymentItemAdditionalData
    {
    }
}

namespace Resto.Front.Api.UI
{
    public interface IReceiptPrinter
    {
    }

    public interface IViewManager
    {
        void ShowOkPopup(string title, string message);

        void ShowErrorPopup(string message);

        /// <summary>Asks for a user who has the permission; null when none was given.</summary>
        IUser ShowCheckPermissionPopup(string permissionCode);

        bool ShowYesNoPopup(string title, string message);

        /// <summary>The on-screen keyboard; null when the cashier cancels it.</summary>
        string ShowKeyboard(string title, string initialText, int maxTextLength);
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message, bool quiet = false) : base(message)
        {
            Quiet = quiet;
        }

        public bool Quiet { get; }
    }

    public class LicenseRestrictionException : Exception
    {
        public LicenseRestrictionException(string message) : base(message)
        {
        }
    }

    public class EntityModifiedException : Exception
    {
        public EntityModifiedException(string message) : base(message)
        {
        }
    }

    public class EntityNotFoundException : Exception
    {
        public EntityNotFoundException(string message) : base(message)
        {
        }
    }

    public class EntityAlreadyInUseException : Exception
    {
        public EntityAlreadyInUseException(string message) : base(message)
        {
        }
    }

    public class ConstraintViolationException : Exception
    {
        public ConstraintViolationException(string message) : base(message)
        {
        }
    }
}
