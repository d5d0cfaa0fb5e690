/*
 * Transfer voucher input: number, VoucherType, date, value and paid amounts, note, and Guids for
 * the target and payment accounts, the user, the session and TransfaredSessionId.
 */
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using System;

namespace IxdaLor.ERP.Core.Models.TransferVouchers;

public class InputModel
{
    public int Number { get; set; }

    public VoucherType Type { get; set; }

    public DateTime Date { get; set; }

    public decimal Value { get; set; }

    public decimal Paid { get; set; }

    public string Note { get; set; }

    public Guid TargetAccountId { get; set; }

    public Guid PaymentAccountId { get; set; }

    public Guid UserId { get; set; }

    public Guid SessionId { get; set; }

    public Guid TransfaredSessionId { get; set; }
}
