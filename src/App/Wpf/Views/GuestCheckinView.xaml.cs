using System;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Wpf.Models;

namespace SailPlayPlugin.App.Wpf.Views
{
    /// <summary>
    /// Поиск гостя по телефону или номеру карты и привязка его к заказу
    /// </summary>
    public partial class GuestCheckinView
    {
        public GuestCheckinView() => InitializeComponent();

        /// <summary>
        /// Each call builds a new model for the order and binds it to a fresh view.
        /// </summary>
        public static GuestCheckinView Generator(Guid orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
            => new GuestCheckinModel(orderId, viewManager, operationService, onError).AttachTo(new GuestCheckinView());
    }
}
