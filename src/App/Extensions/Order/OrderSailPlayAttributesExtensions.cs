/*
 * Builds the PurchaseAttributes sent with a SailPlay purchase: order times, cashier and waiter
 * ids, points before the purchase taken from check-in data, and four derived string values. Each
 * derived value has its own helper that catches exceptions and falls back to null or a fixed
 * string. One failed lookup therefore does not stop the attributes from being built.
 */
using Awesome.Iiko.SailPlayClients.Enums;
using Awesome.Iiko.SailPlayClients.Models;
using Resto.Front.Api.Data.Orders;
using Serilog;
using System;
using System.Linq;
using Resto.Front.Api.Data.Payments;

namespace SailPlayPlugin.App.Extensions.Order
{
    public static class OrderSailPlayAttributesExtensions
    {
        public static PurchaseAttributes GetOrderAttributes(this IOrder order)
        {
            // A null order yields null attributes instead of throwing.
            if (order is null) return null;

            var checkinData = order.GetCheckinData();

            return new PurchaseAttributes()
            {
                PaymentType = GetPaymentType(order),
                DeliveryType = GetDeliveryType(order),
                OpenDateTime = order.OpenTime,
                CloseDateTime = order.CloseTime,
                CashierId = order.Cashier?.Id,
                WaiterId = order.Waiter?.Id,
                BeforeTotalPoints = checkinData?.TotalPoints,
                NotDiscount = GetNotDiscountValue(order),
                Timeout = GetTimeoutValue(order),
            };
        }

        private static string GetTimeoutValue(this IOrder order)
        {
            string timeoutValue = null;

            try
            {
                // The value is the lowercased text of the timeout data. It is null when there is
                // no data or when reading it fails.
                timeoutValue = order.GetTimeoutData()?.ToString().ToLower();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred while attempting to determine the value of the Timeout attribute: {ErrorMessage}", ex.Message);
            }
            return timeoutValue;
        }

        private static string GetNotDiscountValue(this IOrder order)
        {
            string discountValue = null;

            try
            {
                var discountPointValue = order.GetSailPlayDiscountPointsCount();

                // NotDiscount is "true" only when the order has zero or negative SailPlay discount
                // points. With 0 points it is "true"; with 50 points it stays null.
                if (discountPointValue <= 0)
                {
                    discountValue = "true";
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred while attempting to determine the value of the NotDiscount attribute: {ErrorMessage}", ex.Message);
            }

            return discountValue;
        }
        private static string GetDeliveryType(this IOrder order)
        {
            var deliveryOrder = order as IDeliveryOrder;

            if (deliveryOrder is null) // Если заказ не является заказом на доставку, то считаем, что он из общего зала и делаем значение DeliveryType равным Common
                return "Common";

            try
            {
                // A delivery order reports the name of its service type. If reading it fails, the
                // fallback is "Delivery".
                return deliveryOrder.OrderType.OrderServiceType.ToString();
            }
            catch (Exception)
            {
                return "Delivery";
            }
        }
        private static string GetPaymentType(this IOrder order)
        {
            //Запрет на добавление скидочных баллов и выданных баллов (если возвращают) используя аттрибут PaymentType
            
            try
            {
                var discountPaymentType = PluginContext.Operations.GetSailPlayDiscountPaymentType();
                var pointsPaymentType = PluginContext.Operations.GetSailPlayPaymentType();


                // Payments of the SailPlay discount type and the SailPlay points type are dropped
                // by type id, so they never count as a payment kind.
                var validOrderPayments = order.Payments
                    .Where(item => item.Type.Id != discountPaymentType.Id)
                    .Where(item => item.Type.Id != pointsPaymentType.Id);

                var paymentTypes = validOrderPayments
                    .GroupBy(item => item.Type.Kind)
                    .Select(item => item.Key);



                // Remaining payments are grouped by kind. Two cash payments give one group, so the
                // kind name is returned. Cash plus card gives "Combined", and an order paid only
                // by SailPlay types gives "None".
                switch (paymentTypes?.Count() ?? 0)
                {
                    case 1:
                        return paymentTypes.First().ToString();
                    case 0:
                        return "None";
                    default:
                        return "Combined";
                }
            }
            catch (Exception)
            {
                // Any failure, such as a SailPlay payment type lookup, yields "None".
                return "None";
            }
        }
    }

}
