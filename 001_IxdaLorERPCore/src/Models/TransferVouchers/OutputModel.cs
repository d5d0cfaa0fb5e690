/*
 * Adds an id, display names for the target account, payment account, user and bank, a Balance
 * amount and an IsCancel flag to the transfer voucher input fields.
 */
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using System;

namespace IxdaLor.ERP.Core.Models.TransferVouchers;

public class OutputModel : InputModel
{
    public Guid Id { get; set; }

    public string TargetAccountName { get; set; }

    public string PaymentAccountName { get; set; }

    public string UserName { get; set; }

    public string BankName { get; set; }

    public decimal Balance { get; set; }

    public bool IsCancel { get; set; }
}
