using System.Net;
using System.Net.Mail;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using IxdaLor.ERP.Application.Contracts;

namespace IxdaLor.ERP.Infrastructure.Services;

/// <summary>
/// SMTP-based <see cref="IEmailSender"/>. <para/>
/// Connection settings are read from <see cref="ISettingsService"/> on each send, falling back
/// to the configured <see cref="EmailSettings"/>, so changes to stored settings take effect
/// without a service restart. A new SmtpClient is constructed per send.
/// </summary>
public class SmtpEmailSender : IEmailSender
{
    private readonly EmailSettings _file;
    private readonly ISettingsService _settings;
    private readonly ISecretProtector _protector;
    private readonly ILogger<SmtpEmailSender> _logger;

    public SmtpEmailSender(
        IOptions<EmailSettings> options,
        ISettingsService settings,
        ISecretProtector protector,
        ILogger<SmtpEmailSender> logger)
    {
        _file = options.Value;
        _settings = settings;
        _protector = protector;
        _logger = logger;
    }

    public async Task<bool> SendAsync(string to, string subject, string body, string fromEmail, string fromName)
    {
        // A stored null still falls back to the file value, because the default only applies when
        // the key is missing or unparsable.
        var smtpServer = _settings.Get<string>("Email.SmtpServer", _file.SmtpServer) ?? _file.SmtpServer;
        // The port and SSL flag fall back to the file values only if the stored text is missing or
        // fails int/bool parsing.
        var smtpPort = _settings.Get<int>("Email.SmtpPort", _file.SmtpPort);
        var enableSsl = _settings.Get<bool>("Email.EnableSsl", _file.EnableSsl);
        // Settings are read per send, so a change saved through SetAsync applies to the next
        // message without a restart.
        var username = _settings.Get<string>("Email.SmtpUsername", _file.SmtpUsername) ?? _file.SmtpUsername;

        // Protected stored value first, then the configured file value.
        var password = _protector.Unprotect(_settings.Get<string?>("Email.SmtpPassword.Protected"))
            ?? _file.SmtpPassword;

        // Every failure, including a bad address or an unreachable host, is logged and returned as
        // false; callers never see the exception.
        try
        {
            using var smtpClient = new SmtpClient
            {
                Host = smtpServer,
                Port = smtpPort,
                EnableSsl = enableSsl,
                Credentials = new NetworkCredential(username, password)
            };

            using var mailMessage = new MailMessage
            {
                From = new MailAddress(fromEmail, fromName),
                Subject = subject,
                Body = body,
                IsBodyHtml = true
            };
            // To.Add accepts a comma-separated list, so one call can address several recipients.
            mailMessage.To.Add(to);

            await smtpClient.SendMailAsync(mailMessage);
            _logger.LogInformation("Email sent successfully to {To}", to);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to send email to {To}", to);
            return false;
        }
    }
}
