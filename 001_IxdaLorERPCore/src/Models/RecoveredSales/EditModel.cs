/*
 * Extends the recovered-sale input with the record Id and the detail lines removed during an edit.
 */
using IxdaLor.ERP.Core.Models.RecoveredSalesDetails;

namespace IxdaLor.ERP.Core.Models.RecoveredSales;

public class EditModel:InputModel
{
    public Guid Id { get; set; }

    /// <summary>
    /// The detail type is written with its namespace because both RecoveredSales and
    /// RecoveredSalesDetails declare an EditModel.
    /// </summary>
    public IEnumerable<RecoveredSalesDetails.EditModel> RemovedDetails { get; set; } = new HashSet<RecoveredSalesDetails.EditModel>();
}
