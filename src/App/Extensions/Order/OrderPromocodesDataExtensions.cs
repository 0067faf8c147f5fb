/*
 * Stores a promo code on an order in two places. It becomes the order's iikoCard coupon through an
 * edit session, and it is also saved as external data under a fixed key, which GetPromocodeData
 * reads back. Clearing passes an empty string, which skips the coupon step but still writes the
 * empty value.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;
using System;
using Resto.Front.Api.Exceptions;

namespace SailPlayPlugin.App.Extensions.Order
{
    public static class OrderPromocodesDataExtensions
    {
        private const string PromocodesDataKey = "PromocodesData";
        public static IOrder SetPromocodeData(this IOrder order, string promocode, IOperationService operationService = null)
        {
            try
            {
                // A blank or whitespace code skips the coupon change but still reaches the
                // external data write at the end.
                if (string.IsNullOrWhiteSpace(promocode))
                {
                    Log.Information("Empty promo code was not added as an IikoCard coupon");
                }
                else
                {
                    operationService = operationService ?? PluginContext.Operations;
                    // Takes the current version of the order before editing, so the edit session
                    // works on up-to-date data.
                    order = order.GetCurrentVersion();
                    var editSession = operationService.CreateEditSession();
                    editSession.ChangeOrderIikoCard5Coupon(promocode, order);
                    editSession.SubmitChanges(operationService);
                }
                
            }
            catch (EntityAlreadyInUseException)
            {
                // When the order is in use elsewhere, the same coupon change is retried through
                // TryEditCurrentOrder with the operation service that callback supplies.
                PluginContext.Operations.TryEditCurrentOrder(((IOrder order, IOperationService operationService,Resto.Front.Api.UI.IViewManager viewManager) arg) => 
                {
                    order = order.GetCurrentVersion();
                    var editSession = arg.operationService.CreateEditSession();
                    editSession.ChangeOrderIikoCard5Coupon(promocode, order);
                    editSession.SubmitChanges(arg.operationService);
                });
            }
            catch (Exception ex)
            {
                // Other failures are only logged. The promo code is still saved as external data
                // below.
                Log.Error(ex, "Failed to link promo code as iikoCard coupon: {ErrorMessage}", ex.Message);
            }

            return order.SetExternalData(PromocodesDataKey, promocode, operationService);
        }
        public static IOrder ClearPromocodeData(this IOrder order, IOperationService operationService = null)
        {
            return order.SetPromocodeData(string.Empty, operationService);
        }
        public static string GetPromocodeData(this IOrder order)
        {
            return order.GetExternalData<string>(PromocodesDataKey);
        }
    }
}
