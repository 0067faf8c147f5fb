// Stand-in for Resto.Front.Api, the plugin SDK of iikoFront (iiko's point-of-sale program), which
// cannot be had here. It holds only the members that the plugin calls; FrontHost.cs beside it
// plays the host program's part in memory.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>iikoFront's own log; the plugin binds it and logs through Serilog.</summary>
    public interface ILog { }

    /// <summary>Set by the host before it creates the plugin.</summary>
    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
        public static IServiceProvider Services { get; set; }
        public static INotificationService Notifications { get; set; }
        public static IPluginIntegrationService Integration { get; set; }
    }

    /// <summary>The plugin's start class: the host creates it and disposes it at shutdown.</summary>
    public interface IFrontPlugin : IDisposable { }

    public interface IOperationService
    {
        ICredentials AuthenticateByPin(string pin);
        IOrder GetOrderById(Guid orderId);
        IOrder TryGetOrderById(Guid orderId);
        IProduct TryGetProductById(Guid productId);
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        IEditSession CreateEditSession();
        void SubmitChanges(ICredentials credentials, IEditSession editSession);
        /// <summary>Runs the edit on the order open on the host's screen; false when none is open.</summary>
        bool TryEditCurrentOrder(Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> edit);
        void AddErrorMessage(string message);
        void AddNotificationMessage(string message);
    }

    /// <summary>Changes to orders, applied together by <see cref="IOperationService.SubmitChanges"/>.</summary>
    public interface IEditSession
    {
        void ChangeOrderIikoCard5Coupon(string coupon, IOrder order);
        void AddOrderExternalData(string key, string value, IOrder order);
        void AddPayment(decimal sum, IPaymentType paymentType, IOrder order);
        void AddOrderProductItem(decimal amount, IProduct product, IOrder order);
    }

    public interface INotificationService
    {
        /// <summary>Raised after every change of an order, with the status it had before.</summary>
        event Action<IOrder, OrderStatus> OrderChanged;
    }

    public interface IPluginIntegrationService
    {
        /// <summary>A button on the order screen; disposing the result removes it.</summary>
        IDisposable AddButtonOnOrderScreen(string caption, Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> callback);
    }
}

namespace Resto.Front.Api.Exceptions
{
    /// <summary>Thrown when an order is edited that is open on the host's screen.</summary>
    public class EntityAlreadyInUseException : Exception
    {
        public EntityAlreadyInUseException(string message) : base(message) { }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials { }

    public interface IUser
    {
        Guid Id { get; }
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProduct
    {
        Guid Id { get; }
        string Name { get; }
        bool IsActive { get; }
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public enum PaymentTypeKind { Cash, Card, Credit, External }

    public interface IPaymentType
    {
        Guid Id { get; }
        string Name { get; }
        PaymentTypeKind Kind { get; }
        string PaymentSystemKey { get; }
    }

    public interface IPayment
    {
        IPaymentType Type { get; }
        decimal Sum { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus { New, Closed, Deleted }

    public enum OrderServiceType { Common, DeliveryByCourier, DeliveryPickUp }

    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        OrderStatus Status { get; }
        IReadOnlyList<IOrderProductItem> Items { get; }
        IReadOnlyList<IPayment> Payments { get; }
        DateTime OpenTime { get; }
        DateTime? CloseTime { get; }
        IUser Cashier { get; }
        IUser Waiter { get; }
        string IikoCard5Coupon { get; }
        IReadOnlyDictionary<string, string> ExternalData { get; }
    }

    public interface IDeliveryOrder : IOrder
    {
        IOrderType OrderType { get; }
    }

    public interface IOrderType
    {
        OrderServiceType OrderServiceType { get; }
    }

    public interface IOrderProductItem
    {
        IProduct Product { get; }
        decimal Amount { get; }
        decimal ResultSum { get; }
    }
}

namespace Resto.Front.Api.UI
{
    /// <summary>iikoFront's own dialogs over its screen.</summary>
    public interface IViewManager
    {
        /// <summary>The on-screen keyboard: the text entered, or null when the cashier cancels.</summary>
        string ShowKeyboard(string title, string initialText, int maxLength);

        bool ShowYesNoPopup(string title, string message);
    }
}
