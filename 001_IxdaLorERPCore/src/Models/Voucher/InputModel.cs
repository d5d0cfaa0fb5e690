/*
 * Voucher input: number, VoucherType, date, value, paid and discount amounts, note, image path,
 * check number, and Guids for the accounts, user and sessions, plus a reserved flag.
 */
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using System;

namespace IxdaLor.ERP.Core.Models.Voucher;

public class InputModel
{
    public int Number { get; set; }

    public VoucherType Type { get; set; }

    public DateTime Date { get; set; }

    public decimal Value { get; set; }

    public decimal Paid { get; set; }

    public decimal Discount { get; set; }

    public string Note { get; set; }

    public string ImagePath { get; set; }

    public string CheckNumber { get; set; }

    public Guid TargetAccountId { get; set; }

    public Guid PaymentAccountId { get; set; }

    public Guid UserId { get; set; }

    /// <summary>
    /// BankId is nullable, unlike the account, user and session Guids.
    /// </summary>
    public Guid? BankId { get; set; }

    public Guid SessionId { get; set; }

    public Guid TransfaredSessionId { get; set; }

    public bool IsReserved { get; set; }

    /// <summary>
    /// CurrencyId, ExchangeRate and ForeignValue are all nullable, so a voucher may carry no
    /// currency data.
    /// </summary>
    public Guid? CurrencyId { get; set; }

    public decimal? ExchangeRate { get; set; }

    public decimal? ForeignValue { get; set; }
}
