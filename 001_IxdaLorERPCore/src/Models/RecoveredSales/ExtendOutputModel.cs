/*
 * Read-side shape of one recovered sale. It carries the linked sales invoice number, the payment
 * account as a bare id, and the detail lines already reduced to display strings.
 */
using IxdaLor.ERP.Core.Models.RecoveredSalesDetails;

namespace IxdaLor.ERP.Core.Models.RecoveredSales;

public class ExtendOutputModel
{
    public Guid Id { get; set; }

    public int Number { get; set; }

    public int SalesInvoiceNumber { get; set; }

    public decimal Total { get; set; }

    public DateTime Date { get; set; }

    public string? UserName { get; set; }

    public string? TargetAccount { get; set; }

    public Guid PaymentAccountId { get; set; }

    public decimal PaidValue { get; set; }

    /// <summary>
    /// Defaults to an empty list, so a sale with no details can be enumerated without a null check.
    /// </summary>
    public IEnumerable<RecoveredSalesDetails.OutputModel> RecoveredSalesDetails { get; set; } = new List<RecoveredSalesDetails.OutputModel>();
}
