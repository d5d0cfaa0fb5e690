/*
 * A wallet option for selection lists: Display returns CurrencyName, and both currency texts
 * default to empty, so a binding sees blank rather than null until they are set.
 */
using System;

namespace IxdaLor.ERP.Core.Models.AccountingModels.WalletModels;

public class WalletOptionModel
{
    public Guid   Id           { get; set; }
    public Guid   CurrencyId   { get; set; }
    public string Display      => CurrencyName;
    public string CurrencyName { get; set; } = string.Empty;
    public string CurrencyCode { get; set; } = string.Empty;
    public bool   IsBaseCurrency { get; set; }
}
