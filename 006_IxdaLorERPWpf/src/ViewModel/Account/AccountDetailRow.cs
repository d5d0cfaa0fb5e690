/*
 * Read-only row for one line of an account statement: the debit and credit amounts, the dates, the
 * balance and the operation that produced the line. The Str* properties format values for display.
 * RowColor picks a background from the operation type. None of the properties raises a change
 * notification.
 */
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Wpf.ViewModel.Account
{
    public class AccountDetailRow : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {
        public Guid Id { get; set; }
        public decimal Debtor { get; set; }
        public decimal Creditor { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// Formatted with the current culture's short date pattern.
        /// </summary>
        public string StrDate => Date.ToShortDateString();
        public DateTime? OperationDate { get; set; }
        /// <summary>
        /// A line with no operation date shows "-" instead of a date.
        /// </summary>
        public string StrOperationDate => OperationDate == null ? "-" : OperationDate.Value.ToShortDateString();
        public string? Note { get; set; }
        public decimal Balance { get; set; }
        public OperationType OperationType { get; set; }
        public string StrOperationType => OperationType.DisplayName();
        public string OperationNumber { get; set; }

        /// <summary>
        /// Returns an ARGB hex string per operation type; any type not listed gets the default.
        /// </summary>
        public string RowColor => OperationType switch
        {
            OperationType.PurchaseBill => "#FF8B008B",
            OperationType.InventoryInitialization => "#FF4B0082",
            OperationType.SaleBill => "#FF00FF7F",
            OperationType.Expenses => "#FFF0E68C",
            OperationType.Other => "#FF20B2AA",
            _ => "#FFC0C0C0",
        };
    }
}
