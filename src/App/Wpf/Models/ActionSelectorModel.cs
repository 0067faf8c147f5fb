/*
 * Model of the first SailPlay window for an order, whose buttons open the check-in, registration
 * or new-card windows through the shared view session. Each opened window gets the same order id,
 * view manager, operation service and error callback, so errors reach the one handler the plugin
 * set.
 */
using System;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Views;

namespace SailPlayPlugin.App.Wpf.Models
{
    /// <summary>
    /// Выбор действия SailPlay для заказа: гость заказа, регистрация гостя, новая карта
    /// </summary>
    internal class ActionSelectorModel : BaseModel
    {
        private readonly Guid _orderId;
        private readonly IViewManager _viewManager;
        private readonly IOperationService _operationService;
        /// <summary>
        /// May be null; it is invoked with ?. below.
        /// </summary>
        private readonly Action<Exception> _onError;

        public ActionSelectorModel(Guid orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
        {
            _orderId = orderId;
            _viewManager = viewManager;
            _operationService = operationService;
            _onError = onError;
        }

        public void Checkin()
            => PluginContext.ViewSession.ShowView(() => GuestCheckinView.Generator(_orderId, _viewManager, _operationService, _onError));

        public void Registration()
            => PluginContext.ViewSession.ShowView(() => GuestRegistrationView.Generator(_orderId, _viewManager, _operationService, _onError));

        public void NewCard()
            => PluginContext.ViewSession.ShowView(() => NewCardView.Generator(_orderId, _viewManager, _operationService, _onError));

        /// <summary>
        /// Closing is reported as an OperationCanceledException to the error callback.
        /// </summary>
        public void ClosePopUp()
        {
            try
            {
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                // The session is closed even when the callback throws.
                PluginContext.ViewSession.Close();
            }
        }
    }
}
