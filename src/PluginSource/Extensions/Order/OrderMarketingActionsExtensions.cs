using Resto.Front.Api.Data.Orders;

namespace SailPlayPlugin.App.Extensions.Order
{
    public static class OrderMarketingActionsExtensions
    {
        private const string TimeoutKey = "TimeoutData";

        /// <summary>
        /// Истина, если расчёт маркетинговых акций SailPlay для заказа не удался
        /// </summary>
        public static bool? GetTimeoutData(this IOrder order) => order.GetExternalData<bool?>(TimeoutKey);
    }
}
