/*
 * Checks the plugin's helpers: promocode checks that report refusals to the cashier, SMS codes
 * sent through SailPlay with a countdown and no resend, and the phone and card number validators.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Validators;
using Xunit;

public class HelperTests : PluginTest
{
    [Fact]
    public void PromocodeIsAcceptedBySailPlayOrRefusedWithTheCashierTold()
    {
        // The code maps to a value of 10. A promocode the server holds is accepted without any
        // message, even for a guest with no phone.
        SailPlay.PromoCodes["SUMMER"] = 10;

        Assert.True(PromocodeHelper.CheckPromocode("SUMMER", GuestPhone));
        Assert.Empty(Host.Messages);

        Assert.False(PromocodeHelper.CheckPromocode("WINTER", null));
        Assert.Contains("WINTER", Assert.Single(Host.Messages));
    }

    [Fact]
    public void SmsCodeIsSentCountedDownNotResentMeanwhileAndChecked()
    {
        var secondsLeft = new BlockingCollection<int>();
        // Each countdown tick is collected so the test can wait for the first values.
        using var sms = new SailPlaySmsHelper(secondsLeft.Add);

        var code = sms.SendAndGetSmsCode(GuestPhone);
        Assert.Equal(60, secondsLeft.Take());
        // The tick after 60 arrives within three seconds as 59.
        Assert.True(secondsLeft.TryTake(out var next, TimeSpan.FromSeconds(3)));
        Assert.Equal(59, next);
        // Asking again during the countdown returns the same code, and the single-SMS check below
        // shows no second message went out.
        Assert.Equal(code, sms.SendAndGetSmsCode(GuestPhone));

        var sent = Assert.Single(SailPlay.SentSms);
        Assert.Equal(GuestPhone, sent.Phone);
        Assert.Contains(code, sent.Text);
        Assert.True(sms.SmsCodeCheck(code));
        // The ternary picks a code that differs from the one sent.
        Assert.False(sms.SmsCodeCheck(code == "1000" ? "1001" : "1000"));
    }

    [Fact]
    public void SmsCodeIsNotAcceptedWhenSailPlayDidNotSendIt()
    {
        using var sms = new SailPlaySmsHelper(_ => { });
        SailPlay.IsOnline = false;

        // Sending fails while offline, and with no code sent, both empty and null are refused.
        Assert.Throws<InvalidOperationException>(() => sms.SendAndGetSmsCode(GuestPhone));
        Assert.False(sms.SmsCodeCheck(""));
        Assert.False(sms.SmsCodeCheck(null));
    }

    [Fact]
    public void PhoneIsElevenDigitsStartingWithSevenAndCardNumberUpToTenDigits()
    {
        var phone = new PhoneValidator();
        Assert.True(phone.Validate("79001234567").IsValid);
        // These cover the wrong first digit, 10 and 12 digits, a plus sign and a letter.
        Assert.All(new[] { "", "89001234567", "7900123456", "790012345678", "+7900123456", "7900123456a" },
            bad => Assert.False(phone.Validate(bad).IsValid));

        var card = new CardNumberValidator();
        Assert.True(new[] { "1", "1234567890" }.All(good => card.Validate(good).IsValid));
        // A card number has from 1 to 10 digits only.
        Assert.All(new[] { "", "12345678901", "12a" }, bad => Assert.False(card.Validate(bad).IsValid));
    }
}
