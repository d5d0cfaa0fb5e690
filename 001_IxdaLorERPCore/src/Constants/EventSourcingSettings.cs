namespace IxdaLor.ERP.Core.Constants;

/// <summary>
/// Settings key + default for the event-sourcing live switch.
/// </summary>
public static class EventSourcingSettings
{
    /// <summary>Primitive-bool key: <c>EventSourcing.Enabled</c>.</summary>
    public const string EnabledKey = "EventSourcing.Enabled";

    /// <summary>Conservative default when no (applicable) override exists = OFF.</summary>
    public const bool DefaultEnabled = false;
}
