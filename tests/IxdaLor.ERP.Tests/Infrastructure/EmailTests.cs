/*
 * Checks the email pieces. EmailRateLimiter counts sends per address per minute and overall per
 * day. EmailValidator checks address shape. EmailService sends only when the stored Email.UseSmtp
 * setting enables it, the address is valid and the limiter allows it. It then records the send
 * against the quota and uses the stored sender address.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Infrastructure.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;

namespace IxdaLor.ERP.Tests.Infrastructure;

public class EmailTests
{
    /// <summary>
    /// Per-minute and per-day quotas come from EmailSettings.
    /// </summary>
    private static EmailRateLimiter Limiter(int perMinute, int perDay) =>
        new(Options.Create(new EmailSettings { EmailRateLimit = perMinute, MaxEmailsPerDay = perDay }), NullLogger<EmailRateLimiter>.Instance);

    [Fact]
    public void An_address_is_refused_once_its_minute_quota_is_spent_while_others_still_pass()
    {
        var limiter = Limiter(perMinute: 2, perDay: 100);

        // CanSend only reads the count, and RecordSend increases it.
        limiter.RecordSend("a@x.ly");
        Assert.True(limiter.CanSend("a@x.ly"));
        limiter.RecordSend("a@x.ly");

        // After two recorded sends, the per-minute quota of 2 is spent for that address.
        Assert.False(limiter.CanSend("a@x.ly"));
        // Quotas are per address, so another address still passes.
        Assert.True(limiter.CanSend("b@x.ly"));
    }

    [Fact]
    public void The_daily_quota_stops_every_address()
    {
        var limiter = Limiter(perMinute: 10, perDay: 2);
        limiter.RecordSend("a@x.ly");
        // One send against a daily quota of 2 does not reach it.
        Assert.False(limiter.IsDailyLimitReached());
        limiter.RecordSend("b@x.ly");

        Assert.True(limiter.IsDailyLimitReached());
        // Once the daily quota is reached, even an address that never sent is refused.
        Assert.False(limiter.CanSend("c@x.ly"));
    }

    [Theory]
    [InlineData("", false)]
    [InlineData("no-at-sign.ly", false)]
    [InlineData("a@b@c.ly", false)]
    [InlineData("user@mail.ly", true)]
    public void Addresses_are_checked_before_sending(string address, bool valid)
    {
        // Validate returns a result whose IsValid carries the verdict.
        Assert.Equal(valid, new EmailValidator().Validate(address).IsValid);
    }

    [Fact]
    public async Task Mail_goes_out_only_when_the_stored_switch_enables_smtp_and_counts_against_the_quota()
    {
        var sender = new RecordingSender();
        // Only the sender address is stored at first, so the SMTP switch is absent.
        var settings = new StoredSettings { ["Email.FromEmail"] = "erp@x.ly" };
        var limiter = Limiter(perMinute: 1, perDay: 100);
        var service = new EmailService(sender, limiter, new EmailValidator(),
            Options.Create(new EmailSettings { UseSmtp = false, FromName = "ERP", RetryAttempts = 1 }),
            settings, NullLogger<EmailService>.Instance);

        // Without the stored switch, nothing is sent and false is returned.
        Assert.False(await service.SendEmailAsync("user@mail.ly", "s", "b"));
        Assert.Empty(sender.Sent);

        // The stored text "true" is converted to bool by StoredSettings.Get.
        settings["Email.UseSmtp"] = "true";
        Assert.True(await service.SendEmailAsync("user@mail.ly", "s", "b"));
        // The sender address comes from the stored setting, while the display name comes from the
        // options.
        Assert.Equal(("user@mail.ly", "erp@x.ly", "ERP"), sender.Sent.Single());

        // The one send a minute this address is allowed is spent.
        Assert.False(await service.SendEmailAsync("user@mail.ly", "s", "b"));
        // An invalid address fails without reaching the sender.
        Assert.False(await service.SendEmailAsync("not-an-address", "s", "b"));
        Assert.Single(sender.Sent);
    }

    private sealed class RecordingSender : IEmailSender
    {
        public List<(string To, string From, string Name)> Sent { get; } = new();

        public Task<bool> SendAsync(string to, string subject, string body, string fromEmail, string fromName)
        {
            Sent.Add((to, fromEmail, fromName));
            return Task.FromResult(true);
        }
    }

    private sealed class StoredSettings : Dictionary<string, string>, ISettingsService
    {
        /// <summary>
        /// Converts the stored text with Convert.ChangeType, unwrapping Nullable&lt;T&gt; first. A
        /// missing key returns the default value.
        /// </summary>
        public T Get<T>(string key, T defaultValue = default!, SettingScope scope = SettingScope.Global, Guid? scopeId = null) =>
            TryGetValue(key, out var raw) ? (T)Convert.ChangeType(raw, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T)) : defaultValue;

        public bool TryGet<T>(string key, out T value, SettingScope scope = SettingScope.Global, Guid? scopeId = null) => throw new NotSupportedException();
        public Task SetAsync<T>(string key, T value, SettingScope scope = SettingScope.Global, Guid? scopeId = null, CancellationToken ct = default) => throw new NotSupportedException();
        public Task SetRawAsync(string key, string? rawValue, SettingScope scope = SettingScope.Global, Guid? scopeId = null, CancellationToken ct = default) => throw new NotSupportedException();
        public Task DeleteAsync(string key, SettingScope scope, Guid? scopeId = null, CancellationToken ct = default) => throw new NotSupportedException();
        public Task<IReadOnlyDictionary<string, string?>> GetAllAsync(SettingScope scope = SettingScope.Global, Guid? scopeId = null, CancellationToken ct = default) => throw new NotSupportedException();
        public Task RefreshCacheAsync(CancellationToken ct = default) => throw new NotSupportedException();
    }
}
