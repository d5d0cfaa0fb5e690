namespace IxdaLor.ERP.Core.Constants;

/// <summary>
/// Feature-flag key for the optional stand-alone Manual Recovered Purchase
/// Return (مسترد مشتريات يدوي) module.
/// </summary>
public static class ManualRecoveredPurchaseSettings
{
    /// <summary>Primitive-bool key: <c>ManualRecoveredPurchase.Enabled</c>.</summary>
    public const string EnabledKey = "ManualRecoveredPurchase.Enabled";

    /// <summary>Conservative default when no per-user override rows exist.</summary>
    public const bool DefaultEnabled = false;
}
