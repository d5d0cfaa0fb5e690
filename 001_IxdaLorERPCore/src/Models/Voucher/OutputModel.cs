/*
 * Adds an id, display names for target, payment account, user, bank and currency, a Balance,
 * cancel and release flags, and a nullable release date to the voucher input fields.
 */
using System;

namespace IxdaLor.ERP.Core.Models.Voucher
{
    public class OutputModel : InputModel
    {
        public Guid Id { get; set; }

        public string TargetAccountName { get; set; }

        public string PaymentAccountName { get; set; }

        public string UserName { get; set; }

        public string BankName { get; set; }

        public decimal Balance { get; set; }

        public bool IsCancel { get; set; }

        public bool IsReleased { get; set; }

        public DateTime? ReleasedDate { get; set; }

        public string CurrencyName { get; set; }
    }
}
