// Stand-in for SailPlay's server, which cannot be reached from here: an in-memory store of
// guests, their points, tags and purchases, marketing actions, promo codes and the SMS sent,
// that does the server's work for the clients beside it.
// It answers only the department and PIN it was set up with and can be taken offline. The
// example and the tests fill it as SailPlay's back office would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Awesome.Iiko.SailPlayClients.Enums;
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.Params;
using Awesome.Iiko.SailPlayClients.ResponceContent;

namespace Awesome.Iiko.SailPlayClients
{
    public class SailPlayServer
    {
        private static readonly Dictionary<string, SailPlayServer> Servers = new();
        private readonly string _departmentId;
        private readonly string _pinCode;

        /// <summary>Starts a server at the address that the plugin's settings name.</summary>
        public SailPlayServer(string address, string departmentId, string pinCode)
        {
            _departmentId = departmentId;
            _pinCode = pinCode;
            lock (Servers)
                Servers[address] = this;
        }

        public bool IsOnline { get; set; } = true;

        /// <summary>Points earned per 100 of a purchase's sum, after the points spent on it.</summary>
        public decimal EarnPercent { get; set; } = 5;

        public List<User> Users { get; } = new();

        public List<Purchase> Purchases { get; } = new();

        /// <summary>Promo codes and the discount, in percent, that each gives.</summary>
        public Dictionary<string, decimal> PromoCodes { get; } = new();

        public List<MarketingAction> MarketingActions { get; } = new();

        /// <summary>Products the back office offers for points.</summary>
        public List<Product> BonusProducts { get; } = new();

        /// <summary>The most of a cart's sum, after discount, in percent, that points may pay.</summary>
        public decimal MaxPointsPercent { get; set; } = 50;

        public List<(string Phone, string Text)> SentSms { get; } = new();

        public User AddUser(string phone, string cardNumber = null, int points = 0)
        {
            var user = new User { Phone = phone, CardNumber = cardNumber, Points = points };
            Users.Add(user);
            return user;
        }

        internal static SailPlayServer Find(string address)
        {
            lock (Servers)
                return address != null && Servers.TryGetValue(address, out var server) ? server : null;
        }

        internal bool Accepts(string departmentId, string pinCode) => departmentId == _departmentId && pinCode == _pinCode;

        internal static T Error<T>(string message) where T : SailPlayData, new() => new() { Status = ResponceStatus.Error, Message = message };

        private static SailPlayData Ok => new() { Status = ResponceStatus.Success };

        private T ForUser<T>(KeyValuePair<UserIdParam, object> user, Func<User, T> answer) where T : SailPlayData, new()
        {
            if (FindUser(user) is not { } guest)
                return Error<T>("User not found");
            var data = answer(guest);
            data.Status = ResponceStatus.Success;
            return data;
        }

        internal User FindUser(KeyValuePair<UserIdParam, object> user)
        {
            var id = user.Value?.ToString();
            return string.IsNullOrEmpty(id) ? null
                : Users.FirstOrDefault(u => (user.Key == UserIdParam.Phone ? u.Phone : u.CardNumber) == id);
        }

        internal UserInfo CreateUser(Dictionary<UserIdParam, object> user)
        {
            user.TryGetValue(UserIdParam.Phone, out var phone);
            user.TryGetValue(UserIdParam.CardNumber, out var cardNumber);
            if (phone is null && cardNumber is null)
                return Error<UserInfo>("Phone or card number needed");
            if (FindUser(new(UserIdParam.Phone, phone)) != null || FindUser(new(UserIdParam.CardNumber, cardNumber)) != null)
                return Error<UserInfo>("User already exists");
            return AddUser(phone?.ToString(), cardNumber?.ToString()).Info();
        }

