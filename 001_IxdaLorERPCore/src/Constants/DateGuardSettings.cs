namespace IxdaLor.ERP.Core.Constants;

/// <summary>
/// Settings keys + defaults for the transaction date guard
/// (<c>DateGuard.BackdateWindowDays</c> window + <c>BackdateBeyondWindow</c> override).
/// </summary>
public static class DateGuardSettings
{
    /// <summary>Number of days a non-override transaction may be dated behind today.</summary>
    public const string BackdateWindowDaysKey = "DateGuard.BackdateWindowDays";

    /// <summary>Default backdate window when no setting row exists (and also the definition default).</summary>
    public const int DefaultBackdateWindowDays = 7;
}
