/*
 * Opening-balance input for one account: its id and name, an AccountNature, separate debtor and
 * creditor decimals, and a description.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using System;

namespace IxdaLor.ERP.Core.Models.StartedBalances
{
    public class InputModel
    {
        public Guid AccountId { get; set; }
        public string AccountName { get; set; }

        public AccountNature BalanceType { get; set; }

        public decimal DebtorBalance { get; set; }

        public decimal CreditorBalance { get; set; }

        public string Description { get; set; }
    }
}
