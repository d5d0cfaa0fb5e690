/*
 * Data for opening a recovered sale for editing. It holds the header, the lines already recovered,
 * and the sales invoice lines in the RecoveredModel shape that those lines refer to.
 */
using IxdaLor.ERP.Core.Models.RecoveredSalesDetails;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.RecoveredSales;

public class OutputEditModel
{
    public Guid Id { get; set; }

    public Guid SalesInvoiceId { get; set; }

    public int Number { get; set; }

    public int SalesInvoiceNumber { get; set; }

    public decimal Total { get; set; }

    public DateTime Date { get; set; }

    public string? UserName { get; set; }

    public string? TargetAccount { get; set; }

    /// <summary>
    /// ExtendOutputModel holds only PaymentAccountId; this model instead holds the account as the
    /// Shared KeyValuePair imported above, and it may be null.
    /// </summary>
    public KeyValuePair? PaymentAccount { get; set; }

    public decimal PaidValue { get; set; }

    public IEnumerable<RecoveredSalesDetails.OutputEditModel> RecoveredSalesDetails { get; set; } = new List<RecoveredSalesDetails.OutputEditModel>();

    /// <summary>
    /// Sales invoice lines listed next to RecoveredSalesDetails. Both collections start as empty
    /// lists.
    /// </summary>
    public IEnumerable<RecoveredModel> SalesDetails { get; set; } = new List<RecoveredModel>();
}
