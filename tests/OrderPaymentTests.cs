/*
 * Checks the discount flow on a guest order. A marketing calculation first offers a gift, adding
 * the gift reruns the calculation, and the discount and points then go on as payments that the
 * purchase sent to SailPlay carries. It also checks the timeout path when the calculation cannot
 * reach SailPlay, and adding a listed product to the order on screen.
 */
using System.Linq;
using Awesome.Iiko.SailPlayClients.ResponceContent;
using Resto.Front.Api.Data.Orders;
using SailPlayPlugin.App.Extensions.Order;
using Xunit;

public class OrderPaymentTests : PluginTest
{
    [Fact]
    public void CalculationThenGiftsThenDiscountAndPointsPaymentsReachThePurchase()
    {
        // The guest order's soup makes a 600 cart, above the 500 minimum, so the action applies.
        SailPlay.MarketingActions.Add(new MarketingAction { MinCartSum = 500, DiscountPercent = 10, Gift = new Product { Sku = Tea.Id.ToString() } });
        var order = OrderWithGuest();

        var calc = order.MarketingActionCalc().GetMarketingActionCalcData();
        // 60 is the 10% of the 600 cart.
        Assert.Equal((60m, 270), (calc.Cart.TotalDiscount, calc.Cart.TotalDiscountPointsMaxForUser));
        Assert.Equal(Tea.Id.ToString(), Assert.Single(calc.Gifts).Sku);

        // Adding the gift tea reruns the calculation, which raises the discount to 170, lowers the
        // points limit to 265 and leaves no gift to offer.
        order = order.ProcessingAddingGiftsToOrder();
        Assert.Equal(new[] { "Soup", "Tea" }, order.Items.Select(i => i.Product.Name));
        calc = order.GetMarketingActionCalcData();
        Assert.Equal((170m, 265), (calc.Cart.TotalDiscount, calc.Cart.TotalDiscountPointsMaxForUser));
        Assert.Empty(calc.Gifts);

        // The whole discount of 170 and the 200 requested points become two payments.
        order = order.AddSailPlayDiscount(200);
        Assert.Equal(new[] { (SailPlayDiscount, 170m), (SailPlayPoints, 200m) }, order.Payments.Select(p => (p.Type, p.Sum)));

        // 330 in cash makes 170 + 200 + 330 = 700, the soup plus the tea.
        Host.AddPayment(order, Cash, 330);
        Host.CloseOrder(order);
        var purchase = Assert.Single(SailPlay.Purchases);
        Assert.Equal(200, purchase.PointsSpent);
        Assert.Equal(3, purchase.Cart.Sum(p => p.Quantity));
        // PaymentType is Cash because SailPlay payments are left out, and NotDiscount is null
        // because a discount payment is present.
        Assert.Equal(("Cash", null, "false"), (purchase.Attributes.PaymentType, purchase.Attributes.NotDiscount, purchase.Attributes.Timeout));
    }

    [Fact]
    public void CalculationWhileSailPlayIsOfflineSetsTimeoutAndThePurchaseCarriesIt()
    {
        var order = OrderWithGuest();
        SailPlay.IsOnline = false;

        // The failed call leaves a timeout flag and no calculation data on the order, and the
        // purchase later reports that flag.
        order = order.MarketingActionCalc();
        Assert.True(order.GetTimeoutData());
        Assert.Null(order.GetMarketingActionCalcData());

        SailPlay.IsOnline = true;
        Host.CloseOrder(order);
        Assert.Equal("true", Assert.Single(SailPlay.Purchases).Attributes.Timeout);
    }

    [Fact]
    public void ListedProductIsAddedToTheOrderOpenOnScreen()
    {
        var order = Host.OpenOrder((Soup, 1));
        Host.OrderOnScreen = order;

        // Bread goes onto the on-screen order at its list price of 40.
        order = order.AddSailPlayPreferenceProduct(Bread.Id);

        Assert.Equal(new[] { ("Soup", 300m), ("Bread", 40m) }, order.Items.Select(i => (i.Product.Name, i.ResultSum)));
    }
}
