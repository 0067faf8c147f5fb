// iikoFront's part, played by the host stand-in in stubs/: it sets up the host and SailPlay's
// stand-in, creates the plugin by its start class, opens, pays, closes and deletes orders as a
// cashier would, and prints what SailPlay recorded. All SailPlay work is the plugin's own.
using System;
using System.Linq;
using Awesome.Iiko.SailPlayClients;
using Resto.Front.Api;
using Resto.Front.Api.Host;
using Resto.Front.Api.Data.Payments;
using SailPlayPlugin;
using SailPlayPlugin.App;
using SailPlayPlugin.App.Helpers;

var config = ConfigLoader.PluginConfigLoad();
var sailPlay = new SailPlayServer(config.SailPlayServer, config.StoreDepartmentId.ToString(), config.PinCode.ToString());

var host = new FrontHost();
var cash = host.AddPaymentType("Наличные", PaymentTypeKind.Cash);
var card = host.AddPaymentType("Банковская карта", PaymentTypeKind.Card);
host.AddPaymentType(Consts.SailPlaySystemName, PaymentTypeKind.External, Consts.SailPlaySystemKey);
host.AddPaymentType(Consts.SailPlayDiscountSystemName, PaymentTypeKind.External, Consts.SailPlayDiscountSystemKey);
var soup = host.AddProduct("Борщ", 350);
var tea = host.AddProduct("Чай", 120);

using (new SailPlayFrontPlugin())
{
    var first = host.OpenOrder((soup, 1), (tea, 2));
    host.AddPayment(first, cash, 590);
    host.CloseOrder(first);

    var second = host.OpenOrder((soup, 2));
    host.AddPayment(second, card, 400);
    host.AddPayment(second, cash, 300);
    host.CloseOrder(second);

    var deleted = host.OpenOrder((tea, 1));
    host.AddPayment(deleted, card, 120);
    host.CloseOrder(deleted);
    host.DeleteOrder(deleted);
    Console.WriteLine($"Order {deleted.Number} closed, then deleted");
}

Console.WriteLine($"SailPlay recorded {sailPlay.Purchases.Count} purchase(s):");
foreach (var purchase in sailPlay.Purchases)
    Console.WriteLine($"  {purchase.OrderNum}: {string.Join(", ", purchase.Cart.Select(p => $"{p.Name} x{p.Quantity} = {p.Price}"))}; " +
        $"payment {purchase.Attributes.PaymentType}, {purchase.Attributes.DeliveryType}; guest {purchase.User?.Phone ?? "-"}");
