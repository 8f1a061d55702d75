// Stand-in for iikoFront itself: a plain in-memory host with orders, payment types and their payment systems, edit
// sessions that apply their edits when submitted, and a view manager that answers popups as it was told.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.InMemory
{
    public class OrderItem
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public decimal Price { get; set; }
        public decimal Amount { get; set; } = 1;
    }

    public class Order : IOrder
    {
        public Guid Id { get; } = Guid.NewGuid();
        public int Number { get; set; }
        public List<OrderItem> Items { get; } = new List<OrderItem>();
        public List<PaymentItem> PaymentItems { get; } = new List<PaymentItem>();
        public Dictionary<string, string> ExternalData { get; } = new Dictionary<string, string>();
        public decimal ResultSum => Items.Sum(item => item.Price * item.Amount);
        public IReadOnlyList<IPaymentItem> Payments => PaymentItems.ToList();
    }

    public class PaymentItem : IPaymentItem
    {
        public Guid Id { get; } = Guid.NewGuid();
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
    }

    public class EditSession : IEditSession
    {
        internal readonly List<Action<InMemoryFront>> Edits = new List<Action<InMemoryFront>>();

        public bool HasChanges => Edits.Count > 0;

        private void Edit(IOrderStub order, Action<Order> edit) => Edits.Add(front => edit(front.FindOrder(order.Id)));

        public IPaymentItemStub AddExternalPaymentItem(decimal sum, bool isProcessed, ExternalPaymentItemAdditionalData additionalData,
            object secureData, IPaymentType paymentType, IOrderStub order)
        {
            var item = new PaymentItem { Sum = sum, Type = paymentType, Status = isProcessed ? PaymentStatus.Processed : PaymentStatus.None };
            Edit(order, o => o.PaymentItems.Add(item));
            return item;
        }

        public void ChangePaymentItemSum(decimal sum, decimal tipSum, decimal totalSum, IPaymentItemStub paymentItem, IOrderStub order) =>
            Edit(order, o => o.PaymentItems.Single(p => p.Id == paymentItem.Id).Sum = sum);

        public void AddOrderExternalData(string key, string value, bool isPublic, IOrderStub order) =>
            Edit(order, o => o.ExternalData[key] = value);
    }

    /// <summary>Answers each popup as the host was told; keeps what it showed.</summary>
    public class ViewManager : IViewManager
    {
        public List<string> Shown { get; } = new List<string>();

        public void ShowOkPopup(string title, string message) => Shown.Add($"{title}: {message}");
    }

    public class InMemoryFront : IOperationService
    {
        private readonly object _sync = new object();
        private int _nextNumber = 1;

        public List<Order> Orders { get; } = new List<Order>();
        public List<PaymentType> PaymentTypes { get; } = new List<PaymentType>();
        public User Cashier { get; } = new User { Name = "Cashier" };
        public ViewManager ViewManager { get; } = new ViewManager();

        /// <summary>Payment systems that plugins tried to register.</summary>
        public List<IPaymentProcessor> RefusedPaymentSystems { get; } = new List<IPaymentProcessor>();

        public Order AddOrder(params (string Name, decimal Price, decimal Amount)[] items)
        {
            lock (_sync)
            {
                var order = new Order { Number = _nextNumber++ };
                order.Items.AddRange(items.Select(i => new OrderItem { Name = i.Name, Price = i.Price, Amount = i.Amount }));
                Orders.Add(order);
                return order;
            }
        }

        public PaymentType AddPaymentType(string name, string paymentSystemKey = null)
        {
            var type = new PaymentType { Name = name, PaymentSystemKey = paymentSystemKey };
            lock (_sync) PaymentTypes.Add(type);
            return type;
        }

        internal Order FindOrder(Guid orderId) => Orders.SingleOrDefault(o => o.Id == orderId);

        public IOrder GetOrderById(Guid orderId) =>
            TryGetOrderById(orderId) ?? throw new EntityNotFoundException($"Order {orderId} not found");

        public IOrder TryGetOrderById(Guid orderId)
        {
            lock (_sync) return FindOrder(orderId);
        }

        public IReadOnlyList<IOrder> GetOrders()
        {
            lock (_sync) return Orders.ToList();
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

        public ICredentials GetCredentials() => Cashier;

        public IEditSession CreateEditSession() => new EditSession();

        public void SubmitChanges(IEditSession editSession, ICredentials credentials)
        {
            if (credentials == null)
                throw new ArgumentNullException(nameof(credentials));
            lock (_sync)
                foreach (var edit in ((EditSession)editSession).Edits)
                    edit(this);
        }

        public void DeleteExternalPaymentItem(IPaymentItem paymentItem, IOrderStub order, ICredentials credentials)
        {
            var session = new EditSession();
            session.Edits.Add(front => front.FindOrder(order.Id).PaymentItems.RemoveAll(p => p.Id == paymentItem.Id));
            SubmitChanges(session, credentials);
        }

        /// <summary>The licence of this host allows no payment system: each registration is refused.</summary>
        public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor, bool canProcessPaymentsSilently,
            FiscalPaymentTypeGroup fiscalPaymentTypeGroup)
        {
            lock (_sync) RefusedPaymentSystems.Add(paymentProcessor);
            throw new LicenseRestrictionException($"The licence does not allow the payment system {paymentProcessor.PaymentSystemKey}");
        }
    }
}
