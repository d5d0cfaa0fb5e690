/*
 * A bindable grid row that pairs an expense, held as the shared KeyValuePair type, with a decimal
 * amount; each setter raises a change notice under its own property name.
 */
using System.Collections.Generic;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices
{
    public class PurchaseExpenseGridRow : NotifyPropertyChanged
    {
		private KeyValuePair _expense;
		public KeyValuePair Expense
		{
			get { return _expense; }
			set
			{
				_expense = value;
				OnPropertyChange(this, "Expense");
			}
		}

		private decimal _value;
		public decimal Value
		{
			get { return _value; }
			set
			{
				_value = value;
				OnPropertyChange(this, "Value");
			}
		}
	}
}
