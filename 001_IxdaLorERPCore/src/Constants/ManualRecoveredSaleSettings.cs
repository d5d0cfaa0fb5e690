namespace IxdaLor.ERP.Core.Constants;

/// <summary>
/// Feature-flag keys for the optional stand-alone Manual Recovered Sales
/// (مسترد مبيعات يدوي) module.
/// </summary>
public static class ManualRecoveredSaleSettings
{
    /// <summary>Primitive-bool key: <c>ManualRecoveredSale.Enabled</c>.</summary>
    public const string EnabledKey = "ManualRecoveredSale.Enabled";

    /// <summary>Conservative default when no per-user override rows exist.</summary>
    public const bool DefaultEnabled = false;

    /// <summary>
    /// When true, every detail row must carry an expiry date before the header
    /// document can be inserted.
    /// Primitive-bool key: <c>ManualRecoveredSale.RequireExpiryDate</c>.
    /// </summary>
    public const string RequireExpiryDateKey = "ManualRecoveredSale.RequireExpiryDate";

    /// <summary>Conservative default: expiry date is optional.</summary>
    public const bool DefaultRequireExpiryDate = false;
}
