using System;
using Awesome.Iiko.SailPlayClients.Enums;
using Awesome.Iiko.SailPlayClients.ResponceContent;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace SailPlayPlugin.App.Extensions.Order
{
    public static class OrderMarketingActionsExtensions
    {
        private const string CalcDataKey = "MarketingActionCalcData";
        private const string TimeoutKey = "TimeoutData";

        /// <summary>
        /// Расчёт SailPlay для корзины заказа и его гостя: подарки, скидка, наибольшее число баллов к списанию.
        /// Если SailPlay отказал или недоступен, в заказе отмечается Timeout
        /// </summary>
        public static IOrder MarketingActionCalc(this IOrder order, IOperationService operationService = null)
        {
            MarketingActionsCalcResult data = null;
            Exception error = null;
            try
            {
                // Without a checked-in guest, the request goes with the default pair, whose value
                // is null.
                var user = order.GetCheckinData()?.GetUserId() ?? default;
                // The promocode array holds null when no promocode has been stored.
                data = PluginContext.PurchaseClient.CalcMarketingActions(order.Items.GetCart(), user, new[] { order.GetPromocodeData() }).Data;
            }
            catch (Exception ex)
            {
                error = ex;
            }

            // An exception, a missing answer and a non-success status all count as failure.
            var failed = data?.Status != ResponceStatus.Success;
            if (failed)
                Log.Error(error, "SailPlay did not calculate order {OrderNum}:{OrderId}: {ErrorMessage}", order.Number, order.Id, error?.Message ?? data?.Message ?? "no answer");
            // On failure, null calc data is stored so gifts and discount from an earlier
            // calculation are not reused. Timeout is written as true or false every time, so a
            // later success clears it.
            return order.SetExternalData(CalcDataKey, failed ? null : data, operationService)
                .SetExternalData(TimeoutKey, failed, operationService);
        }

        public static MarketingActionsCalcResult GetMarketingActionCalcData(this IOrder order)
            => order.GetExternalData<MarketingActionsCalcResult>(CalcDataKey);

        /// <summary>
        /// Истина, если расчёт маркетинговых акций SailPlay для заказа не удался
        /// </summary>
        public static bool? GetTimeoutData(this IOrder order) => order.GetExternalData<bool?>(TimeoutKey);

        /// <summary>
        /// Добавляет в заказ подарки из расчёта SailPlay и пересчитывает заказ с ними
        /// </summary>
        public static IOrder ProcessingAddingGiftsToOrder(this IOrder order, IOperationService operationService = null)
        {
            // No calc data or an empty gift list leaves the order untouched.
            var gifts = order.GetMarketingActionCalcData()?.Gifts;
            if (gifts is null || gifts.Count == 0)
                return order;
            // Each gift adds one unit, and its Sku must parse as a Guid or a FormatException is
            // thrown.
            foreach (var gift in gifts)
                order = order.AddSailPlayPreferenceProduct(Guid.Parse(gift.Sku), operationService);
            // Recalculates so the stored calc data reflects the added gifts.
            return order.MarketingActionCalc(operationService);
        }
    }
}
