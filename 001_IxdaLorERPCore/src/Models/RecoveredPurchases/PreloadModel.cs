using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.RecoveredPurchases;

/// <summary>
/// Data loaded before a purchase return form opens.
/// </summary>
public class PreloadModel
{
    /// <summary>
    /// Largest return number found, from which the next one follows.
    /// </summary>
    public int LastInvoiceNumber { get; set; }

    public IEnumerable<KeyValuePair> PaymentAccounts { get; set; } = new List<KeyValuePair>();
}
