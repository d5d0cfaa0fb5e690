/*
 * Describes one ledger entry: debtor and creditor amounts, a required date and an optional
 * operation date, an optional note, a balance, an operation type and an optional operation number.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels
{
    public class OutputModel
    {
        public Guid Id { get; set; }
        public decimal Debtor { get; set; }
        public decimal Creditor { get; set; }
        public DateTime Date { get; set; }
        public DateTime? OperationDate { get; set; }
        public string? Note { get; set; }
        public decimal Balance { get; set; }
        public OperationType OperationType { get; set; }

        public int? OperationNumber { get; set; }
    }
}
