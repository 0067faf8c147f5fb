/*
 * Checks the plugin's link to closed orders. Closing an order sends one purchase to SailPlay with
 * the guest, points spent, promocodes, cart and attributes. A purchase refused by SailPlay is
 * resent on the next close notice, and reopening or deleting the order deletes the purchase. It
 * also checks the enabling switch, the order screen button and promocodes on the order open on
 * screen.
 */
using System.Linq;
using Resto.Front.Api.Data.Orders;
using SailPlayPlugin.App.Extensions.Order;
using Xunit;
using PluginContext = SailPlayPlugin.App.PluginContext;

public class PurchaseTests : PluginTest
{
    [Fact]
    public void StartHooksOrderCloseAndAddsTheButtonUntilDisposed()
    {
        Assert.Equal(new[] { "SailPlay" }, Host.OrderScreenButtons);
        var order = Host.OpenOrder((Tea, 3));
        Host.AddPayment(order, Card, 300);
        Host.CloseOrder(order);

        var purchase = Assert.Single(SailPlay.Purchases);
        // The order number is sent as the number and the id joined by " / ".
        Assert.Equal($"{order.Number} / {order.Id}", purchase.OrderNum);
        Assert.Null(purchase.User);
        // Three teas at 100 each give the 300 cart. With no guest checked in, the purchase has no
        // user.
        Assert.Equal(300, purchase.Cart.Sum(p => p.Price));

        // After disposal, closing an order sends nothing and the button is gone.
        Plugin.Dispose();
        Host.CloseOrder(Host.OpenOrder((Soup, 1)));
        Assert.Single(SailPlay.Purchases);
        Assert.Empty(Host.OrderScreenButtons);
    }

    [Fact]
    public void ClosedOrderGoesToSailPlayOnceWithGuestPointsPromocodeCartAndAttributes()
    {
        var order = OrderWithGuest().SetPromocodeData("SUMMER");
        Host.AddPayment(order, SailPlayPoints, 100);
        Host.AddPayment(order, Cash, 500);
        Host.CloseOrder(order);
        // A second close notice for an order already sent adds no second purchase.
        Host.CloseOrder(order);

        var purchase = Assert.Single(SailPlay.Purchases);
        Assert.Equal(GuestPhone, purchase.User.Phone);
        Assert.Equal(100, purchase.PointsSpent);
        Assert.Equal(new[] { "SUMMER" }, purchase.PromoCodes);
        Assert.Equal(("Soup", 2m, 600m), purchase.Cart.Select(p => (p.Name, p.Quantity, p.Price)).Single());
        // 500 starting points, less the 100 spent, plus 25 earned. BeforeTotalPoints keeps the 500
        // from before the purchase.
        Assert.Equal(500 - 100 + 25, purchase.User.Points);
        Assert.Equal("Cash", purchase.Attributes.PaymentType);
        Assert.Equal("Common", purchase.Attributes.DeliveryType);
        Assert.Equal(500, purchase.Attributes.BeforeTotalPoints);
        Assert.Equal("true", purchase.Attributes.NotDiscount);
        Assert.Null(purchase.Attributes.Timeout);
    }

    [Fact]
    public void NothingIsSentWhenChequeProcessorIsOff()
    {
        // The flag is read when an order closes, so switching it off after start is enough.
        PluginContext.Config.EnabledChequeProcessor = false;
        Host.CloseOrder(OrderWithGuest());

        Assert.Empty(SailPlay.Purchases);
    }

    [Fact]
    public void OrderRefusedBySailPlayIsSentWhenTheHostNotifiesAgain()
    {
        SailPlay.IsOnline = false;
        var order = Host.OpenOrder((Tea, 1));
        Host.CloseOrder(order);
        Assert.Empty(SailPlay.Purchases);
        // A refused order is not marked as sent, which is what lets the next close notice send it.
        Assert.False(order.IsSended());

        SailPlay.IsOnline = true;
        Host.CloseOrder(order);
        Assert.Single(SailPlay.Purchases);
    }

    [Fact]
    public void ReopenedOrDeletedClosedOrderIsDeletedFromSailPlay()
    {
        var order = OrderWithGuest();
        Host.AddPayment(order, SailPlayPoints, 100);
        Host.CloseOrder(order);
        var guest = Assert.Single(SailPlay.Purchases).User;

        // Reopening deletes the purchase, gives back the 100 spent points and clears the sent
        // mark, so closing again sends it anew.
        Host.ReopenOrder(order);
        Assert.Empty(SailPlay.Purchases);
        Assert.Equal(500, guest.Points);
        Assert.False(order.IsSended());

        Host.CloseOrder(order);
        Assert.Single(SailPlay.Purchases);

        Host.DeleteOrder(order);
        Assert.Empty(SailPlay.Purchases);
    }

    [Fact]
    public void PromocodeOnTheOrderOpenOnScreenGoesThroughTheCurrentOrderEdit()
    {
        var order = Host.OpenOrder((Tea, 1));
        Host.OrderOnScreen = order;

        // With the order open on screen, the promocode is also written to the order's coupon
        // field.
        order = order.SetPromocodeData("WINTER");

        Assert.Equal("WINTER", order.IikoCard5Coupon);
        Assert.Equal("WINTER", order.GetPromocodeData());
    }
}
