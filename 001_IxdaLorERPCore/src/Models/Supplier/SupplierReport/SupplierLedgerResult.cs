using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.Supplier.SupplierReport;

/// <summary>
/// Ledger for a period. The first entry's balance carries on from the opening balance.
/// </summary>
public class SupplierLedgerResult
{
    /// <summary>
    /// Opening balance at the start of the filtered period.
    /// </summary>
    public decimal OpeningBalance { get; set; }

    public List<SupplierLedgerEntry> Entries { get; set; } = new();
}
