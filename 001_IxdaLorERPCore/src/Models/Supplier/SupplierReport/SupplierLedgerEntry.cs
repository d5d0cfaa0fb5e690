/*
 * Each row is keyed by OperationId and carries an operation number, a separate sort number, an
 * OperationFamily, creditor and debtor amounts kept in separate fields, a Balance, and flags for
 * modified or cancelled rows.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using System;

namespace IxdaLor.ERP.Core.Models.Supplier.SupplierReport;

/// <summary>
/// A single row in the supplier ledger (كشف المورد).
/// </summary>
public class SupplierLedgerEntry
{
    public Guid OperationId { get; set; }

    public int OperationNumber { get; set; }

    public int SortNumber { get; set; }

    public OperationFamily Family { get; set; }

    public DateTime Date { get; set; }

    public decimal Creditor { get; set; }

    public decimal Debtor { get; set; }

    public decimal Balance { get; set; }

    public bool WasModified { get; set; }

    public bool IsCancelled { get; set; }

    public string Note { get; set; }
}
