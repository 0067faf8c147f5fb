/*
 * Stores plugin data inside an order as JSON strings under named keys and reads it back, with the
 * SailPlay guest kept under one fixed key. Every write goes through Edit, which submits a fresh
 * edit session and falls back to the order open on the cashier screen when the order is locked.
 */
using System;
using Newtonsoft.Json;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Exceptions;
using SailPlayPlugin.App.Models;

namespace SailPlayPlugin.App.Extensions.Order
{
    public static class OrderExternalDataExtensions
    {
        private const string CheckinDataKey = "CheckinData";

        public static IOrder GetCurrentVersion(this IOrder order) => PluginContext.Operations.GetOrderById(order.Id);

        /// <summary>
        /// A missing key gives default(T), which is null for the data classes and for bool?.
        /// </summary>
        public static T GetExternalData<T>(this IOrder order, string key)
            => order.ExternalData.TryGetValue(key, out var json) ? JsonConvert.DeserializeObject<T>(json) : default;

        /// <summary>
        /// Сохраняет значение в заказе в виде JSON; заказ, открытый на экране кассы, меняется через TryEditCurrentOrder
        /// </summary>
        public static IOrder SetExternalData(this IOrder order, string key, object value, IOperationService operationService = null)
        {
            var json = JsonConvert.SerializeObject(value);
            // The edit only adds the key and JSON text to the order; nothing else in the order
            // changes.
            order.Edit(editSession => editSession.AddOrderExternalData(key, json, order), operationService);
            // The order is read again by id, so callers chain on an object fetched after the
            // submit rather than the one passed in.
            return order.GetCurrentVersion();
        }

        public static CheckinData GetCheckinData(this IOrder order) => order.GetExternalData<CheckinData>(CheckinDataKey);

        public static IOrder SetCheckinData(this IOrder order, CheckinData data, IOperationService operationService = null)
            => order.SetExternalData(CheckinDataKey, data, operationService);

        /// <summary>
        /// The change may run twice, once per attempt, each time on a new edit session.
        /// </summary>
        internal static void Edit(this IOrder order, Action<IEditSession> change, IOperationService operationService = null)
        {
            void Submit(IOperationService service)
            {
                var editSession = service.CreateEditSession();
                change(editSession);
                editSession.SubmitChanges(service);
            }

            // The first attempt uses the given service, or the plugin's own when none is given.
            try
            {
                Submit(operationService ?? PluginContext.Operations);
            }
            catch (EntityAlreadyInUseException)
            {
                // A locked order is retried through the currently edited order, using the
                // operation service that TryEditCurrentOrder supplies.
                PluginContext.Operations.TryEditCurrentOrder(arg => Submit(arg.operationService));
            }
        }
    }
}