        /// <summary>The user who has only the card joins the user with the phone: card and points.</summary>
        internal UserInfo MergeUsers(string fromCardNumber, string toPhone)
        {
            var from = FindUser(new(UserIdParam.CardNumber, fromCardNumber));
            var to = FindUser(new(UserIdParam.Phone, toPhone));
            if (from is null || to is null || from == to)
                return Error<UserInfo>("Users to merge not found");
            Users.Remove(from);
            to.CardNumber = from.CardNumber;
            to.Points += from.Points;
            return to.Info();
        }

        internal SailPlayData UpdateUser(KeyValuePair<UserIdParam, object> user, Dictionary<UpdateUserParam, object> data) => ForUser(user, guest =>
        {
            foreach (var pair in data)
            {
                switch (pair.Key)
                {
                    case UpdateUserParam.Name: guest.FirstName = (string)pair.Value; break;
                    case UpdateUserParam.Surname: guest.LastName = (string)pair.Value; break;
                    case UpdateUserParam.Patronymic: guest.MiddleName = (string)pair.Value; break;
                    case UpdateUserParam.Gender: guest.Sex = (Gender)pair.Value; break;
                    case UpdateUserParam.Birthday:
                        guest.BirthDate = pair.Value is null ? null : DateTime.ParseExact((string)pair.Value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                        break;
                }
            }
            return Ok;
        });

        internal UserTags GetUserTags(KeyValuePair<UserIdParam, object> user) => ForUser(user, guest => new UserTags { Tags = guest.Tags.ToList() });

        internal UserHistory GetUserHistory(KeyValuePair<UserIdParam, object> user) => ForUser(user, guest =>
        {
            var purchases = Purchases.Where(p => p.User == guest).OrderByDescending(p => p.Date).ToList();
            return new UserHistory
            {
                Orders = purchases.Select(p => new OrderHistory
                {
                    OrderNum = p.OrderNum, Date = p.Date, Price = p.Cart.Sum(c => c.Price), Points = p.PointsEarned - p.PointsSpent,
                }).ToList(),
                Points = purchases.SelectMany(p => new[]
                {
                    new PointsHistory { Description = $"Начислено за покупку {p.OrderNum}", Date = p.Date, Points = p.PointsEarned },
                    new PointsHistory { Description = $"Списано в оплату покупки {p.OrderNum}", Date = p.Date, Points = -p.PointsSpent },
                }).Where(h => h.Points != 0).ToList(),
            };
        });

        /// <summary>Favourites: what the guest bought most; recommendations: what other guests bought most.</summary>
        internal UserOffers GetUserOffers(KeyValuePair<UserIdParam, object> user) => ForUser(user, guest =>
        {
            var favorites = MostBought(Purchases.Where(p => p.User == guest));
            return new UserOffers
            {
                FavoriteProducts = favorites,
                RecommendationProducts = MostBought(Purchases.Where(p => p.User != guest)).Where(p => favorites.All(f => f.Sku != p.Sku)).ToList(),
                BonusProducts = BonusProducts.ToList(),
                PersonalActions = MarketingActions.Where(a => a.Tag != null && guest.Tags.Contains(a.Tag)).ToList(),
                Privileges = guest.Privileges.ToList(),
            };
        });

        private static List<Product> MostBought(IEnumerable<Purchase> purchases) => purchases
            .SelectMany(p => p.Cart).GroupBy(position => position.Sku).OrderByDescending(g => g.Sum(position => position.Quantity))
            .Select(g => new Product { Sku = g.Key, Name = g.First().Name }).ToList();

        /// <summary>The discount and gifts of the actions and promo codes that apply, and the most points the cart may take.</summary>
        internal MarketingActionsCalcResult CalcMarketingActions(List<CartPosition> cart, KeyValuePair<UserIdParam, object> user, string[] promoCodes)
        {
            var guest = FindUser(user);
            if (user.Value != null && guest is null)
                return Error<MarketingActionsCalcResult>("User not found");
            var sum = cart.Sum(p => p.Price);
            var discount = 0m;
            var gifts = new List<Product>();
            foreach (var action in MarketingActions.Where(a => sum >= a.MinCartSum && (a.Tag is null || guest?.Tags.Contains(a.Tag) == true)))
            {
                discount += sum * action.DiscountPercent / 100;
                var giftInCart = cart.FirstOrDefault(p => p.Sku == action.Gift?.Sku);
                if (giftInCart != null)
                    discount += giftInCart.Price / giftInCart.Quantity;
                else if (action.Gift != null)
                    gifts.Add(action.Gift);
            }
            foreach (var code in promoCodes.Where(code => code != null && PromoCodes.ContainsKey(code)))
                discount += sum * PromoCodes[code] / 100;
            discount = Math.Min(discount, sum);
            return new MarketingActionsCalcResult
            {
                Status = ResponceStatus.Success,
                Gifts = gifts,
                Cart = new CalcCart
                {
                    TotalDiscount = discount,
                    TotalDiscountPointsMaxForUser = guest is null ? 0 : Math.Min(guest.Points, (int)((sum - discount) * MaxPointsPercent / 100)),
                },
            };
        }

        internal SailPlayData CheckPromocode(string promocode, string phone)
            => promocode != null && PromoCodes.ContainsKey(promocode) ? Ok : Error<SailPlayData>("Promo code not found");

        internal SailPlayData SendSms(string phone, string text)
        {
            SentSms.Add((phone, text));
            return Ok;
        }

        internal SailPlayData CreatePurchase(Dictionary<CreatePurchaseParam, object> purchase, KeyValuePair<UserIdParam, object> user)
        {
            var guest = FindUser(user);
            if (user.Value != null && guest is null)
                return Error<SailPlayData>("User not found");
            var spent = Convert.ToInt32(purchase[CreatePurchaseParam.SailPointsDisc]);
            if (spent > 0 && (guest is null || guest.Points < spent))
                return Error<SailPlayData>("Not enough points");
            var cart = ((IEnumerable<CartPosition>)purchase[CreatePurchaseParam.Cart]).ToList();
            var earned = guest is null ? 0 : (int)Math.Max(0, (cart.Sum(p => p.Price) - spent) * EarnPercent / 100);
            if (guest != null)
                guest.Points += earned - spent;
            Purchases.Add(new Purchase
            {
                OrderNum = (string)purchase[CreatePurchaseParam.OrderNum],
                User = guest,
                Cart = cart,
                PointsSpent = spent,
                PointsEarned = earned,
                PromoCodes = ((IEnumerable<string>)purchase[CreatePurchaseParam.PromoCodes]).Where(code => !string.IsNullOrEmpty(code)).ToList(),
                Attributes = (PurchaseAttributes)purchase[CreatePurchaseParam.Attributes],
                Date = DateTime.Now,
            });
            return Ok;
        }

        internal SailPlayData DeletePurchase(string orderNum)
        {
            var purchase = Purchases.FirstOrDefault(p => p.OrderNum == orderNum);
            if (purchase is null)
                return Error<SailPlayData>("Purchase not found");
            if (purchase.User != null)
                purchase.User.Points += purchase.PointsSpent - purchase.PointsEarned;
            Purchases.Remove(purchase);
            return Ok;
        }

        public class User : UserInfo
        {
            public List<string> Tags { get; } = new();
            public List<PrivilegeItem> Privileges { get; } = new();

            /// <summary>The user's data as the server answers it: a copy.</summary>
            internal UserInfo Info()
            {
                var info = (UserInfo)MemberwiseClone();
                info.Status = ResponceStatus.Success;
                return info;
            }
        }

        public class Purchase
        {
            public string OrderNum { get; set; }
            public User User { get; set; }
            public List<CartPosition> Cart { get; set; }
            public int PointsSpent { get; set; }
            public int PointsEarned { get; set; }
            public List<string> PromoCodes { get; set; }
            public PurchaseAttributes Attributes { get; set; }
            public DateTime Date { get; set; }
        }
    }
}
