/*
 * Limits outgoing email with a daily total and a per-address count inside a one-minute window.
 * Callers check CanSend before sending and call RecordSend afterwards, because CanSend only reads
 * the counters and RecordSend alone raises them. The daily counter resets lazily, using local
 * time, whenever a call sees a date later than the stored window start.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using IxdaLor.ERP.Application.Contracts;

namespace IxdaLor.ERP.Infrastructure.Services
{
    public class EmailRateLimiter : IEmailRateLimiter
    {
        private readonly EmailSettings _settings;
        private readonly ILogger<EmailRateLimiter> _logger;
        private int _dailyCount;
        private DateTime _dailyWindowStart = DateTime.Now.Date;
        private readonly ConcurrentDictionary<string, (int Count, DateTime WindowStart)> _perAddressRate = new();

        public EmailRateLimiter(IOptions<EmailSettings> options, ILogger<EmailRateLimiter> logger)
        {
            _settings = options.Value;
            _logger = logger;
        }

        public bool CanSend(string emailAddress)
        {
            ResetDailyCounterIfNewDay();

            if (_dailyCount >= _settings.MaxEmailsPerDay)
            {
                _logger.LogWarning("Daily email limit reached ({Limit}). Cannot send to {Email}.",
                    _settings.MaxEmailsPerDay, emailAddress);
                return false;
            }

            if (_perAddressRate.TryGetValue(emailAddress, out var state))
            {
                var elapsed = DateTime.Now - state.WindowStart;
                // An address is refused only while its window is at most one minute old and its
                // count has reached EmailRateLimit. With a limit of 3, a fourth send within 60
                // seconds is blocked; once the window is older than a minute, the old count is
                // ignored.
                if (elapsed <= TimeSpan.FromMinutes(1) && state.Count >= _settings.EmailRateLimit)
                {
                    _logger.LogWarning("Per-address rate limit reached for {Email} ({Count}/{Limit} per minute).",
                        emailAddress, state.Count, _settings.EmailRateLimit);
                    return false;
                }
            }

            return true;
        }

        public void RecordSend(string emailAddress)
        {
            Interlocked.Increment(ref _dailyCount);

            _perAddressRate.AddOrUpdate(
                emailAddress,
                _ => (1, DateTime.Now),
                (_, existing) =>
                {
                    var elapsed = DateTime.Now - existing.WindowStart;
                    // A send more than a minute after the window start opens a fresh window with
                    // count 1; otherwise the count rises and the original start is kept.
                    return elapsed > TimeSpan.FromMinutes(1)
                        ? (1, DateTime.Now)
                        : (existing.Count + 1, existing.WindowStart);
                });
        }

        public bool IsDailyLimitReached()
        {
            ResetDailyCounterIfNewDay();
            return _dailyCount >= _settings.MaxEmailsPerDay;
        }

        public void ResetDailyCounterIfNewDay()
        {
            if (DateTime.Now.Date > _dailyWindowStart)
            {
                Interlocked.Exchange(ref _dailyCount, 0);
                _dailyWindowStart = DateTime.Now.Date;
            }
        }
    }
}
