namespace IxdaLor.ERP.Infrastructure.Services;

/// <summary>
/// The "EmailSettings" configuration section: SMTP connection defaults (the Email.* rows in the
/// Settings table override them), sending limits, the queue and the retry policy.
/// </summary>
public class EmailSettings
{
    public string SmtpServer { get; set; } = string.Empty;
    public int SmtpPort { get; set; } = 587;
    public bool EnableSsl { get; set; } = true;
    public string SmtpUsername { get; set; } = string.Empty;
    public string SmtpPassword { get; set; } = string.Empty;
    /// <summary>
    /// Off by default: a send is logged and returns false until SMTP is configured.
    /// </summary>
    public bool UseSmtp { get; set; }
    public string FromEmail { get; set; } = string.Empty;
    public string FromName { get; set; } = string.Empty;
    public int MaxEmailsPerDay { get; set; } = 500;
    public int EmailRateLimit { get; set; } = 5;  // emails per minute and address
    public bool EnableEmailQueue { get; set; }
    public int QueueProcessingIntervalSeconds { get; set; } = 10;
    public int RetryAttempts { get; set; } = 3;
    public int RetryDelaySeconds { get; set; } = 2;
    public bool EnableEmailTemplates { get; set; } = true;
    public bool EnableEmailValidation { get; set; } = true;
}
