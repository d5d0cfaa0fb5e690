namespace IxdaLor.ERP.Core.Models.Enums.BonodAccount;

/// <summary>
/// Operation family vocabulary for journal-aware operations.
/// <c>Other</c> is the sentinel for legacy/unknown persisted values.
/// </summary>
public enum OperationFamily
{
    /// <summary>Catch-all for legacy/unknown persisted values.</summary>
    Other = 0,

    /// <summary>Value-bearing sales invoices.</summary>
    SalesInvoice = 1,

    /// <summary>Value-bearing purchase invoices.</summary>
    PurchaseInvoice = 2,

    /// <summary>Receipt vouchers.</summary>
    ReceiptVoucher = 3,

    /// <summary>Exchange vouchers.</summary>
    ExchangeVoucher = 4,

    /// <summary>Recovered sales.</summary>
    RecoveredSale = 5,

    /// <summary>Recovered purchases.</summary>
    RecoveredPurchase = 6,

    /// <summary>The opening balance entry.</summary>
    StartedBalance = 7,

    /// <summary>Inter-branch transfer settlement journals.</summary>
    InterBranchTransfer = 8,

    /// <summary>Account transfers.</summary>
    AccountTransfer = 9,

    /// <summary>Manual recovered sale.</summary>
    ManualRecoveredSale = 10,

    /// <summary>Manual recovered purchase.</summary>
    ManualRecoveredPurchase = 11,
}
