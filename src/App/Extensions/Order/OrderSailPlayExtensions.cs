/*
 * Sends an order to SailPlay as a purchase and deletes it again, identified by a string built from
 * the order's number and id. Sending is skipped when the order is already flagged as sent, and the
 * flag is set only on a success response. Errors are logged and the order is returned, so the sent
 * flag is the only sign of whether sending worked.
 */
using Awesome.Iiko.SailPlayClients.Enums;
using Awesome.Iiko.SailPlayClients.Params;
using Resto.Front.Api.Data.Orders;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SailPlayPlugin.App.Extensions.Order
{
    public static class OrderSailPlayExtensions
    {
        public static string GetSailPlayOrderNum(this IOrder order)
        {
            if (order is null) throw new ArgumentNullException(nameof(order));

            // An order with number 15 gives "15 / " followed by its id. DeleteFromSailPlay uses
            // the same string, so both must keep this format to refer to one purchase.
            return $"{order.Number} / {order.Id}";
        }
        public static IOrder SendToSailPlay(this IOrder order)
        {
            if (order is null) throw new ArgumentNullException(nameof(order));
            // The sent flag makes repeated calls return without sending again.
            if (order.IsSended()) return order;

            try
            {
                var orderAttributes = order.GetOrderAttributes();
                var checkinData = order.GetCheckinData();

                var purchaseClient = PluginContext.PurchaseClient;

                // With check-in data, the purchase is tied to the user's phone and carries the
                // order's points count. Without it, points are 0 and the user id argument is
                // default.
                var response = checkinData != null ?
                    purchaseClient.CreatePurchase(new Dictionary<CreatePurchaseParam, object>()
                    {
                        { CreatePurchaseParam.OrderNum, order.GetSailPlayOrderNum() },
                        { CreatePurchaseParam.PromoCodes, new[] { order.GetPromocodeData() } }, //Здесь нужно обязательно указывать массив строк
                        { CreatePurchaseParam.SailPointsDisc, order.GetSailPlayPointsCount() },
                        { CreatePurchaseParam.Cart, order.Items.GetCart() },
                        { CreatePurchaseParam.LoyaltyAction, 1 }, // См. документацию к API SailPlay
                        { CreatePurchaseParam.Attributes, orderAttributes},
                    },
                       new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, checkinData.UserPhone))
                    :purchaseClient.CreatePurchase(new Dictionary<CreatePurchaseParam, object>()
                    {
                        { CreatePurchaseParam.OrderNum, order.GetSailPlayOrderNum() },
                        { CreatePurchaseParam.PromoCodes, new[] { order.GetPromocodeData() } }, //Здесь нужно обязательно указывать массив строк
                        { CreatePurchaseParam.SailPointsDisc, 0 },
                        { CreatePurchaseParam.Cart, order.Items.GetCart() },
                        { CreatePurchaseParam.LoyaltyAction, 1 }, // См. документацию к API SailPlay
                        { CreatePurchaseParam.Attributes, orderAttributes},
                    }, default);

                // A null response or any other status leaves the order unflagged, so a later call
                // tries again.
                if (response?.Data?.Status is ResponceStatus.Success)
                {
                    order.AsSended();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred while creating order {OrderNum}:{OrderId} in SailPlay: {ErrorMessage}", order.Number, order.Id, ex.Message);
            }
            return order;
        }

        public static IOrder DeleteFromSailPlay(this IOrder order)
        {
            if (order is null) throw new ArgumentNullException(nameof(order));

            try
            {
                var purchaseClient = PluginContext.PurchaseClient;

                // The sent flag is left as it is here. A later SendToSailPlay on this order
                // returns without sending unless AsUnsended is called.
                purchaseClient.DeletePurchase(order.GetSailPlayOrderNum()); // В данном случае удаляем чек из SailPlay
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred while deleting order {OrderNum}:{OrderId} from SailPlay: {ErrorMessage}", order.Number, order.Id, ex.Message);
            }

            return order;
        }
    }
}
