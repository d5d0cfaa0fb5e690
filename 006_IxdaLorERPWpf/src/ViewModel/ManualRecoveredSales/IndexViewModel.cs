/*
 * Backs a list screen of manual recovered sales: it loads all rows, searches them by number, date
 * range and department, and shows detail lines for the selected sale. Each service call opens an
 * app from ERPServices, awaits one request and disposes the app before the response is checked.
 * Invalid responses are shown to the user and exceptions are logged, so callers never see them.
 * Choosing a row starts a detail load that is not awaited, and a reference check drops any result
 * that arrives after the selection has changed. The file also defines an editable detail row whose
 * quantity and price keep a rounded total up to date.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Wpf.Helpers.Date;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ManualRecoveredSales;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.ViewModel.Shared;

namespace IxdaLor.ERP.Wpf.ViewModel.ManualRecoveredSales
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        /// <summary>
        /// Both permission checks, CanEdit and CanView, read this shared current user.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private ObservableCollection<OutputModel> _manualRecoveredSaleRows = new ObservableCollection<OutputModel>();
        private OutputModel? _selectedManualRecoveredSale;
        private ObservableCollection<DetailOutputModel> _detailRows =
            new ObservableCollection<DetailOutputModel>();

        public IndexViewModel()
        {
            _services = new ERPServices();          
            DepartmentFilter = new DepartmentFilterContext(_currentUser, _services);
            // The department list is loaded without being awaited, so the constructor returns
            // before DepartmentFilter is filled.
            DepartmentFilter.LoadAsync();
            // Both commands use CanView, so search and clear are available only to users with the
            // view permission.
            SearchCommand = new RelayCommand(
                SearchAsync,
                CanView);

            ClearSearchCommand = new RelayCommand(
                ClearSearchAsync,
                CanView);
        }

        public DepartmentFilterContext DepartmentFilter { get; }
        public RelayCommand SearchCommand { get; }
        public RelayCommand ClearSearchCommand { get; }

        public bool CanEdit => _currentUser.HasPermission(EnumPermission.AddEditModifyManualRecoveredSale);

        public ObservableCollection<OutputModel> ManualRecoveredSaleRows
        {
            get => _manualRecoveredSaleRows;
            set { _manualRecoveredSaleRows = value; OnPropertyChange("ManualRecoveredSaleRows"); }
        }

        public OutputModel? SelectedManualRecoveredSale
        {
            get => _selectedManualRecoveredSale;
            set
            {
                _selectedManualRecoveredSale = value;
                OnPropertyChange("SelectedManualRecoveredSale");

                // A non-null selection starts a detail load without awaiting it. A null selection
                // empties DetailRows in place, so bindings keep the same collection instance.
                if (SelectedManualRecoveredSale is not null)
                    _ = LoadSelectedDetailsAsync();
                else
                    DetailRows.Clear();
            }
        }

        public ObservableCollection<DetailOutputModel> DetailRows
        {
            get => _detailRows;
            set
            {
                _detailRows = value;
                OnPropertyChange("DetailRows");
            }
        }

        #region Filtering Properties
        private int _number;
        public int Number { get => _number; set { _number = value; OnPropertyChange("Number"); } }
        /// <summary>
        /// Both dates start at the time of construction, and ClearSearchAsync sets them back to the
        /// current time.
        /// </summary>
        private DateTime _startDate = DateTime.Now;
        public DateTime StartDate { get => _startDate; set { _startDate = value; OnPropertyChange("StartDate"); } }
        private DateTime _endDate = DateTime.Now;
        public DateTime EndDate { get => _endDate; set { _endDate = value; OnPropertyChange("EndDate"); } }
        #endregion
        #region Public Method
        public async Task LoadAsync()
        {
            try
            {
                Response<IEnumerable<OutputModel>> response;

                // The using block disposes the app as soon as the request returns, before the
                // response is inspected.
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.ManualRecoveredSales.IndexAsync();
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // The selected Id is captured before the rows are refreshed, so the selection can
                // be matched again by Id afterwards.
                var selectedId = SelectedManualRecoveredSale?.Id;

                ManualRecoveredSaleRows.Replace(response.Model);

                if (selectedId.HasValue)
                {
                    // Assigning the property runs its setter, which reloads the details. If the
                    // old Id is no longer in the list, FirstOrDefault returns null and the details
                    // are cleared.
                    SelectedManualRecoveredSale = ManualRecoveredSaleRows
                        .FirstOrDefault(r => r.Id == selectedId.Value);
                }
            }
            catch (Exception ex)
            {
                // No model is passed as context, because this load has no input.
                _services.LogError("ManualRecoveredSales / IndexViewModel / LoadAsync ", null, ex);
            }
        }
        #endregion
        #region Private Method
        private async Task SearchAsync()
        {
            // Validate date range
            if (DateTimeHelper.CompareDate(StartDate, EndDate))
            {
                _services.DisplayMessage(Messages.StartDateMustGreatherThanEndDate);
                return;
            }

            // The filter is built from the current bound values. The department comes from
            // DepartmentFilter's effective id together with its sub-department flag.
            var model = new FilterModel
            {
                Number = Number,
                StartDate = this.StartDate,
                EndDate = this.EndDate,
                DepartmentId = DepartmentFilter.GetEffectiveDepartmentId(),
                IncludeSubDepartments = DepartmentFilter.IncludeSubDepartments
            };

            try
            {
                Response<IEnumerable<OutputModel>> response;

                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.ManualRecoveredSales.IndexAsync(model);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // On an empty result the rows are cleared after the message, so results from an
                // earlier search do not stay on screen.
                if (response.Model.Count() == 0)
                {
                    _services.DisplayMessage(Messages.NoResultFound);
                    ManualRecoveredSaleRows.Clear();
                    return;
                }

                // Unlike LoadAsync, a search does not try to restore the previous selection.
                ManualRecoveredSaleRows.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError("ManualRecoveredSales / IndexViewModel / SearchAsync ", null, ex);
            }
        }

        /// <summary>
        /// Called from the SelectedManualRecoveredSale setter without being awaited, so any failure
        /// ends up in the catch block below.
        /// </summary>
        public async Task LoadSelectedDetailsAsync()
        {
            try
            {
                Response<IEnumerable<DetailOutputModel>> response;
                // A snapshot of the selection is taken, so the staleness check below can compare
                // it with whatever is selected after the await.
                var selected = SelectedManualRecoveredSale;
                if (selected is null)
                    return;

                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.ManualRecoveredSales.GetDetailsAsync(selected.Id);
                }

                // Example: the user selects row A and then row B before A's details return. A's
                // response then fails this reference check and is dropped, so it cannot overwrite
                // B's details.
                if (!ReferenceEquals(selected, SelectedManualRecoveredSale))
                    return;

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                
                DetailRows.Replace(response.Model);
            }
            catch (Exception ex)
            {
                // The current selection is logged as context, and by now it may differ from the
                // row whose request failed.
                _services.LogError("ManualRecoveredSales / IndexViewModel / LoadSelectedDetailsAsync ", SelectedManualRecoveredSale, ex);
            }
        }

        /// <summary>
        /// Resets the filter values and then runs a normal search, so the usual date check and
        /// empty-result message still apply.
        /// </summary>
        private async Task ClearSearchAsync()
        {
            Number = 0;
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;
            await SearchAsync();
        }

        private bool CanView() => _currentUser.HasPermission(EnumPermission.ViewManualRecoveredSale);
        #endregion
    }

    /// <summary>
    /// An editable detail line. Setting Quantity or Price stores the absolute value and
    /// recalculates TotalPrice from both stored fields.
    /// </summary>
    public class ManualRecoveredSaleDetailRow : NotifyPropertyChanged
    {
        public Guid? Id { get; set; }
        public Guid? InventoryDetailId { get; set; }       
        public Guid ItemMeasureUnitId { get; set; }        
        public string? ItemName { get; set; }
        public string? MeasureUnitName { get; set; }       
        
        private DateTime? _expiryDate;
        public DateTime? ExpiryDate
        {
            get => _expiryDate;
            set
            {
                _expiryDate = value;
                OnPropertyChange("ExpiryDate");
            }
        }

        private decimal _quantity;
        public decimal Quantity
        {
            get => _quantity;
            set
            {
                // Negative input is stored as positive. For example, setting -2 stores 2.
                _quantity = Math.Abs(value);
                OnPropertyChange("Quantity");
                // Example: quantity 3 and price 1.2347 give 3.7041, which the TotalPrice setter
                // stores as 3.704.
                TotalPrice = _quantity * _price;
            }
        }

        private decimal _price;
        public decimal Price
        {
            get => _price;
            set
            {
                _price = Math.Abs(value);
                OnPropertyChange("Price");
                TotalPrice = _quantity * _price;
            }
        }

        private decimal _totalPrice;
        public decimal TotalPrice
        {
            get => _totalPrice;
            set
            {
                // decimal.Round with three places rounds midpoints to even by default. For
                // example, 2.0005 becomes 2.000 and 2.0015 becomes 2.002.
                _totalPrice = decimal.Round(value, 3);
                OnPropertyChange("TotalPrice");
            }
        }
    }
}
