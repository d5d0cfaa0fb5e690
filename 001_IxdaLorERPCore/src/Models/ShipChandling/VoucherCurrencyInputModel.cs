/*
 * Optional currency, exchange rate and foreign value for a voucher, plus a flag that requests
 * clearing the currency separately from a null CurrencyId.
 */
namespace IxdaLor.ERP.Core.Models.ShipChandling;

public class VoucherCurrencyInputModel
{
    public Guid? CurrencyId { get; set; }
    public decimal? ExchangeRate { get; set; }
    public decimal? ForeignValue { get; set; }
    public bool ClearCurrency { get; set; }
}
