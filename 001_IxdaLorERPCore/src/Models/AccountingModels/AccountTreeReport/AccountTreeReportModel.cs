/*
 * Shapes for the account report. The filter reuses the paged account search and adds a date range,
 * an other-creditors text and an ordering. Each output row carries an account's debtor, creditor
 * and balance figures with its last payment and invoice dates. The overall output gathers
 * inventory valuations, trial balance rows and recent operations.
 */
using System;
using System.Collections.Generic;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountTreeReport;

/// <summary>
/// FilterModel here resolves to the AccountModels one imported above, so this filter inherits
/// NameOrNumber, paging defaults of page 1 and 25 rows, and IsMoreThanZero true.
/// </summary>
public class AccountFilterModel : FilterModel
{
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public string OtherCreditors { get; set; }
    public AccountReportOrderBy OrderBy { get; set; }
}

public class AccountOutputModel
{
    public Guid    Id              { get; set; }
    public decimal Debtor          { get; set; }
    public decimal Creditor        { get; set; }
    public string  Number          { get; set; }
    public string  Name            { get; set; }
    public decimal Balance         { get; set; }
    public AccountType Type        { get; set; }
    /// <summary>
    /// Both dates are nullable, so a row may hold no last payment or last invoice date.
    /// </summary>
    public DateTime? LastPaymentDate { get; set; }
    public DateTime? LastInvoiceDate { get; set; }
}

public class OutputModel
{
    public decimal InventoryAsAveragePrice { get; set; }
    public decimal InventoryAsLastPrice    { get; set; }
    public decimal TotalOfPortProcedurePurchaseInvoice { get; set; }
    public decimal InventoryAsRealPrice    { get; set; }
    /// <summary>
    /// TrialBalance starts as an empty HashSet; TrialBalanceModel keeps reference equality, so two
    /// rows with equal values both stay in the set.
    /// </summary>
    public IEnumerable<TrialBalanceModel> TrialBalance    { get; set; } = new HashSet<TrialBalanceModel>();
    /// <summary>
    /// LatestOperations starts empty, so the report enumerates safely when no operations were
    /// loaded.
    /// </summary>
    public IEnumerable<RecentOperationModel> LatestOperations { get; set; } = new List<RecentOperationModel>();
}

public class RecentOperationModel
{
    public DateTime Date        { get; set; }
    public string   AccountName { get; set; }
    public string   Note        { get; set; }
    public decimal  Value       { get; set; }
}
