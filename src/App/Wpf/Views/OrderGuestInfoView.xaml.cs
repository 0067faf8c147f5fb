using System;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Wpf.Models;

namespace SailPlayPlugin.App.Wpf.Views
{
    /// <summary>
    /// Гость заказа: баланс, теги, предложения, история, списание баллов, промокод и оплата
    /// </summary>
    public partial class OrderGuestInfoView
    {
        public OrderGuestInfoView() => InitializeComponent();

        /// <summary>
        /// Each call builds a new model for the order and a fresh view that AttachTo returns.
        /// </summary>
        public static OrderGuestInfoView Generator(Guid orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
            => new OrderGuestInfoModel(orderId, viewManager, operationService, onError).AttachTo(new OrderGuestInfoView());
    }
}
