/*
 * Checks the attributes that an order reports through GetOrderAttributes, built from orders made
 * in the host: the payment type summary, the delivery type and the no-discount flag.
 */
using Resto.Front.Api.Data.Orders;
using SailPlayPlugin.App.Extensions.Order;
using Xunit;

public class AttributeTests : PluginTest
{
    [Fact]
    public void PaymentTypeIsTheOneKindNoneOrCombinedLeavingSailPlayPaymentsOut()
    {
        var noPayments = Host.OpenOrder((Tea, 1));
        var twoCards = Host.OpenOrder((Tea, 1));
        // Two payments of the same kind still give that kind, while card mixed with cash gives
        // Combined.
        Host.AddPayment(twoCards, Card, 50);
        Host.AddPayment(twoCards, Card, 50);
        var combined = Host.OpenOrder((Tea, 1));
        Host.AddPayment(combined, Card, 50);
        Host.AddPayment(combined, Cash, 50);
        // SailPlay points and discount payments are left out of the summary, so this order counts
        // as having no payment and the cash one below counts as Cash.
        var sailPlayOnly = Host.OpenOrder((Tea, 1));
        Host.AddPayment(sailPlayOnly, SailPlayPoints, 50);
        Host.AddPayment(sailPlayOnly, SailPlayDiscount, 50);
        var cashAndSailPlay = Host.OpenOrder((Tea, 1));
        Host.AddPayment(cashAndSailPlay, Cash, 50);
        Host.AddPayment(cashAndSailPlay, SailPlayPoints, 50);

        Assert.Equal("None", noPayments.GetOrderAttributes().PaymentType);
        Assert.Equal("Card", twoCards.GetOrderAttributes().PaymentType);
        Assert.Equal("Combined", combined.GetOrderAttributes().PaymentType);
        Assert.Equal("None", sailPlayOnly.GetOrderAttributes().PaymentType);
        Assert.Equal("Cash", cashAndSailPlay.GetOrderAttributes().PaymentType);
    }

    [Fact]
    public void DeliveryTypeIsTheServiceTypeOfADeliveryOrderElseCommon()
    {
        // Only a delivery order reports its service type, and a plain order reports Common.
        Assert.Equal("DeliveryPickUp", Host.OpenDeliveryOrder(OrderServiceType.DeliveryPickUp, (Tea, 1)).GetOrderAttributes().DeliveryType);
        Assert.Equal("Common", Host.OpenOrder((Tea, 1)).GetOrderAttributes().DeliveryType);
    }

    [Fact]
    public void NotDiscountIsTrueOnlyWithoutSailPlayDiscount()
    {
        var order = Host.OpenOrder((Tea, 1));
        Assert.Equal("true", order.GetOrderAttributes().NotDiscount);

        // Any SailPlay discount payment on the order turns the flag into null, not "false".
        Host.AddPayment(order, SailPlayDiscount, 10);
        Assert.Null(order.GetOrderAttributes().NotDiscount);
    }
}
