/*
 * Creates the guest profile view and attaches a new GuestProfileModel to it, built from the phone,
 * an optional order id, the host's services and an error callback.
 */
using System;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Wpf.Models;

namespace SailPlayPlugin.App.Wpf.Views
{
    /// <summary>
    /// Профиль гостя: загрузка, правка, сохранение в SailPlay
    /// </summary>
    public partial class GuestProfileView
    {
        public GuestProfileView() => InitializeComponent();

        /// <summary>
        /// orderId is nullable, so a profile can be opened without an order.
        /// </summary>
        public static GuestProfileView Generator(string phone, Guid? orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
            => new GuestProfileModel(phone, orderId, viewManager, operationService, onError).AttachTo(new GuestProfileView());
    }
}
