using IxdaLor.ERP.Application.Contracts;

namespace IxdaLor.ERP.Infrastructure.Services;

/// <summary>
/// One mail handed to <see cref="BackgroundServices.EmailBackgroundService"/>: a link for the
/// confirmation and reset kinds, subject and body for the others.
/// </summary>
public class EmailRequest
{
    public string To { get; set; } = string.Empty;
    public EmailType Type { get; set; }
    public string? Subject { get; set; }
    public string? Body { get; set; }
    public string? Link { get; set; }
    public int RetryCount { get; set; }
}
