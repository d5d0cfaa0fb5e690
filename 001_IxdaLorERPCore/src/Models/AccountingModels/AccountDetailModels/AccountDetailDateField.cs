namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;

/// <summary>
/// EntryDate is 0, so an unset field filters on the record date.
/// </summary>
public enum AccountDetailDateField
{
    /// <summary>Record (data entry) date — the historic default.</summary>
    EntryDate = 0,

    /// <summary>Financial / document date (e.g. the purchase-invoice bill date).</summary>
    OperationDate = 1
}
