// ERP.Infrastructure/Services/Payments/MoamalatOptions.cs
// Bound from config section "Moamalat".
// Keys you supply (from the onboarding portal):
//   MerchantID    -> MerchantId
//   TerminalID    -> TerminalId
//   SecureKey     -> SecureKey
//   IsTest        -> IsTest         (true while using the Test ID/SecureKey)
using Microsoft.Extensions.Options;
namespace IxdaLor.ERP.Infrastructure.Services.Payments;

/// <summary>
/// Config keys bind to these properties by name, so renaming a property silently leaves it at its
/// default.
/// </summary>
public sealed class MoamalatOptions
{
    public const string Section = "Moamalat";

    public string MerchantId  { get; set; } = string.Empty; // MerchantID from portal
    public string TerminalId  { get; set; } = string.Empty; // TerminalID from portal
    public string SecureKey   { get; set; } = string.Empty; // hex string
    /// <summary>
    /// Defaults to true, so a missing IsTest setting points every URL below at the test host rather
    /// than live.
    /// </summary>
    public bool   IsTest      { get; set; } = true;         // true = test gateway/keys

    // Endpoint bases. Test uses a different host (tnpg).
    public string LightboxScriptUrl =>
        IsTest ? "https://tnpg.moamalat.net:6006/js/lightbox.js" : "https://npg.moamalat.net:6006/js/lightbox.js";
    /// <summary>
    /// Both URLs are derived on each read, so changing IsTest at runtime switches hosts together.
    /// </summary>
    public string FilterTransactionsUrl =>
        IsTest ? "https://tnpg.moamalat.net/cube/paylink.svc/api/FilterTransactions"
               : "https://npg.moamalat.net/cube/paylink.svc/api/FilterTransactions";
}
