// Stand-in for SailPlay's server, which cannot be reached from here: an in-memory store of
// guests, their points and purchases that does the server's work for the clients beside it.
// It answers only the department and PIN it was set up with and can be taken offline. The
// example and the tests fill it as SailPlay's back office would.
using System;
using System.Collections.Generic;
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

        internal User FindUser(KeyValuePair<UserIdParam, object> user)
        {
            var id = user.Value?.ToString();
            return string.IsNullOrEmpty(id) ? null
                : Users.FirstOrDefault(u => (user.Key == UserIdParam.Phone ? u.Phone : u.CardNumber) == id);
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
            return new SailPlayData { Status = ResponceStatus.Success };
        }

        internal SailPlayData DeletePurchase(string orderNum)
        {
            var purchase = Purchases.FirstOrDefault(p => p.OrderNum == orderNum);
            if (purchase is null)
                return Error<SailPlayData>("Purchase not found");
            if (purchase.User != null)
                purchase.User.Points += purchase.PointsSpent - purchase.PointsEarned;
            Purchases.Remove(purchase);
            return new SailPlayData { Status = ResponceStatus.Success };
        }

        public class User
        {
            public string Phone { get; set; }
            public string CardNumber { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string MiddleName { get; set; }
            public Gender Sex { get; set; }
            public DateTime? BirthDate { get; set; }
            public int Points { get; set; }

            internal UserInfo Info() => new()
            {
                Status = ResponceStatus.Success, Phone = Phone, CardNumber = CardNumber, FirstName = FirstName,
                LastName = LastName, MiddleName = MiddleName, Sex = Sex, BirthDate = BirthDate, Points = Points,
            };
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
