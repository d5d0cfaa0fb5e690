/*
 * Reports the outcome of a WhatsApp message operation through two factory methods that set either
 * a message id or an error text.
 */
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Application.Contracts;

/// <summary>
/// Result of WhatsApp message operation
/// </summary>
public class WhatsAppResult
{
    public bool Success { get; set; }
    public int? MessageId { get; set; }
    public string? ErrorMessage { get; set; }
    public WhatsAppMessageType MessageType { get; set; }

    /// <summary>
    /// Leaves ErrorMessage null.
    /// </summary>
    public static WhatsAppResult Succeeded(int messageId, WhatsAppMessageType type) => new()
    {
        Success = true,
        MessageId = messageId,
        MessageType = type
    };

    /// <summary>
    /// Leaves MessageId null.
    /// </summary>
    public static WhatsAppResult Failed(string error, WhatsAppMessageType type) => new()
    {
        Success = false,
        ErrorMessage = error,
        MessageType = type
    };
}
