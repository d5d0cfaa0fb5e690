namespace IxdaLor.ERP.Core.Entities.Outbox;

/// <summary>
/// Lifecycle state of an outbox message.
/// </summary>
public enum OutboxStatus
{
    /// <summary>
    /// Numbering starts at 1, so a default (0) status matches none of these states.
    /// </summary>
    Pending = 1,
    Processing = 2,
    Processed = 3,
    Failed = 4,
}
