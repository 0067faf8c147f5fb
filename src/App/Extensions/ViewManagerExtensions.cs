/*
 * Asks the cashier whether to retry a failed SailPlay calculation, showing the popup above the
 * plugin window.
 */
using System.Windows;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Extensions.Order;
using SailPlayPlugin.App.Helpers;

namespace SailPlayPlugin.App.Extensions
{
    public static class ViewManagerExtensions
    {
        /// <summary>
        /// Пока расчёт SailPlay для заказа не удался, предлагает кассиру повторить его
        /// </summary>
        public static void ShowRetryCalcIfError(this IViewManager viewManager, IOperationService operationService, IOrder order, Window window)
        {
            // The loop ends when the stored flag is no longer true or the cashier answers no; a
            // flag that was never set gives no popup.
            while (order.GetTimeoutData() == true &&
                KeyboardHelper.ShowOver(window, () => viewManager.ShowYesNoPopup("SailPlay", CultureHelper.GetCultureString("string_retry_sailplay_calc"))))
            {
                // The recalculated order replaces the old one, so the next check reads the new
                // flag.
                order = order.MarketingActionCalc(operationService);
            }
        }
    }
}
