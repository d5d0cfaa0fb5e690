using IxdaLor.ERP.Core.Models.RecoveredPurchaseDetails;

namespace IxdaLor.ERP.Core.Models.RecoveredPurchases;

/// <summary>
/// Edit form for a purchase return; RemovedDetails lists lines to delete.
/// </summary>
public class EditModel : InputModel
{
    public Guid Id { get; set; }

    public IEnumerable<RecoveredPurchaseDetails.InputModel> RemovedDetails { get; set; } = new List<RecoveredPurchaseDetails.InputModel>();
}
