/*
 * Extensions over the iiko operation service that find the two SailPlay payment types by their
 * payment system key and submit edit sessions under the plugin's stored credentials.
 */
using System.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;

namespace SailPlayPlugin.App.Extensions
{
    public static class OperationServiceExtensions
    {
        /// <summary>
        /// Takes the first payment type whose key matches, or null when none is registered with it.
        /// </summary>
        public static IPaymentType GetSailPlayPaymentType(this IOperationService operationService)
            => operationService.GetPaymentTypes().FirstOrDefault(type => type.PaymentSystemKey == Consts.SailPlaySystemKey);

        public static IPaymentType GetSailPlayDiscountPaymentType(this IOperationService operationService)
            => operationService.GetPaymentTypes().FirstOrDefault(type => type.PaymentSystemKey == Consts.SailPlayDiscountSystemKey);

        /// <summary>
        /// Применяет изменения от имени пользователя iiko, под которым работает плагин
        /// </summary>
        public static void SubmitChanges(this IEditSession editSession, IOperationService operationService)
            => operationService.SubmitChanges(PluginContext.Credentials, editSession);
    }
}
