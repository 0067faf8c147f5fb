// Stand-in for Awesome.Iiko.SailPlayClients, the SailPlay client library, which cannot be had
// here: its types, and clients that talk to SailPlayServer.cs beside it, an in-memory stand-in
// for SailPlay's server. Only the members that the plugin calls.
using System;
using System.Collections.Generic;
using Awesome.Iiko.SailPlayClients.Enums;
using Awesome.Iiko.SailPlayClients.Interfaces;
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.Params;
using Awesome.Iiko.SailPlayClients.ResponceContent;

namespace Awesome.Iiko.SailPlayClients.Models
{
    public class SailPlayConfig
    {
        public string PinCode { get; set; }
        public string Server { get; set; }
        public string StoreDepartmentId { get; set; }
        public string StoreDepartmentKey { get; set; }
    }

    /// <summary>SailPlay's answer; Data is null when the server could not be reached.</summary>
    public class SailPlayResponse<T>
    {
        public T Data { get; set; }
    }

    public class PurchaseAttributes
    {
        public string PaymentType { get; set; }
        public string DeliveryType { get; set; }
        public DateTime OpenDateTime { get; set; }
        public DateTime? CloseDateTime { get; set; }
        public Guid? CashierId { get; set; }
        public Guid? WaiterId { get; set; }
        public int? BeforeTotalPoints { get; set; }
        public string NotDiscount { get; set; }
        public string Timeout { get; set; }
    }

    /// <summary>A position of the cart SailPlay takes: Price is the position's total.</summary>
    public class CartPosition
    {
        public string Sku { get; set; }
        public string Name { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
    }
}

namespace Awesome.Iiko.SailPlayClients.Enums
{
    public enum ResponceStatus { Error, Success, StatusOk = Success }

    /// <summary>The same good answer under the name some callers use.</summary>
    public static class ResponseState
    {
        public const ResponceStatus Success = ResponceStatus.Success;
    }

    public enum Gender { NotSet, Male, Female }
}

namespace Awesome.Iiko.SailPlayClients.Params
{
    public enum UserIdParam { Phone, CardNumber }

    public enum FromUserParam { CardNumber }

    public enum ToUserParam { Phone }

    public enum UpdateUserParam { Name, Surname, Patronymic, Birthday, Gender }

    public enum CreatePurchaseParam { OrderNum, PromoCodes, SailPointsDisc, Cart, LoyaltyAction, Attributes }
}

namespace Awesome.Iiko.SailPlayClients.ResponceContent
{
    public class SailPlayData
    {
        public ResponceStatus Status { get; set; }
        public string Message { get; set; }
    }

    public class UserInfo : SailPlayData
    {
        public string Phone { get; set; }
        public string CardNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public Gender Sex { get; set; }
        public DateTime? BirthDate { get; set; }
        public int Points { get; set; }
    }

    /// <summary>A product as SailPlay knows it: Sku is the iiko product id.</summary>
    public class Product
    {
        public string Sku { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A marketing action: for the guests with Tag (all when null), on carts from MinCartSum.</summary>
    public class MarketingAction
    {
        public string Description { get; set; }
        public string Tag { get; set; }
        public decimal MinCartSum { get; set; }
        public decimal DiscountPercent { get; set; }
        public Product Gift { get; set; }
    }

    public class PrivilegeItem
    {
        public string Description { get; set; }
    }

    public class OrderHistory
    {
        public string OrderNum { get; set; }
        public DateTime Date { get; set; }
        public decimal Price { get; set; }
        public int Points { get; set; }
    }

    public class PointsHistory
    {
        public string Description { get; set; }
        public DateTime Date { get; set; }
        public int Points { get; set; }
    }

    public class UserTags : SailPlayData
    {
        public List<string> Tags { get; set; }
    }

    public class UserHistory : SailPlayData
    {
        public List<OrderHistory> Orders { get; set; }
        public List<PointsHistory> Points { get; set; }
    }

    public class UserOffers : SailPlayData
    {
        public List<Product> FavoriteProducts { get; set; }
        public List<Product> RecommendationProducts { get; set; }
        public List<Product> BonusProducts { get; set; }
        public List<MarketingAction> PersonalActions { get; set; }
        public List<PrivilegeItem> Privileges { get; set; }
    }

    /// <summary>SailPlay's calculation of a cart: the gifts to add, the discount and the most points it may take.</summary>
    public class MarketingActionsCalcResult : SailPlayData
    {
        public CalcCart Cart { get; set; }
        public List<Product> Gifts { get; set; }
    }

    public class CalcCart
    {
        public decimal TotalDiscount { get; set; }
        public int TotalDiscountPointsMaxForUser { get; set; }
    }
}

namespace Awesome.Iiko.SailPlayClients.Interfaces
{
    public interface IUserClient
    {
        SailPlayResponse<UserInfo> GetUserInfo(KeyValuePair<UserIdParam, object> user);
        SailPlayResponse<UserInfo> CreateUser(Dictionary<UserIdParam, object> user);
        SailPlayResponse<UserInfo> MergeUsers(KeyValuePair<FromUserParam, object> from, KeyValuePair<ToUserParam, object> to);
        SailPlayResponse<SailPlayData> UpdateUser(KeyValuePair<UserIdParam, object> user, Dictionary<UpdateUserParam, object> data);
        SailPlayResponse<UserTags> GetUserTags(KeyValuePair<UserIdParam, object> user);
        SailPlayResponse<UserHistory> GetUserHistory(KeyValuePair<UserIdParam, object> user);
        SailPlayResponse<UserOffers> GetUserOffers(KeyValuePair<UserIdParam, object> user);
    }

