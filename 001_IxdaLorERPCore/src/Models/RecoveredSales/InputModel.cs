/*
 * Incoming data to create a recovered sale against a sales invoice, together with its user,
 * session, payment account, paid value and recovered lines.
 */
using IxdaLor.ERP.Core.Models.RecoveredSalesDetails;

namespace IxdaLor.ERP.Core.Models.RecoveredSales;

public class InputModel
{
    public Guid SalesInvoiceId { get; set; }

    public int Number { get; set; }

    public DateTime Date { get; set; }

    public decimal Total { get; set; }

    public Guid UserId { get; set; }

    public Guid SessionId { get; set; }

    public Guid PaymentAccountId { get; set; }

    public decimal PaidValue { get; set; }

    /// <summary>
    /// The detail type is qualified because both namespaces declare InputModel. The default HashSet
    /// compares lines by reference, since the detail type defines no equality of its own, so lines
    /// that look equal are all kept.
    /// </summary>
    public IEnumerable<RecoveredSalesDetails.InputModel> RecoveredDetails { get; set; } = new HashSet<RecoveredSalesDetails.InputModel>();
}
