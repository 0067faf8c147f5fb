/*
 * Holds the SailPlay guest attached to an order and fetches that guest's tags, offers and history
 * from SailPlay on demand. Each getter makes its own request through Ask, which identifies the
 * guest by phone or card number and throws when SailPlay does not answer with success.
 */
using System;
using System.Collections.Generic;
using Awesome.Iiko.SailPlayClients.Enums;
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.Params;
using Awesome.Iiko.SailPlayClients.ResponceContent;

namespace SailPlayPlugin.App.Models
{
    /// <summary>
    /// Гость SailPlay, привязанный к заказу
    /// </summary>
    public class CheckinData
    {
        public string UserPhone { get; set; }
        public string OriginId { get; set; }
        public int TotalPoints { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public bool IsNeedSmsVerification { get; set; }

        /// <summary>
        /// Card number goes into OriginId; the SMS flag is kept as given.
        /// </summary>
        public static CheckinData Parse(UserInfo userData, bool isNeedSmsVerification = false) => new()
        {
            UserPhone = userData.Phone,
            OriginId = userData.CardNumber,
            TotalPoints = userData.Points,
            FirstName = userData.FirstName,
            MiddleName = userData.MiddleName,
            IsNeedSmsVerification = isNeedSmsVerification,
        };

        /// <summary>
        /// Each of these getters sends a new request; nothing is cached between calls.
        /// </summary>
        public IEnumerable<string> GetTags() => Ask(PluginContext.UserClient.GetUserTags).Tags;

        public IEnumerable<PrivilegeItem> GetPrivilege() => Ask(PluginContext.UserClient.GetUserOffers).Privileges;

        public IEnumerable<OrderHistory> GetOrdersHistory() => Ask(PluginContext.UserClient.GetUserHistory).Orders;

        /// <summary>
        /// Reads the same history request as the order history, so asking for both sends two
        /// requests.
        /// </summary>
        public IEnumerable<PointsHistory> GetPointsHistory() => Ask(PluginContext.UserClient.GetUserHistory).Points;

        public IEnumerable<Product> GetFavoriteProducts() => Ask(PluginContext.UserClient.GetUserOffers).FavoriteProducts;

        public IEnumerable<Product> GetRecommendationProducts() => Ask(PluginContext.UserClient.GetUserOffers).RecommendationProducts;

        public IEnumerable<Product> GetBonusProducts() => Ask(PluginContext.UserClient.GetUserOffers).BonusProducts;

        public IEnumerable<MarketingAction> GetPersonalActions() => Ask(PluginContext.UserClient.GetUserOffers).PersonalActions;

        /// <summary>
        /// Гость для запросов в SailPlay: по телефону, а без него по номеру карты
        /// </summary>
        internal KeyValuePair<UserIdParam, object> GetUserId()
            => string.IsNullOrWhiteSpace(UserPhone) ? new(UserIdParam.CardNumber, OriginId) : new(UserIdParam.Phone, UserPhone);

        /// <summary>
        /// A null response body is treated like a failed status and also throws.
        /// </summary>
        private T Ask<T>(Func<KeyValuePair<UserIdParam, object>, SailPlayResponse<T>> request) where T : SailPlayData
        {
            var data = request(GetUserId()).Data;
            if (data?.Status != ResponceStatus.Success)
                throw new InvalidOperationException($"SailPlay did not answer for guest {UserPhone ?? OriginId}: {data?.Message ?? "no answer"}");
            return data;
        }
    }
}
