/*
 * Tests of the card-payment routes, run with PaymentApiFactory's merchant id, terminal id and hex
 * secure key. BillingServiceStartup also configures the host, which the summary says lets the
 * gateway client reach the billing service. The first test recomputes the intent's signature apart
 * from the Api. It takes HMAC-SHA256 of the signed fields, joined query-style in alphabetical
 * order, keyed with the bytes of the hex key and written as upper-case hex. It also checks that a
 * fresh reference reads as unpaid and that notify answers success. The second test checks the
 * validation messages for amount and reference.
 */
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting;
using MoamalatBilling;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// The Api with a configured Moamalat merchant, its gateway client reaching the billing stand-in.
/// </summary>
public class PaymentApiFactory : ApiFactory
{
    public const string MerchantId = "10000001";
    public const string TerminalId = "20000002";
    /// <summary>
    /// The test turns this hex text into the HMAC key bytes.
    /// </summary>
    public const string SecureKey = "00112233445566778899AABBCCDDEEFF00112233445566778899AABBCCDDEEFF";

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        base.ConfigureWebHost(builder);
        builder.UseSetting("Moamalat:MerchantId", MerchantId);
        builder.UseSetting("Moamalat:TerminalId", TerminalId);
        builder.UseSetting("Moamalat:SecureKey", SecureKey);
        new BillingServiceStartup().Configure(builder);
    }
}

/// <summary>
/// Card payments through api/payment/moamalat: the signed intent, the status and the gateway's notify.
/// </summary>
public class PaymentTests(PaymentApiFactory api) : IClassFixture<PaymentApiFactory>
{
    private const string Moamalat = "api/payment/moamalat";

    [Fact]
    public async Task Intent_is_signed_with_the_merchants_key_and_its_status_is_unpaid()
    {
        var client = await api.SignedInClientAsync();

        // The reference is sent with spaces around it to show it is trimmed.
        var intent = await client.PostOkAsync($"{Moamalat}/intent", new { Amount = 12.5m, MerchantReference = " INV-2026-0001 " });
        // amountTrxn is the amount in thousandths as text: 12.5 becomes "12500".
        Assert.Equal((PaymentApiFactory.MerchantId, PaymentApiFactory.TerminalId, "12500", "INV-2026-0001"),
            ((string)intent["merchantId"]!, (string)intent["terminalId"]!, (string)intent["amountTrxn"]!, (string)intent["merchantReference"]!));
        // The fields are in alphabetical order: Amount, DateTimeLocalTrxn, MerchantId,
        // MerchantReference, TerminalId. The time is taken from the intent's own trxDateTime.
        var signed = $"Amount=12500&DateTimeLocalTrxn={intent["trxDateTime"]}&MerchantId={PaymentApiFactory.MerchantId}"
                     + $"&MerchantReference=INV-2026-0001&TerminalId={PaymentApiFactory.TerminalId}";
        // Convert.ToHexString writes upper-case hex, so the Api's hash must be upper-case too.
        Assert.Equal(Convert.ToHexString(HMACSHA256.HashData(Convert.FromHexString(PaymentApiFactory.SecureKey), Encoding.UTF8.GetBytes(signed))),
            (string)intent["secureHash"]!);
        // Without a reference, the Api supplies one of 36 characters, the top of the range the
        // refusal below names.
        Assert.Equal(36, ((string)(await client.PostOkAsync($"{Moamalat}/intent", new { Amount = 1m }))["merchantReference"]!).Length);

        var status = await client.GetOkAsync($"{Moamalat}/status?merchantReference=INV-2026-0001");
        // A reference that was never paid reads as conclusive and not approved.
        Assert.Equal((true, false, "INV-2026-0001"), ((bool)status["isConclusive"]!, (bool)status["isApproved"]!, (string)status["merchantReference"]!));

        // Notify is called by a client that is not signed in, with only a reference, and answers
        // success.
        var notified = await ApiFactory.ReadAsync(await api.CreateClient().PostAsJsonAsync($"{Moamalat}/notify", new { MerchantReference = "INV-2026-0001" }));
        Assert.True((bool)notified["success"]!);
    }

    [Fact]
    public async Task Intent_without_a_positive_amount_or_a_fitting_reference_and_status_without_one_are_refused()
    {
        var client = await api.SignedInClientAsync();

        Assert.Equal("المبلغ يجب أن يكون أكبر من صفر", await Books.RefusedAsync(client.PostAsJsonAsync($"{Moamalat}/intent", new { Amount = 0m })));
        Assert.Equal("مرجع العملية يجب أن يكون بين 10 و36 محرفاً",
            await Books.RefusedAsync(client.PostAsJsonAsync($"{Moamalat}/intent", new { Amount = 5m, MerchantReference = "INV-1" })));
        Assert.Equal("مرجع العملية مطلوب", await Books.RefusedAsync(client.GetAsync($"{Moamalat}/status?merchantReference=")));
    }
}
