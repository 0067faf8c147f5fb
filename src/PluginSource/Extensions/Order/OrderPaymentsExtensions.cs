using System.Collections.Generic;
using System.Linq;
using Awesome.Iiko.SailPlayClients.Models;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;

namespace SailPlayPlugin.App.Extensions.Order
{
    public static class OrderPaymentsExtensions
    {
        /// <summary>
        /// Корзина заказа в том виде, в котором её принимает SailPlay
        /// </summary>
        public static List<CartPosition> GetCart(this IEnumerable<IOrderProductItem> items)
            => items.Select(item => new CartPosition
            {
                Sku = item.Product.Id.ToString(),
                Name = item.Product.Name,
                Quantity = item.Amount,
                Price = item.ResultSum,
            }).ToList();

        /// <summary>
        /// Баллы SailPlay, списанные в оплату заказа
        /// </summary>
        public static int GetSailPlayPointsCount(this IOrder order)
            => order.GetPaymentsSum(PluginContext.Operations.GetSailPlayPaymentType());

        /// <summary>
        /// Скидка SailPlay на заказ
        /// </summary>
        public static int GetSailPlayDiscountPointsCount(this IOrder order)
            => order.GetPaymentsSum(PluginContext.Operations.GetSailPlayDiscountPaymentType());

        private static int GetPaymentsSum(this IOrder order, IPaymentType type)
            => (int)order.Payments.Where(payment => payment.Type.Id == type?.Id).Sum(payment => payment.Sum);
    }
}
