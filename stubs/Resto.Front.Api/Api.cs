// Stand-in for the iikoFront plugin API (Resto.Front.Api), which no registry serves: the interfaces, data types, enums
// and exceptions that the plugin uses, with only the members that it calls. InMemoryFront.cs implements them.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface IOperationService
    {
        IOrder GetOrderById(Guid orderId);
        IOrder TryGetOrderById(Guid orderId);
        IReadOnlyList<IOrder> GetOrders();
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        IPaymentType GetPaymentTypeById(Guid paymentTypeId);
        string GetPaymentSystemKey(IPaymentType paymentType);
        string TryGetOrderExternalDataByKey(IOrder order, string key);
        ICredentials GetCredentials();
        IEditSession CreateEditSession();
        void SubmitChanges(IEditSession editSession, ICredentials credentials);
        void DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrderStub order, ICredentials credentials);
        IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor, bool canProcessPaymentsSilently, FiscalPaymentTypeGroup fiscalPaymentTypeGroup);
    }

    public interface IReceiptPrinter
    {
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
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder : IOrderStub
    {
        int Number { get; }
        decimal ResultSum { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
    }

    public interface IPaymentItem : IPaymentItemStub
    {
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
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
        Guid Id { get; }
        string Name { get; }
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
    /// <summary>Edits that change an order only when they are submitted.</summary>
    public interface IEditSession
    {
        bool HasChanges { get; }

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

    public class ExternalPaymentItemAdditionalData
    {
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        void ShowOkPopup(string title, string message);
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

    public class ConstraintViolationException : Exception
    {
        public ConstraintViolationException(string message) : base(message)
        {
        }
    }
}
