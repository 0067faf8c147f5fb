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
}

namespace Awesome.Iiko.SailPlayClients.Interfaces
{
    public interface IUserClient
    {
        SailPlayResponse<UserInfo> GetUserInfo(KeyValuePair<UserIdParam, object> user);
    }

    public interface IPurchaseClient
    {
        SailPlayResponse<SailPlayData> CreatePurchase(Dictionary<CreatePurchaseParam, object> purchase, KeyValuePair<UserIdParam, object> user);
        SailPlayResponse<SailPlayData> DeletePurchase(string orderNum);
    }

    public interface ISenderClient { }

    public interface IPromocodeClient { }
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
    }

    public class PurchaseClient : SailPlayClient, IPurchaseClient
    {
        public PurchaseClient(SailPlayConfig config) : base(config) { }

        public SailPlayResponse<SailPlayData> CreatePurchase(Dictionary<CreatePurchaseParam, object> purchase, KeyValuePair<UserIdParam, object> user)
            => Call(server => server.CreatePurchase(purchase, user));

        public SailPlayResponse<SailPlayData> DeletePurchase(string orderNum) => Call(server => server.DeletePurchase(orderNum));
    }

    public class SenderClient : SailPlayClient, ISenderClient
    {
        public SenderClient(SailPlayConfig config) : base(config) { }
    }

    public class PromocodeClient : SailPlayClient, IPromocodeClient
    {
        public PromocodeClient(SailPlayConfig config) : base(config) { }
    }
}
