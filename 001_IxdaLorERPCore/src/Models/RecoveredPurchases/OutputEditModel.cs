/*
 * Loads a stored purchase return back into its form. User and supplier come as names and the
 * payment account as an optional KeyValuePair, followed by the current return lines and the
 * purchase lines available to return.
 */
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.RecoveredPurchases;

/// <summary>
/// Purchase return for editing, with its own lines and the original purchased lines offered for
/// return.
/// </summary>
public class OutputEditModel
{
    public Guid Id { get; set; }

    public Guid PurchaseInvoiceId { get; set; }

    public int Number { get; set; }

    public int PurchaseInvoiceNumber { get; set; }

    public decimal TotelPrice { get; set; }

    public DateTime Date { get; set; }

    public string? UserName { get; set; }

    public string? SupplierName { get; set; }

    /// <summary>
    /// Nullable, so a return with no payment account loads with none.
    /// </summary>
    public KeyValuePair? PaymentAccount { get; set; }

    public decimal PaidValue { get; set; }

    public IEnumerable<RecoveredPurchaseDetails.OutputEditModel> RecoveredPurchaseDetails { get; set; } = new List<RecoveredPurchaseDetails.OutputEditModel>();

    /// <summary>
    /// Each entry is a purchase-line CustomOutputModel, so a line picked for return brings its own
    /// price, quantity and MeasureUnits choices.
    /// </summary>
    public IEnumerable<CustomOutputModel> PurchaseDetails { get; set; } = new List<CustomOutputModel>();
}
