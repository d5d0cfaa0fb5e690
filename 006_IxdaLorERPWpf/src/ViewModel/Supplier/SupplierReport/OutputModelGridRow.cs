/*
 * A data row for a supplier report grid that carries the operation kind and number, the dates, an
 * id, a note and several money amounts. Its auto-properties never call the base change
 * notification, so a value changed after binding does not refresh the grid.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using System;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Supplier.SupplierReport
{
    public class OutputModelGridRow : NotifyPropertyChanged
    {
        public OperationType OperationType { get; set; }
        /// <summary>
        /// Worked out from OperationType through DisplayName on every read, and nothing announces
        /// it when OperationType changes.
        /// </summary>
        public string StrOperationType => OperationType.DisplayName();

        public int? OperationNumber { get; set; }

        public DateTime Date { get; set; }

        public DateTime EntryDate { get; set; }

        public Guid Id { get; set; }

        public string? Note { get; set; }


        public decimal Paid { get; set; }
        public decimal Value { get; set; }
        public decimal Balance { get; set; }
        public decimal Remain { get; set; }
        public decimal ActualValue { get; set; }

        public decimal Debtor { get; set; }
        public decimal Creditor { get; set; }


    }

}
