/*
 * Collects a purchase return as posted: the invoice it refers to, its number and date, the total,
 * the user, the account paid from, the paid amount and the returned lines.
 */
using IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;

namespace IxdaLor.ERP.Core.Models.RecoveredPurchases;

/// <summary>
/// Data for creating a return against one purchase invoice.
/// </summary>
public class InputModel : IRecoveredPurchaseModel
{
    public Guid PurchaseInvoiceId { get; set; }

    public int Number { get; set; }

    public DateTime Date { get; set; }

    public decimal TotelPrice { get; set; }

    public Guid UserId { get; set; }

    public Guid PaymentAccountId { get; set; }

    public decimal PaidValue { get; set; }

    public List<RecoveredPurchaseDetails.InputModel> RecoveredPurchaseDetails { get; set; } = new();
}
