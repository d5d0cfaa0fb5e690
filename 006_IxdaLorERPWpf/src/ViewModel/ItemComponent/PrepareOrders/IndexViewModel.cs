/*
 * Searches prepare-order item movements in a date range and shows them in a bound grid. The
 * constructor wires the search and clear commands. Both commands can run only while CanView
 * reports the PrepareOrderView permission for the shared current user. SearchAsync checks the
 * dates, builds a MovementFilterModel, opens an app instance from ERPServices, calls
 * SearchPrepareOrderAsync and copies the mapped rows into PrepareOrderGridRows. IsSearchEnabled
 * goes false while a search runs and is set back to true on every path after that point, including
 * the catch. ClearSearchAsync resets both dates to today and empties the grid.
 */
using MediatR;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.Date;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TalroNex.MVVM.ViewModel;
namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.PrepareOrders
{
	public class IndexViewModel : NotifyPropertyChanged
	{
		private ERPServices _services = default!;
		private ObservableCollection<PrepareOrderGridRow> _prepareOrderGridRows = new ObservableCollection<PrepareOrderGridRow>();
		private DateTime _searchDateFrom = DateTime.Now.Date;
		private DateTime _searchDateTo = DateTime.Now.Date;
		/// <summary>
		/// The user object is taken once when the view model is built, but each CanView call asks
		/// it about the permission again.
		/// </summary>
		private readonly Application.Contracts.ICurrentUser _currentUser = Service.WpfCurrentUser.Shared;
		private bool _isSearchEnabled = true;
		public IndexViewModel(IWindow window)
		{
			_services = new ERPServices(window);
			// The command's can-execute check is CanView, so without the permission the bound
			// search and clear controls stay disabled.
			SearchCommand = new RelayCommand(async () => await SearchAsync(), () => CanView());
			ClearSearchCommand = new RelayCommand(async () => await ClearSearchAsync(), () => CanView());
		}

		public RelayCommand ClearSearchCommand { get; }
		public RelayCommand SearchCommand { get; }
		public ObservableCollection<PrepareOrderGridRow> PrepareOrderGridRows
		{
			get { return _prepareOrderGridRows; }
			set
			{
				_prepareOrderGridRows = value;
				OnPropertyChange(this, "PrepareOrderGridRows");
			}
		}
		public DateTime SearchDateFrom
		{
			get { return _searchDateFrom; }
			set
			{
				_searchDateFrom = value;
				OnPropertyChange(this, "SearchDateFrom");
			}
		}
		public DateTime SearchDateTo
		{
			get { return _searchDateTo; }
			set
			{
				_searchDateTo = value;
				OnPropertyChange(this, "SearchDateTo");
			}
		}
		public bool IsSearchEnabled
		{
			get { return _isSearchEnabled; }
			set
			{
				_isSearchEnabled = value;
				OnPropertyChange(this, "IsSearchEnabled");
			}
		}
		#region Methods
		/// <summary>
		/// Only reports the missing permission; with permission it finishes without loading
		/// anything, and rows appear only after a search.
		/// </summary>
		public async Task LoadAsync()
		{
			if (!CanView())
			{
				_services.DisplayMessage(Messages.DontHavePermission);
				return;
			}
			await Task.CompletedTask;
		}
		private async Task SearchAsync()
		{
			// If the helper's comparison of the two dates returns true, a date-order message is
			// shown and the method returns before the button is disabled or the service is called.
			if (DateTimeHelper.CompareDate(SearchDateFrom, SearchDateTo))
			{
				_services.DisplayMessage(Messages.StartDateMustGreatherThanEndDate);
				return;
			}
			IsSearchEnabled = false;
			var model = new MovementFilterModel()
			{
				DateFrom = SearchDateFrom,
				DateTo = SearchDateTo
			};
			try
			{
				// The using declaration disposes the app instance when the try block ends,
				// including on the early returns below.
				using var app = await _services.InitializeAsync(false);
				var result = await app.ItemMovement.SearchPrepareOrderAsync(model);
				if (!result.IsValid)
				{
					_services.DisplayMessage(result);
					IsSearchEnabled = true;
					return;
				}
				// An empty result also clears the grid, so rows from an earlier search are not
				// left showing next to the "no result" message.
				if (result.Model.Count < 1)
				{
					_services.DisplayMessage(Messages.NoResultFound);
					PrepareOrderGridRows.Clear();
					IsSearchEnabled = true;
					return;
				}
				// Rows go into the existing collection object, not through the property setter, so
				// no change notice is raised for PrepareOrderGridRows itself.
				PrepareOrderGridRows.Replace(result.Model.ToPrepareOrderGrid());
				IsSearchEnabled = true;
			}
			catch (Exception e)
			{
				// Any exception from opening the app, the search or the mapping is passed to
				// LogError, and the button is enabled again so the user can retry.
				_services.LogError("PrepareOrder / LoadAsync ", null, e);
				IsSearchEnabled = true;
			}
		}
		public async Task ClearSearchAsync()
		{
			SearchDateFrom = DateTime.Now.Date;
			SearchDateTo = DateTime.Now.Date;
			PrepareOrderGridRows.Clear();
			await Task.CompletedTask;
		}
		#endregion
		#region Private
		private bool CanView()
			=> _currentUser.HasPermission(Core.EnumPermission.PrepareOrderView);
		#endregion
	}
}
