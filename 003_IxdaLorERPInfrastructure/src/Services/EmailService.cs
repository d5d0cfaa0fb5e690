/*
 * Sends account e-mails through an injected sender, validator and rate limiter, and returns true
 * only when the sender reports success. The confirmation and password-reset methods build a body,
 * either from a template or as plain Arabic text, and pass it to SendEmailAsync. SendEmailAsync
 * reads the SMTP switch and the sender identity from the settings service, falling back to the
 * bound EmailSettings. It then validates the address, checks the limits, sends with retry and
 * records the send. The validation, template, retry and limit switches come only from the bound
 * options.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using IxdaLor.ERP.Application.Contracts;

namespace IxdaLor.ERP.Infrastructure.Services
{
    public class EmailService : IEmailService
    {
        private readonly IEmailSender _sender;
        private readonly IEmailRateLimiter _rateLimiter;
        private readonly IEmailValidator _validator;
        private readonly EmailSettings _file;
        private readonly ISettingsService _settings;
        private readonly ILogger<EmailService> _logger;

        public EmailService(
            IEmailSender sender,
            IEmailRateLimiter rateLimiter,
            IEmailValidator validator,
            IOptions<EmailSettings> options,
            ISettingsService settings,
            ILogger<EmailService> logger)
        {
            _sender = sender;
            _rateLimiter = rateLimiter;
            _validator = validator;
            // The options value is read once here, so the file-based switches stay fixed for this
            // instance. The Email.* keys are looked up again on every call.
            _file = options.Value;
            _settings = settings;
            _logger = logger;
        }

        public async Task<bool> SendEmailAsync(string to, string subject, string body)
        {
            // DB-first (السمت وحدة التحكم الوحيدة)؛ والملف هو الافتراضي والفشبّك.
            var useSmtp = _settings.Get<bool>("Email.UseSmtp", _file.UseSmtp);
            // The sender address and name use the same key-then-file fallback and are passed to
            // SendAsync on every attempt.
            var fromEmail = _settings.Get<string>("Email.FromEmail", _file.FromEmail);
            var fromName = _settings.Get<string>("Email.FromName", _file.FromName);

            try
            {
                // لا إرسال فعلي يحدث طالما SMTP مطفأ: تُسجَّل الرسالة ويُعاد false.
                if (!useSmtp)
                {
                    _logger.LogWarning(
                        "البريد غير مضبوط (EmailSettings:UseSmtp=false) — لم تُرسَل رسالة «{Subject}» إلى {To}.",
                        subject, to);
                    return false;
                }

                // When EnableEmailValidation is off, the address goes to the limiter and sender
                // unchecked.
                if (_file.EnableEmailValidation)
                {
                    var (isValid, error) = _validator.Validate(to);
                    if (!isValid)
                    {
                        _logger.LogWarning("Email validation failed for {To}: {Reason}", to, error);
                        return false;
                    }
                }

                // This runs before the limit checks, so any day rollover is applied before
                // IsDailyLimitReached is read.
                _rateLimiter.ResetDailyCounterIfNewDay();

                // A refusal for this recipient or a reached daily cap returns false without
                // logging, unlike the other refusal paths.
                if (!_rateLimiter.CanSend(to) || _rateLimiter.IsDailyLimitReached())
                    return false;

                // The attempt count and delay come only from the file options, and the helper's
                // overall result decides the outcome.
                var sent = await EmailRetryPolicy.ExecuteWithRetryAsync(
                    () => _sender.SendAsync(to, subject, body, fromEmail, fromName),
                    _file.RetryAttempts,
                    _file.RetryDelaySeconds,
                    _logger);

                if (sent)
                {
                    // RecordSend runs only after success; refusals and failed sends never reach
                    // it.
                    _rateLimiter.RecordSend(to);
                    _logger.LogInformation("Email sent to {To}", to);
                }
                else
                {
                    _logger.LogError("Failed to send email to {To}", to);
                }

                return sent;
            }
            catch (Exception ex)
            {
                // Exceptions from the validator, limiter or sender end here as false. The settings
                // lookups above sit outside the try and are not caught.
                _logger.LogError(ex, "Exception while sending email to {To}", to);
                return false;
            }
        }

        public async Task<bool> SendEmailConfirmationAsync(string email, string confirmationLink)
        {
            // With templates off, the body is a single Arabic line containing the link.
            var body = _file.EnableEmailTemplates
                ? EmailTemplates.GetEmailConfirmationTemplate(email, confirmationLink)
                : $"رابط تأكيد الحساب: {confirmationLink}";

            return await SendEmailAsync(email, "تأكيد الحساب", body);
        }

        public async Task<bool> SendPasswordResetAsync(string email, string resetLink)
        {
            var body = _file.EnableEmailTemplates
                ? EmailTemplates.GetPasswordResetTemplate(email, resetLink)
                : $"رابط إعادة تعيين كلمة المرور: {resetLink}";

            return await SendEmailAsync(email, "إعادة تعيين كلمة المرور", body);
        }

        public async Task<bool> SendPasswordResetCodeAsync(string email, string userName, string code, int validMinutes)
        {
            var body = _file.EnableEmailTemplates
                ? EmailTemplates.GetPasswordResetCodeTemplate(userName, code, validMinutes)
                : $"رمز استرداد كلمة المرور: {code} — صالح لمدة {validMinutes} دقيقة.";

            return await SendEmailAsync(email, "رمز استرداد كلمة المرور", body);
        }

        /// <summary>
        /// This uses the validator whatever EnableEmailValidation says and completes synchronously.
        /// </summary>
        public Task<bool> ValidateEmailAsync(string email)
        {
            var (isValid, _) = _validator.Validate(email);
            return Task.FromResult(isValid);
        }

        public EmailStatistics GetEmailStatistics()
        {
            // IsSmtpEnabled uses the same key-then-file lookup as SendEmailAsync; the other values
            // come straight from the file options.
            return new EmailStatistics
            {
                DailyEmailCount = 0,
                MaxEmailsPerDay = _file.MaxEmailsPerDay,
                EmailRateLimit = _file.EmailRateLimit,
                IsSmtpEnabled = _settings.Get<bool>("Email.UseSmtp", _file.UseSmtp),
                IsValidationEnabled = _file.EnableEmailValidation
            };
        }
    }
}
