/*
 * Turns an order into SailPlay's cart form and adds SailPlay payments and gift products to it.
 * Writes go through Edit and return the order re-read by id, so calls can be chained. SailPlay
 * amounts are read back by summing the payments of each SailPlay payment type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Awesome.Iiko.SailPlayClients.Models;
using Resto.Front.Api;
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

        /// <summary>
        /// Скидка SailPlay из расчёта заказа и списанные баллы как оплаты двумя типами оплат SailPlay
        /// </summary>
        public static IOrder AddSailPlayDiscount(this IOrder order, int points, IOperationService operationService = null)
        {
            // The same service is used for the type lookups and the edit.
            operationService ??= PluginContext.Operations;
            // The discount comes from the last stored SailPlay calculation; with no calculation or
            // no cart it is 0.
            var discount = order.GetMarketingActionCalcData()?.Cart?.TotalDiscount ?? 0;
            var discountType = operationService.GetSailPlayDiscountPaymentType();
            var pointsType = operationService.GetSailPlayPaymentType();
            // Both payments go into one edit session, so they are submitted together.
            order.Edit(editSession =>
            {
                // Each payment is added only for a positive amount: discount 50 with points 0 adds
                // only the discount payment.
                if (discount > 0)
                    editSession.AddPayment(discount, discountType, order);
                if (points > 0)
                    editSession.AddPayment(points, pointsType, order);
            }, operationService);
            return order.GetCurrentVersion();
        }

        /// <summary>
        /// Adds one unit of the product with the given id to the order.
        /// </summary>
        public static IOrder AddSailPlayPreferenceProduct(this IOrder order, Guid productId, IOperationService operationService = null)
        {
            operationService ??= PluginContext.Operations;
            // An unknown id throws before any edit is made, so the order is left as it was.
            var product = operationService.TryGetProductById(productId) ?? throw new ArgumentException($"Product {productId} not found", nameof(productId));
            order.Edit(editSession => editSession.AddOrderProductItem(1, product, order), operationService);
            return order.GetCurrentVersion();
        }

        /// <summary>
        /// A missing payment type has no id, so nothing matches and the sum is 0; the sum is cast
        /// to int, so 150.75 becomes 150.
        /// </summary>
        private static int GetPaymentsSum(this IOrder order, IPaymentType type)
            => (int)order.Payments.Where(payment => payment.Type.Id == type?.Id).Sum(payment => payment.Sum);
    }
}
