/*
 * Profit report shapes. OutputModel holds period totals and derives NetProfit from some of them.
 * FilterModel gives a date range and department scope. GeneralExpensesModel and SalesInvoiceModel
 * raise property-change notices on every set through the NotifyPropertyChanged base. The drill
 * models list detail rows and their totals grouped by counterparty and by user.
 */
using System;
using System.Collections.Generic;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Core.Models.ProfitReports
{
    public class OutputModel 
    {

		public decimal SalesInvoiceProfit { get; set; }

		/// <summary>مصروفات المشتريات</summary>
		public decimal PurchaseExpenses { get; set; }

		public decimal EarnedDiscount { get; set; }

		public decimal AllowedDiscount { get; set; }

		public decimal RecoveredPurchase { get; set; }

		public decimal RecoveredSales { get; set; }

		public decimal GeneralExpenses { get; set; }

		public decimal WagesAndSalaries { get; set; }

		/// <summary>
		/// Computed on each read: SalesInvoiceProfit + EarnedDiscount − AllowedDiscount −
		/// GeneralExpenses − WagesAndSalaries, so 1000 + 50 − 20 − 300 − 200 = 530.
		/// PurchaseExpenses, the recovered figures, Damages and Adjustments do not enter it, and it
		/// has no setter.
		/// </summary>
		public decimal NetProfit { get => this.SalesInvoiceProfit + this.EarnedDiscount - this.AllowedDiscount - this.GeneralExpenses - this.WagesAndSalaries; }

		public decimal Sales { get; set; }

		public decimal Purchases { get; set; }

		public decimal FirstInventoryDetailAccountingHistory { get; set; }

		public decimal LastInventoryDetailAccountingHistory { get; set; }

		public decimal Damages { get; set; }

		public decimal Adjustments { get; set; }

		/// <summary>
		/// Has no initializer, so it reads null until a list is assigned.
		/// </summary>
		public List<GeneralExpensesModel> AllGeneralExpenses { get; set; }



	}


	public class FilterModel
	{

		public DateTime StartDate { get; set; }

		public DateTime EndDate { get; set; }

		/// <summary>
		/// When non-null, the report is scoped to a single department.
		/// </summary>
		public Guid? DepartmentId { get; set; }

		/// <summary>
		/// When true, DepartmentId is taken together with its sub-departments.
		/// </summary>
		public bool IncludeSubDepartments { get; set; }

		/// <summary>
		/// Pre-expanded department scope.
		/// </summary>
		public IReadOnlyCollection<Guid> DepartmentIds { get; set; }


	}

	/// <summary>
	/// Each setter stores the value and then raises a notice, even when the new value equals the
	/// old.
	/// </summary>
	public class GeneralExpensesModel:NotifyPropertyChanged
    {

		private string accountName;
		public string AccountName
		{
			get => accountName;

			set
			{
				accountName = value;
				// nameof keeps the notified name in step with the property if it is renamed.
				OnPropertyChange(this, nameof(AccountName));

			}
		}


		private decimal totalBalance;
		public decimal TotalBalance
		{
			get => totalBalance;

			set
			{
				totalBalance = value;
				OnPropertyChange(this, nameof(TotalBalance));

			}
		}

	}


	public class SalesInvoiceGroupingModel
    {

		/// <summary>
		/// The same invoice model fills two groupings, one by target account and one by payment
		/// account; both lists start empty.
		/// </summary>
		public List<SalesInvoiceModel> SalesGroupingTarget { get; set; } = new List<SalesInvoiceModel>();
		public List<SalesInvoiceModel> SalesGroupingPayment { get; set; } = new List<SalesInvoiceModel>();

	}

	/// <summary>
	/// Follows the same pattern: every setter assigns its field first and then notifies, so
	/// listeners read the new value.
	/// </summary>
	public class SalesInvoiceModel:NotifyPropertyChanged
	{
		private int invoiceNumber;
		public int InvoiceNumber
		{
			get => invoiceNumber;

			set
			{
				invoiceNumber = value;
				OnPropertyChange(this, nameof(InvoiceNumber));

			}
		}

		private decimal profit;
		public decimal Profit
		{
			get => profit;

			set
			{
				profit = value;
				OnPropertyChange(this, nameof(Profit));

			}
		}

		private string targetAccountName;
		public string TargetAccountName
		{
			get => targetAccountName;

			set
			{
				targetAccountName = value;
				OnPropertyChange(this, nameof(TargetAccountName));

			}
		}

		private string paymentAccountName;
		public string PaymentAccountName
		{
			get => paymentAccountName;

			set
			{
				paymentAccountName = value;
				OnPropertyChange(this, nameof(PaymentAccountName));

			}
		}


		private decimal totalValue;
		public decimal TotalValue
		{
			get => totalValue;

			set
			{
				totalValue = value;
				OnPropertyChange(this, nameof(TotalValue));

			}
		}


	}


	/// <summary>
	/// The same profit details are kept as flat rows and as totals grouped two ways; all three
	/// lists start empty.
	/// </summary>
	public class ProfitDrillOutputModel
	{
		public List<ProfitDrillDetailModel> Details { get; set; } = new List<ProfitDrillDetailModel>();
		public List<ProfitDrillGroupModel> GroupsByCounterparty { get; set; } = new List<ProfitDrillGroupModel>();
		public List<ProfitDrillGroupModel> GroupsByUser { get; set; } = new List<ProfitDrillGroupModel>();
	}

	public class ProfitDrillDetailModel
	{
		public DateTime Date { get; set; }
		/// <summary>
		/// OperationType, DocumentNumber and Quantity are nullable, so a detail row may lack any of
		/// them.
		/// </summary>
		public OperationType? OperationType { get; set; }
		public int? DocumentNumber { get; set; }
		public string CounterpartyName { get; set; }
		public string UserName { get; set; }
		public string Note { get; set; }
		public decimal? Quantity { get; set; }
		public decimal Value { get; set; }
	}

	public class ProfitDrillGroupModel
	{
		public string Name { get; set; }
		/// <summary>
		/// Nullable, so a group can carry a Total without a Quantity.
		/// </summary>
		public decimal? Quantity { get; set; }
		public decimal Total { get; set; }
	}
}
