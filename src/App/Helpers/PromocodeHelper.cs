/*
 * Checks a promocode for a phone number with SailPlay and tells the cashier when it is refused.
 */
using Awesome.Iiko.SailPlayClients.Enums;

namespace SailPlayPlugin.App.Helpers
{
    public static class PromocodeHelper
    {
        /// <summary>
        /// Спрашивает SailPlay, действует ли промокод; об отказе сообщает кассиру
        /// </summary>
        public static bool CheckPromocode(string promocode, string phone)
        {
            var result = PluginContext.PromocodeClient.CheckPromocode(promocode, phone).Data;
            // Any status other than Success, or no answer data at all, counts as a refusal.
            if (result?.Status == ResponceStatus.Success)
                return true;
            // The refused promocode is put into the localized message text.
            PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_promo_code_not_accepted"), promocode));
            return false;
        }
    }
}