    public interface IPurchaseClient
    {
        SailPlayResponse<SailPlayData> CreatePurchase(Dictionary<CreatePurchaseParam, object> purchase, KeyValuePair<UserIdParam, object> user);
        SailPlayResponse<SailPlayData> DeletePurchase(string orderNum);
        SailPlayResponse<MarketingActionsCalcResult> CalcMarketingActions(List<CartPosition> cart, KeyValuePair<UserIdParam, object> user, string[] promoCodes);
    }

    public interface ISenderClient
    {
        SailPlayResponse<SailPlayData> SendSms(string phone, string text);
    }

    public interface IPromocodeClient
    {
        SailPlayResponse<SailPlayData> CheckPromocode(string promocode, string phone);
    }
}

namespace Awesome.Iiko.SailPlayClients.Clients
{
    public abstract class SailPlayClient
    {
        private readonly SailPlayConfig _config;

        protected SailPlayClient(SailPlayConfig config) => _config = config;

        /// <summary>Sends a request to the server the config names: no Data when it is unreachable.</summary>
        protected SailPlayResponse<T> Call<T>(Func<SailPlayServer, T> request) where T : SailPlayData, new()
        {
            var server = SailPlayServer.Find(_config.Server);
            if (server is null || !server.IsOnline)
                return new SailPlayResponse<T>();
            lock (server)
                return new SailPlayResponse<T>
                {
                    Data = server.Accepts(_config.StoreDepartmentId, _config.PinCode) ? request(server)
                        : new T { Status = ResponceStatus.Error, Message = "Unknown department or PIN" }
                };
        }
    }

    public class UserClient : SailPlayClient, IUserClient
    {
        public UserClient(SailPlayConfig config) : base(config) { }

        public SailPlayResponse<UserInfo> GetUserInfo(KeyValuePair<UserIdParam, object> user)
            => Call(server => server.FindUser(user)?.Info() ?? SailPlayServer.Error<UserInfo>("User not found"));

        public SailPlayResponse<UserInfo> CreateUser(Dictionary<UserIdParam, object> user) => Call(server => server.CreateUser(user));

        public SailPlayResponse<UserInfo> MergeUsers(KeyValuePair<FromUserParam, object> from, KeyValuePair<ToUserParam, object> to)
            => Call(server => server.MergeUsers(from.Value?.ToString(), to.Value?.ToString()));

        public SailPlayResponse<SailPlayData> UpdateUser(KeyValuePair<UserIdParam, object> user, Dictionary<UpdateUserParam, object> data)
            => Call(server => server.UpdateUser(user, data));

        public SailPlayResponse<UserTags> GetUserTags(KeyValuePair<UserIdParam, object> user) => Call(server => server.GetUserTags(user));

        public SailPlayResponse<UserHistory> GetUserHistory(KeyValuePair<UserIdParam, object> user) => Call(server => server.GetUserHistory(user));

        public SailPlayResponse<UserOffers> GetUserOffers(KeyValuePair<UserIdParam, object> user) => Call(server => server.GetUserOffers(user));
    }

    public class PurchaseClient : SailPlayClient, IPurchaseClient
    {
        public PurchaseClient(SailPlayConfig config) : base(config) { }

        public SailPlayResponse<SailPlayData> CreatePurchase(Dictionary<CreatePurchaseParam, object> purchase, KeyValuePair<UserIdParam, object> user)
            => Call(server => server.CreatePurchase(purchase, user));

        public SailPlayResponse<SailPlayData> DeletePurchase(string orderNum) => Call(server => server.DeletePurchase(orderNum));

        public SailPlayResponse<MarketingActionsCalcResult> CalcMarketingActions(List<CartPosition> cart, KeyValuePair<UserIdParam, object> user, string[] promoCodes)
            => Call(server => server.CalcMarketingActions(cart, user, promoCodes));
    }

    public class SenderClient : SailPlayClient, ISenderClient
    {
        public SenderClient(SailPlayConfig config) : base(config) { }

        public SailPlayResponse<SailPlayData> SendSms(string phone, string text) => Call(server => server.SendSms(phone, text));
    }

    public class PromocodeClient : SailPlayClient, IPromocodeClient
    {
        public PromocodeClient(SailPlayConfig config) : base(config) { }

        public SailPlayResponse<SailPlayData> CheckPromocode(string promocode, string phone) => Call(server => server.CheckPromocode(promocode, phone));
    }
}
