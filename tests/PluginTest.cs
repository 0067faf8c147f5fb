/*
 * Sets up each test's world. The host gets cash, card and two SailPlay payment types plus three
 * priced products, the SailPlay server takes the address, department id and pin code from the
 * plugin config, and a guest with 500 points is added. The plugin is constructed last, and xUnit
 * builds a new instance and disposes it for every test, so no state carries over between tests.
 */
using System;
using System.Collections.Generic;
using Awesome.Iiko.SailPlayClients;
using Awesome.Iiko.SailPlayClients.Params;
using Resto.Front.Api;
using Resto.Front.Api.Host;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using SailPlayPlugin;
using SailPlayPlugin.App;
using SailPlayPlugin.App.Extensions.Order;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Models;
using PluginContext = SailPlayPlugin.App.PluginContext;

/// <summary>iikoFront's stand-in with the plugin started in it, and SailPlay's stand-in at the address the settings name.</summary>
public abstract class PluginTest : IDisposable
{
    protected const string GuestPhone = "79001234567";
    protected readonly FrontHost Host = new();
    protected readonly SailPlayServer SailPlay;
    protected readonly IPaymentType Cash, Card, SailPlayPoints, SailPlayDiscount;
    protected readonly Product Soup, Tea, Bread;
    protected readonly SailPlayFrontPlugin Plugin;

    protected PluginTest()
    {
        var config = ConfigLoader.PluginConfigLoad();
        // The server is built from the same loaded config the plugin uses, so the plugin's
        // requests reach it and pass its department and pin checks.
        SailPlay = new SailPlayServer(config.SailPlayServer, config.StoreDepartmentId.ToString(), config.PinCode.ToString());
        SailPlay.AddUser(GuestPhone, "1000000001", points: 500);
        Cash = Host.AddPaymentType("Cash", PaymentTypeKind.Cash);
        Card = Host.AddPaymentType("Card", PaymentTypeKind.Card);
        // These two types carry the SailPlay system names and keys from Consts, which is how the
        // plugin recognises its own payments.
        SailPlayPoints = Host.AddPaymentType(Consts.SailPlaySystemName, PaymentTypeKind.External, Consts.SailPlaySystemKey);
        SailPlayDiscount = Host.AddPaymentType(Consts.SailPlayDiscountSystemName, PaymentTypeKind.External, Consts.SailPlayDiscountSystemKey);
        Soup = Host.AddProduct("Soup", 300);
        Tea = Host.AddProduct("Tea", 100);
        Bread = Host.AddProduct("Bread", 40);
        Plugin = new SailPlayFrontPlugin();
    }

    /// <summary>An open order with the guest checked in, as the check-in screen leaves it.</summary>
    protected IOrder OrderWithGuest()
    {
        // Two soups make a 600 cart. The guest is fetched by phone through the plugin's own user
        // client and stored on the order as check-in data.
        var order = Host.OpenOrder((Soup, 2));
        var guest = PluginContext.UserClient.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, GuestPhone)).Data;
        return order.SetCheckinData(CheckinData.Parse(guest));
    }

    /// <summary>
    /// Disposing the plugin ends its hooks into the host.
    /// </summary>
    public void Dispose() => Plugin.Dispose();
}
