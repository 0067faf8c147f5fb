/*
 * Code behind for the SailPlay action window, whose Generator builds the window together with its
 * model.
 */
using System;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Wpf.Models;

namespace SailPlayPlugin.App.Wpf.Views
{
    /// <summary>
    /// Выбор действия SailPlay для заказа
    /// </summary>
    public partial class ActionSelectorView
    {
        public ActionSelectorView() => InitializeComponent();

        /// <summary>
        /// AttachTo makes the model the window's data context and disposes it when the window
        /// closes.
        /// </summary>
        public static ActionSelectorView Generator(Guid orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
            => new ActionSelectorModel(orderId, viewManager, operationService, onError).AttachTo(new ActionSelectorView());
    }
}
