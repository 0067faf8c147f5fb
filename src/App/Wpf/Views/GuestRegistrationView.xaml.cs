using System;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Wpf.Models;

namespace SailPlayPlugin.App.Wpf.Views
{
    /// <summary>
    /// Регистрация гостя с кодом из СМС, с картой или без
    /// </summary>
    public partial class GuestRegistrationView
    {
        public GuestRegistrationView() => InitializeComponent();

        /// <summary>
        /// orderId may be null and reaches the model as given; each call builds a new model and
        /// view.
        /// </summary>
        public static GuestRegistrationView Generator(Guid? orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
            => new GuestRegistrationModel(orderId, viewManager, operationService, onError).AttachTo(new GuestRegistrationView());
    }
}
