// Stand-in for iikoFront itself, the host program that loads the plugin: a small in-memory host
// with orders, their items and payments, payment types, products, the messages shown to the
// cashier and the order open on the host's screen. The example and the tests use it to play
// iikoFront's part.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
    public class FrontHost : IOperationService, INotificationService, IPluginIntegrationService
    {
        private readonly List<Order> _orders = new();
        private readonly List<IPaymentType> _paymentTypes = new();
        private readonly List<Product> _products = new();
        private readonly List<string> _orderScreenButtons = new();
        private bool _editingOrderOnScreen;

        /// <summary>The host sets up the SDK's context, as iikoFront does before it loads a plugin.</summary>
        public FrontHost()
        {
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Integration = this;
        }

        public event Action<IOrder, OrderStatus> OrderChanged;

        /// <summary>What was shown to the cashier, errors and notifications alike.</summary>
        public List<string> Messages { get; } = new();

        /// <summary>The order open on the host's screen: locked for edits from elsewhere.</summary>
        public IOrder OrderOnScreen { get; set; }

        public IViewManager ViewManager { get; set; }

        /// <summary>The captions of the buttons that plugins put on the order screen.</summary>
        public IReadOnlyList<string> OrderScreenButtons => _orderScreenButtons;

        public Product AddProduct(string name, decimal price, bool isActive = true)
        {
            var product = new Product { Name = name, Price = price, IsActive = isActive };
            _products.Add(product);
            return product;
        }

        public IPaymentType AddPaymentType(string name, PaymentTypeKind kind, string paymentSystemKey = null)
        {
            var type = new PaymentType { Name = name, Kind = kind, PaymentSystemKey = paymentSystemKey };
            _paymentTypes.Add(type);
            return type;
        }

        public IOrder OpenOrder(params (Product product, decimal amount)[] items) => AddOrder(new Order(), items);

        public IOrder OpenDeliveryOrder(OrderServiceType serviceType, params (Product product, decimal amount)[] items)
            => AddOrder(new DeliveryOrder { OrderType = new OrderType { OrderServiceType = serviceType } }, items);

        public void AddPayment(IOrder order, IPaymentType type, decimal sum) => Change(order, o => o.AddPayment(type, sum));

        public void CloseOrder(IOrder order)
        {
            if (OrderOnScreen?.Id == order.Id)
                OrderOnScreen = null;
            Change(order, o => { o.Status = OrderStatus.Closed; o.CloseTime = DateTime.Now; });
        }

        public void ReopenOrder(IOrder order) => Change(order, o => { o.Status = OrderStatus.New; o.CloseTime = null; });

        public void DeleteOrder(IOrder order) => Change(order, o => o.Status = OrderStatus.Deleted);

        /// <summary>
        /// Any pin, even an empty or unknown one, yields credentials here, while iikoFront refuses
        /// a pin that belongs to none of its users.
        /// </summary>
        public ICredentials AuthenticateByPin(string pin) => new Credentials();

        public IOrder GetOrderById(Guid orderId) => TryGetOrderById(orderId) ?? throw new KeyNotFoundException($"Order {orderId} not found");

        public IOrder TryGetOrderById(Guid orderId) => _orders.FirstOrDefault(o => o.Id == orderId);

        public IProduct TryGetProductById(Guid productId) => _products.FirstOrDefault(p => p.Id == productId);

        public IReadOnlyList<IPaymentType> GetPaymentTypes() => _paymentTypes;

        public IEditSession CreateEditSession() => new EditSession();

        public void SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            if (!(credentials is Credentials))
                throw new UnauthorizedAccessException("Changes need the credentials of a user of this host");
            var changes = ((EditSession)editSession).Changes;
            if (!_editingOrderOnScreen && changes.Any(c => c.order.Id == OrderOnScreen?.Id))
                throw new EntityAlreadyInUseException($"Order {OrderOnScreen.Id} is open on the host's screen");
            foreach (var (order, change) in changes)
                Change(order, change);
        }

        public bool TryEditCurrentOrder(Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> edit)
        {
            if (OrderOnScreen is null)
                return false;
            _editingOrderOnScreen = true;
            try
            {
                // ViewManager stays null unless a test sets it, while iikoFront hands the edit its
                // own view manager.
                edit((OrderOnScreen, this, ViewManager));
            }
            finally
            {
                _editingOrderOnScreen = false;
            }
            return true;
        }

        public IDisposable AddButtonOnOrderScreen(string caption, Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> callback)
        {
            // Only the caption is kept and the callback is dropped, so no button press ever
            // reaches the plugin here, while iikoFront runs the callback when the cashier presses
            // the button.
            _orderScreenButtons.Add(caption);
            return new Removal(() => _orderScreenButtons.Remove(caption));
        }

        public void AddErrorMessage(string message) => Messages.Add(message);

        public void AddNotificationMessage(string message) => Messages.Add(message);

        private Order AddOrder(Order order, (Product product, decimal amount)[] items)
        {
            order.Number = _orders.Count + 1;
            order.OpenTime = DateTime.Now;
            foreach (var (product, amount) in items)
                order.AddItem(product, amount);
            _orders.Add(order);
            return order;
        }

        private void Change(IOrder order, Action<Order> change)
        {
            var stored = _orders.Single(o => o.Id == order.Id);
            var statusBefore = stored.Status;
            change(stored);
            OrderChanged?.Invoke(stored, statusBefore);
        }

        private class Credentials : ICredentials { }

        private class Removal : IDisposable
        {
            private readonly Action _remove;

            public Removal(Action remove) => _remove = remove;

            public void Dispose() => _remove();
        }

        private class EditSession : IEditSession
        {
            public readonly List<(IOrder order, Action<Order> change)> Changes = new();

            public void ChangeOrderIikoCard5Coupon(string coupon, IOrder order) => Changes.Add((order, o => o.IikoCard5Coupon = coupon));

            public void AddOrderExternalData(string key, string value, IOrder order) => Changes.Add((order, o => o.ExternalDataStore[key] = value));

            public void AddPayment(decimal sum, IPaymentType paymentType, IOrder order) => Changes.Add((order, o => o.AddPayment(paymentType, sum)));

            public void AddOrderProductItem(decimal amount, IProduct product, IOrder order) => Changes.Add((order, o => o.AddItem((Product)product, amount)));
        }
    }

    public class Order : IOrder
    {
        public Guid Id { get; } = Guid.NewGuid();
        public int Number { get; set; }
        public OrderStatus Status { get; set; }
        public IReadOnlyList<IOrderProductItem> Items => ItemList;
        public IReadOnlyList<IPayment> Payments => PaymentList;
        public DateTime OpenTime { get; set; }
        public DateTime? CloseTime { get; set; }
        public IUser Cashier { get; set; }
        public IUser Waiter { get; set; }
        public string IikoCard5Coupon { get; set; }
        public IReadOnlyDictionary<string, string> ExternalData => ExternalDataStore;
        internal Dictionary<string, string> ExternalDataStore { get; } = new();
        private List<IOrderProductItem> ItemList { get; } = new();
        private List<IPayment> PaymentList { get; } = new();

        internal void AddItem(Product product, decimal amount)
            => ItemList.Add(new OrderProductItem { Product = product, Amount = amount, ResultSum = product.Price * amount });

        internal void AddPayment(IPaymentType type, decimal sum) => PaymentList.Add(new Payment { Type = type, Sum = sum });
    }

    public class DeliveryOrder : Order, IDeliveryOrder
    {
        public IOrderType OrderType { get; set; }
    }

    public class OrderType : IOrderType
    {
        public OrderServiceType OrderServiceType { get; set; }
    }

    public class OrderProductItem : IOrderProductItem
    {
        public IProduct Product { get; set; }
        public decimal Amount { get; set; }
        public decimal ResultSum { get; set; }
    }

    public class Product : IProduct
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public decimal Price { get; set; }
        public bool IsActive { get; set; }
    }

    public class PaymentType : IPaymentType
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public PaymentTypeKind Kind { get; set; }
        public string PaymentSystemKey { get; set; }
    }

    public class Payment : IPayment
    {
        public IPaymentType Type { get; set; }
        public decimal Sum { get; set; }
    }
}
