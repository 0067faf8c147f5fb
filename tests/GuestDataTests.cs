/*
 * Checks the guest data that check-in leaves on an order: phone, card id, points and name, plus
 * tags, privileges, histories, products and actions read from SailPlay. It also checks that the
 * guest can be looked up by card number, and that these queries throw once SailPlay is offline.
 */
using System;
using System.Linq;
using Awesome.Iiko.SailPlayClients.Params;
using Awesome.Iiko.SailPlayClients.ResponceContent;
using SailPlayPlugin.App.Models;
using SailPlayPlugin.App.Extensions.Order;
using Xunit;
using PluginContext = SailPlayPlugin.App.PluginContext;

public class GuestDataTests : PluginTest
{
    [Fact]
    public void CheckedInGuestHasDataTagsPrivilegesHistoriesProductsAndActions()
    {
        // This is the single user the base class adds. Editing it before OrderWithGuest looks it
        // up puts the name and tag into the check-in data.
        var guest = SailPlay.Users.Single();
        guest.FirstName = "Anna";
        guest.Tags.Add("vip");
        guest.Privileges.Add(new PrivilegeItem { Description = "Free coffee" });
        SailPlay.BonusProducts.Add(new Product { Sku = Tea.Id.ToString(), Name = "Tea" });
        // The vip action matches the guest's tag, so it is the only personal action expected, and
        // the student one is left out.
        SailPlay.MarketingActions.Add(new MarketingAction { Description = "VIP dinner", Tag = "vip" });
        SailPlay.MarketingActions.Add(new MarketingAction { Description = "Students", Tag = "student" });
        // The earlier order spends 50 points and closes under the guest, so the guest has one
        // order in the history. The next order closes with no guest and buys soup with tea and
        // bread.
        var earlier = OrderWithGuest();
        Host.AddPayment(earlier, SailPlayPoints, 50);
        Host.CloseOrder(earlier);
        Host.CloseOrder(Host.OpenOrder((Soup, 1), (Tea, 5), (Bread, 1)));

        var data = OrderWithGuest().GetCheckinData();

        // The 500 starting points, less the 50 spent, plus the 27 the earlier order earned. The
        // history below lists that award before the spending.
        Assert.Equal((GuestPhone, "1000000001", 500 - 50 + 27, "Anna"), (data.UserPhone, data.OriginId, data.TotalPoints, data.FirstName));
        Assert.Equal(new[] { "vip" }, data.GetTags());
        Assert.Equal("Free coffee", Assert.Single(data.GetPrivilege()).Description);
        Assert.Equal($"{earlier.Number} / {earlier.Id}", Assert.Single(data.GetOrdersHistory()).OrderNum);
        Assert.Equal(new[] { 27, -50 }, data.GetPointsHistory().Select(h => h.Points));
        Assert.Equal(new[] { "Soup" }, data.GetFavoriteProducts().Select(p => p.Name));
        Assert.Equal(new[] { "Tea", "Bread" }, data.GetRecommendationProducts().Select(p => p.Name));
        Assert.Equal(new[] { "Tea" }, data.GetBonusProducts().Select(p => p.Name));
        Assert.Equal(new[] { "VIP dinner" }, data.GetPersonalActions().Select(a => a.Description));
    }

    [Fact]
    public void GuestCheckedInByCardIsAskedForByCardAndQueriesFailWhenSailPlayIsOffline()
    {
        // This user has no phone, only a card number, so the lookup has to go by card.
        SailPlay.AddUser(null, "2000000002").Tags.Add("card only");
        var guest = PluginContext.UserClient.GetUserInfo(new(UserIdParam.CardNumber, "2000000002")).Data;
        var data = Host.OpenOrder((Tea, 1)).SetCheckinData(CheckinData.Parse(guest)).GetCheckinData();

        Assert.Equal(new[] { "card only" }, data.GetTags());

        // The tags are read from SailPlay at query time, not kept in the check-in data, so going
        // offline makes the query throw.
        SailPlay.IsOnline = false;
        Assert.Throws<InvalidOperationException>(() => data.GetTags().ToList());
    }
}
