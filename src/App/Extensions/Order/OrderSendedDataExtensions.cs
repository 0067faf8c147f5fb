/*
 * Keeps a per-order sent flag in external data under a fixed key. IsSended treats a missing value
 * as false. AsSended and AsUnsended write true or false, passing the optional operation service
 * through.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace SailPlayPlugin.App.Extensions.Order
{
    public static class OrderSendedDataExtensions
    {
        private const string SendedKey = "SendedData";
        public static bool IsSended(this IOrder order)
        {
            return order.GetExternalData<bool?>(SendedKey) ?? false;
        }
        public static IOrder AsSended(this IOrder order, IOperationService operationService = null)
        {
            return order.SetExternalData(SendedKey, true, operationService);
        }
        public static IOrder AsUnsended(this IOrder order, IOperationService operationService = null)
        {
            return order.SetExternalData(SendedKey, false, operationService);
        }
    }
}
