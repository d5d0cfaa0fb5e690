/*
 * List row for a voucher with its value and target account name, plus optional currency, exchange
 * rate and foreign value.
 */
namespace IxdaLor.ERP.Core.Models.ShipChandling;

public class ShipVoucherRow
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public DateTime Date { get; set; }
    public decimal Value { get; set; }
    public string? TargetAccountName { get; set; }

    // Ship chandling fields
    public Guid? CurrencyId { get; set; }
    public string? CurrencyName { get; set; }
    /// <summary>
    /// All three currency fields are nullable, so a voucher without a currency leaves them null.
    /// </summary>
    public decimal? ExchangeRate { get; set; }
    public decimal? ForeignValue { get; set; }
}
