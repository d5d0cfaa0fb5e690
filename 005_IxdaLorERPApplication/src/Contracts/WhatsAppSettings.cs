/*
 * Holds WhatsApp service configuration as settable properties; the instance id and API token start
 * empty, while limits, retries and timeouts have numeric defaults.
 */
namespace IxdaLor.ERP.Application.Contracts;

/// <summary>
/// WhatsApp service configuration
/// </summary>
public class WhatsAppSettings
{
    public string InstanceId { get; set; } = string.Empty;
    public string ApiToken { get; set; } = string.Empty;
    public int MaxMessagesPerDay { get; set; } = 1000;
    public int MessageRateLimit { get; set; } = 10;  // messages per minute
    public int RetryAttempts { get; set; } = 3;
    /// <summary>
    /// Wait between retry attempts, in seconds.
    /// </summary>
    public int RetryDelaySeconds { get; set; } = 2;
    public bool EnablePhoneValidation { get; set; } = true;
    public int MaxFileSizeMB { get; set; } = 16;
    public int TimeoutSeconds { get; set; } = 30;
    public int MaxTextLength { get; set; } = 4096;
}
