/*
 * Data shapes for transfers between two accounts. A filter holds a date range. The input carries
 * the transfer's number, date, value, note, debit and credit accounts and user. The output extends
 * that input with its id, resolved names and a cancel flag. The preload pairs a highest number
 * with the account list.
 */
using System;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;

namespace IxdaLor.ERP.Core.Models.AccountTransfer;

public class FilterModel
{
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
}

public class InputModel
{
    public int     Number          { get; set; }
    public DateTime Date            { get; set; }
    public decimal  Value           { get; set; }
    public string   Note            { get; set; }
    public Guid     DebitAccountId  { get; set; }
    public Guid     CreditAccountId { get; set; }
    public Guid     UserId          { get; set; }
}

/// <summary>
/// OutputModel inherits every InputModel field, so a field added to InputModel also appears in the
/// read shape.
/// </summary>
public class OutputModel : InputModel
{
    public Guid   Id                { get; set; }
    public string DebitAccountName  { get; set; }
    public string CreditAccountName { get; set; }
    public string UserName          { get; set; }
    public bool   IsCancel          { get; set; }
}

public class PreLoadModel
{
    public int MaxNumber { get; set; }
    /// <summary>
    /// Accounts starts as an empty list, so a preload with no accounts enumerates to nothing
    /// instead of null; CustomModel comes from the AccountModels namespace imported above.
    /// </summary>
    public System.Collections.Generic.IEnumerable<CustomModel> Accounts { get; set; } = new System.Collections.Generic.List<CustomModel>();
}
