/*
 * Checks the card payment gateway's signing. CreateIntent converts the amount to thousandths and
 * signs its fields. MoamalatSignature.Compute sorts fields by ordinal key, joins them as key=value
 * with &, and returns the upper-case hex of an HMAC-SHA256 over them, keyed with the hex-decoded
 * secure key.
 */
using System.Security.Cryptography;
using System.Text;
using IxdaLor.ERP.Infrastructure.Services.Payments;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;

namespace IxdaLor.ERP.Tests.Infrastructure;

public class MoamalatTests
{
    private const string KeyHex = "0A1B2C3D4E5F60718293A4B5C6D7E8F9";

    [Fact]
    public void The_lightbox_intent_carries_the_hmac_of_its_own_fields_in_minor_units()
    {
        var gateway = new MoamalatGateway(new HttpClient(),
            Options.Create(new MoamalatOptions { MerchantId = "M1", TerminalId = "T1", SecureKey = KeyHex }),
            NullLogger<MoamalatGateway>.Instance);

        var intent = gateway.CreateIntent(12.3456m, "INV-7");

        // 12.3456 is 12345.6 thousandths, which rounds to 12346.
        Assert.Equal("12346", intent.AmountTrxn);
        // The signed fields appear in ordinal key order, with the intent's own timestamp.
        var signed = $"Amount=12346&DateTimeLocalTrxn={intent.TrxDateTime}&MerchantId=M1&MerchantReference=INV-7&TerminalId=T1";
        var expected = Convert.ToHexString(HMACSHA256.HashData(Convert.FromHexString(KeyHex), Encoding.UTF8.GetBytes(signed)));
        Assert.Equal(expected, intent.SecureHash);
    }

    [Fact]
    public void Fields_are_signed_in_ordinal_key_order_whatever_order_they_come_in()
    {
        // Ordinal order puts upper-case A before lower-case a, whatever the dictionary's insertion
        // order.
        var a = MoamalatSignature.Compute(KeyHex, new Dictionary<string, string> { ["b"] = "2", ["A"] = "1", ["a"] = "3" });
        var b = MoamalatSignature.Compute(KeyHex, new Dictionary<string, string> { ["a"] = "3", ["b"] = "2", ["A"] = "1" });
        var plain = Convert.ToHexString(HMACSHA256.HashData(Convert.FromHexString(KeyHex), Encoding.UTF8.GetBytes("A=1&a=3&b=2")));

        Assert.Equal(plain, a);
        Assert.Equal(a, b);
        // Any change to the key bytes changes the signature.
        Assert.NotEqual(a, MoamalatSignature.Compute("00" + KeyHex, new Dictionary<string, string> { ["A"] = "1", ["a"] = "3", ["b"] = "2" }));
    }

    [Theory]
    [InlineData("30", "30000")]
    [InlineData("0.0005", "1")]
    [InlineData("-0.0005", "-1")]
    [InlineData("1.2344", "1234")]
    public void Amounts_go_in_thousandths_rounded_away_from_zero(string amount, string minor)
    {
        // 0.0005 is half a thousandth and rounds away from zero to 1 (and −1 for the negative
        // case), while 1.2344 gives 1234.4 and rounds to 1234.
        Assert.Equal(minor, MoamalatSignature.ToMinorUnits(decimal.Parse(amount, System.Globalization.CultureInfo.InvariantCulture)));
    }
}
