using System;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Wpf.Models;

namespace SailPlayPlugin.App.Wpf.Views
{
    /// <summary>
    /// Новая карта для зарегистрированного гостя с кодом из СМС
    /// </summary>
    public partial class NewCardView
    {
        public NewCardView() => InitializeComponent();

        /// <summary>
        /// orderId may be null and reaches the model as given; AttachTo returns the new view.
        /// </summary>
        public static NewCardView Generator(Guid? orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
            => new NewCardModel(orderId, viewManager, operationService, onError).AttachTo(new NewCardView());
    }
}
