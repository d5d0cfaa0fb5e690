/*
 * Loads the drill-down data for one profit report line, using the parent's filter and one of six
 * report calls chosen by the drill kind. The detail rows and their rounded total are filled from
 * the response. The group rows come from one of two lists kept in the loaded data, picked by the
 * grouping index. Changing the index refreshes the groups from those stored lists without a new
 * request. Before LoadAsync has succeeded, RefreshGroups does nothing.
 */
using Microsoft.Win32;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ProfitReports;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ProfitReport
{
	/// <summary>
	/// Drill-down page for one income / cost line of the profit report. Loads the period of the
	/// profit report it was opened from (see <see cref="ProfitDrillKind"/>), shows its
	/// counterparty groups and the individual detail lines, and allows switching the
	/// grouping between the counterparty and the employee (allowed discount only).
	/// </summary>
	public class ProfitDrillViewModel : NotifyPropertyChanged
	{
		private readonly IndexViewModel _parent;
		private readonly ProfitDrillKind _kind;
		private readonly ERPServices _services = new ERPServices();

		private ProfitDrillOutputModel _data;
		private int _selectedGroupingIndex;
		private decimal _totalValue;

		public ObservableCollection<ProfitDrillDetailRow> DetailRows { get; } = new ObservableCollection<ProfitDrillDetailRow>();
		public ObservableCollection<ProfitDrillGroupModel> GroupRows { get; } = new ObservableCollection<ProfitDrillGroupModel>();

		public ProfitDrillViewModel(IndexViewModel parent, ProfitDrillKind kind)
		{
			_parent = parent;
			_kind = kind;
		}

		/// <summary>True only for the allowed discount line.</summary>
		public bool HasGroupingChoice => _kind == ProfitDrillKind.AllowedDiscount;
		/// <summary>
		/// Damages and adjustments show a quantity column; every other kind shows the operation
		/// columns instead, as the next property is always the inverse.
		/// </summary>
		public bool ShowQuantity => _kind == ProfitDrillKind.Damages || _kind == ProfitDrillKind.Adjustments;
		public bool ShowOperationColumns => !ShowQuantity;

		public string Title
		{
			get
			{
				switch (_kind)
				{
					case ProfitDrillKind.EarnedDiscount: return TranslationSource.Instance["ProfitDrillEarnedDiscountTitle"];
					case ProfitDrillKind.AllowedDiscount: return TranslationSource.Instance["ProfitDrillAllowedDiscountTitle"];
					case ProfitDrillKind.WagesAndSalaries: return TranslationSource.Instance["ProfitDrillWagesAndSalariesTitle"];
					case ProfitDrillKind.GeneralExpenses: return TranslationSource.Instance["ProfitDrillGeneralExpensesTitle"];
					case ProfitDrillKind.Damages: return TranslationSource.Instance["ProfitDrillDamagesTitle"];
					// The default branch covers Adjustments and any kind not listed above; the
					// matching switches in CounterpartyHeader and LoadAsync behave the same way.
					default: return TranslationSource.Instance["ProfitDrillAdjustmentsTitle"];
				}
			}
		}

		public string CounterpartyHeader
		{
			get
			{
				switch (_kind)
				{
					case ProfitDrillKind.EarnedDiscount: return TranslationSource.Instance["ProfitDrillSupplierHeader"];
					case ProfitDrillKind.AllowedDiscount: return TranslationSource.Instance["ProfitDrillCustomerHeader"];
					case ProfitDrillKind.WagesAndSalaries:
					case ProfitDrillKind.GeneralExpenses: return TranslationSource.Instance["ProfitDrillAccountHeader"];
					// Damages and adjustments both fall through to the item header.
					default: return TranslationSource.Instance["ProfitDrillItemHeader"];
				}
			}
		}

		/// <summary>Header of the group-name column; follows the grouping only for the allowed discount.</summary>
		public string GroupNameHeader
		{
			get
			{
				// An index of 1 means employee grouping only for the allowed discount; for every
				// other kind the index is ignored.
				if (HasGroupingChoice && SelectedGroupingIndex == 1)
					return TranslationSource.Instance["ProfitDrillEmployeeHeader"];

				return CounterpartyHeader;
			}
		}

		public int SelectedGroupingIndex
		{
			get { return _selectedGroupingIndex; }
			set
			{
				_selectedGroupingIndex = value;
				OnPropertyChange(this, nameof(SelectedGroupingIndex));
				OnPropertyChange(this, nameof(GroupNameHeader));
				// Also raises the header change and re-picks the group list, so the column title
				// and rows switch together.
				RefreshGroups();
			}
		}

		public decimal TotalValue
		{
			get { return _totalValue; }
			set { _totalValue = value; OnPropertyChange(this, nameof(TotalValue)); }
		}

		public async Task LoadAsync()
		{
			// The filter comes from the parent report, so the drill covers the same period the
			// report was showing.
			var filterModel = _parent.CreateFilterModel();

			try
			{
				Response<ProfitDrillOutputModel> response;

				// The app instance is disposed before the response is used; only the returned
				// model is read after this block.
				using (ERPApp app = await _services.InitializeAsync(false))
				{
					switch (_kind)
					{
						case ProfitDrillKind.EarnedDiscount: response = await app.ProfitReport.GetEarnedDiscountDrillAsync(filterModel); break;
						case ProfitDrillKind.AllowedDiscount: response = await app.ProfitReport.GetAllowedDiscountDrillAsync(filterModel); break;
						case ProfitDrillKind.WagesAndSalaries: response = await app.ProfitReport.GetWagesAndSalariesDrillAsync(filterModel); break;
						case ProfitDrillKind.GeneralExpenses: response = await app.ProfitReport.GetGeneralExpensesDrillAsync(filterModel); break;
						case ProfitDrillKind.Damages: response = await app.ProfitReport.GetDamagesDrillAsync(filterModel); break;
						default: response = await app.ProfitReport.GetAdjustmentsDrillAsync(filterModel); break;
					}
				}

				if (!response.IsValid)
				{
					_services.DisplayMessage(response);
					return;
				}

				_data = response.Model;

				// Each detail from the response is wrapped in a row object before being handed to
				// Replace.
				DetailRows.Replace(_data.Details.Select(d => new ProfitDrillDetailRow(d)).ToList());

				// The total is summed from the raw detail values and rounded to three decimals,
				// e.g. 1.2344 + 2.0002 = 3.2346 becomes 3.235.
				TotalValue = decimal.Round(_data.Details.Sum(d => d.Value), 3);

				RefreshGroups();
			}
			catch (Exception ex)
			{
				_services.LogError(" ProfitReport / ProfitDrillViewModel / LoadAsync ", filterModel, ex);
			}
		}

		private void RefreshGroups()
		{
			// Guards the case where the grouping index is set before any data has loaded.
			if (_data == null) return;

			List<ProfitDrillGroupModel> groups = HasGroupingChoice && SelectedGroupingIndex == 1
				? _data.GroupsByUser
				: _data.GroupsByCounterparty;

			GroupRows.Replace(groups);
		}
	}
}
