/*
 * Grid row for one sales invoice, holding its number and profit and raising a change notification
 * when either is set.
 */
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ProfitReport
{
	internal class SalesInvoiceGridRow : NotifyPropertyChanged
	{
		int invoiceNumber;
		decimal profit;

		public int InvoiceNumber { get { return invoiceNumber; } set { invoiceNumber = value; OnPropertyChange(this, "InvoiceNumber"); } }
		
		public decimal Profit { get { return profit; } set { profit = value; OnPropertyChange(this, "Profit"); } }
	}
}
