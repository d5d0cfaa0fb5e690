/*
 * Lists recovered sales filtered by invoice numbers, a date range and a department, and shows the
 * detail lines of the selected sale. The search command checks the dates, builds a FilterModel,
 * opens a service app scope for the one request, refills RecoveredSaleRows and recomputes
 * TotalPaid. Setting SelectedRecoveredSale starts a detail fetch that fills RecoveredDetailRows,
 * and clearing the selection empties them. A second class holds one editable detail row, with
 * quantity, price, unit and total that each raise a change notification.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers.Date;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Shared;
using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;
using OutputDetailModel = IxdaLor.ERP.Core.Models.RecoveredSalesDetails.OutputModel;

namespace IxdaLor.ERP.Wpf.ViewModel.RecoveredSales
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        #region Services
        /// <summary>
        /// The shared current user is assigned by a field initializer, so it is set before the
        /// constructor passes it to the department filter; CanView also reads it.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private readonly ERPServices _services;
        #endregion

        private OutputModel _selectedRecoveredSale;
        private int _recoveredSalesInvoiceNumber;
        private int _salesInvoiceNumber;
        private DateTime _startDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;
        private ObservableCollection<OutputModel> _recoveredSaleRows = new();
        private ObservableCollection<OutputDetailModel> _recoveredDetailRows = new();
        private decimal totalPaid = 0;

        public IndexViewModel()
        {
            _services = new ERPServices();

            DepartmentFilter = new DepartmentFilterContext(_currentUser, _services);
            // The department load is started but not awaited, so the constructor returns before
            // the departments are available.
            _ = DepartmentFilter.LoadAsync();

            // Both commands use CanView, so they are enabled only for users with the Search
            // permission.
            SearchCommand = new(SearchAsync, CanView);
            ClearSearchCommand = new(ClearSearchAsync, CanView);
        }
        #region filter

        public DepartmentFilterContext DepartmentFilter { get;}
        public RelayCommand SearchCommand { get; }
        public RelayCommand ClearSearchCommand { get; }
        #endregion

        public ObservableCollection<OutputModel> RecoveredSaleRows
        {
            get
            {
                return _recoveredSaleRows;
            }

            set
            {
                _recoveredSaleRows = value;
                OnPropertyChange();
                // Raises a TotalPaid notification only; the value itself is assigned by LoadAsync,
                // SearchAsync and Clear.
                OnPropertyChange(nameof(TotalPaid));
            }
        }

        public decimal TotalPaid
        {
            get { return totalPaid; }
            set { totalPaid = value; OnPropertyChange(); }
        }


        public OutputModel SelectedRecoveredSale
        {
            get { return _selectedRecoveredSale; }
            set
            {
                _selectedRecoveredSale = value;
                OnPropertyChange();
                // The detail fetch is started without waiting, so the setter returns before the
                // details arrive.
                if (SelectedRecoveredSale is not null)
                    OnSelectedRecoveredSaleChange().GetAwaiter();
                else
                    RecoveredDetailRows.Clear();
            }
        }

        public ObservableCollection<OutputDetailModel> RecoveredDetailRows
        {
            get { return _recoveredDetailRows; }
            set { _recoveredDetailRows = value; OnPropertyChange(); }
        }

        public int RecoveredSalesInvoiceNumber
        {
            get { return _recoveredSalesInvoiceNumber; }
            set { _recoveredSalesInvoiceNumber = value; OnPropertyChange(); }
        }
        public int SalesInvoiceNumber
        {
            get { return _salesInvoiceNumber; }
            set { _salesInvoiceNumber = value; OnPropertyChange();}
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; OnPropertyChange(); }
        }
        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; OnPropertyChange(); }
        }

        public async Task LoadAsync()
        {
            try
            {

                Core.Shared.Response<IEnumerable<OutputModel>> response;
                // Each call opens its own app scope and disposes it after the single request; the
                // response is declared outside so it outlives the scope.
                using (var app = await _services.InitializeAsync())
                    response = await app.RecoveredSales.IndexAsync();

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // Rows are refilled through the existing collection instead of the property
                // setter, so bindings keep the same instance and TotalPaid must be set on the next
                // line.
                RecoveredSaleRows.Replace(response.Model);

                // For example, rows paying 100 and 50.5 give a TotalPaid of 150.5.
                TotalPaid = RecoveredSaleRows.Sum(c => c.PaidValue);
            }
            catch (Exception ex)
            {
                // No context object is logged here, unlike the detail fetch, which logs the
                // selected sale.
                _services.LogError("RecoveredSales / IndexViewModel / LoadAsync ", null, ex);
            }
        }

        private async Task SearchAsync()
        {
            // When DateTimeHelper.CompareDate returns true for the chosen dates, a message is
            // shown and no request is sent.
            if (DateTimeHelper.CompareDate(StartDate, EndDate))
            {
                _services.DisplayMessage(Messages.StartDateMustGreatherThanEndDate);
                return;
            }

            // Invoice numbers are sent as they are, including zero, and the department comes from
            // the filter's effective id together with its sub-department flag.
            FilterModel model = new()
            {
                RecoveredSalesInvoiceNumber = RecoveredSalesInvoiceNumber,
                SalesInvoiceNumber = SalesInvoiceNumber,
                StartDate = StartDate,
                EndDate = EndDate,
                DepartmentId = DepartmentFilter.GetEffectiveDepartmentId()
                    ,
                IncludeSubDepartments = DepartmentFilter.IncludeSubDepartments
            };

            try
            {
                Core.Shared.Response<IEnumerable<OutputModel>> response;
                using (var app = await _services.InitializeAsync())
                    response = await app.RecoveredSales.IndexAsync(model);

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // An empty result shows a message and clears both the rows and the total, so
                // results from an earlier search do not stay on screen.
                if (response.Model.Count() == 0)
                {
                    _services.DisplayMessage(Messages.NoResultFound);
                    Clear();
                    return;
                }

                RecoveredSaleRows.Replace(response.Model);

                TotalPaid = RecoveredSaleRows.Sum(c => c.PaidValue);
            }
            catch (Exception ex)
            {
                _services.LogError("RecoveredSales / IndexViewModel / SearchAsync ", null, ex);
            }
        }


        private async Task OnSelectedRecoveredSaleChange()
        {
            try
            {
                Core.Shared.Response<IEnumerable<OutputDetailModel>> response;
                using (var app = await _services.InitializeAsync())
                    response = await app.RecoveredSales.GetRecoveredSaleDetailAsync(SelectedRecoveredSale.Id);

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // Only the detail rows are refilled; the list of sales and its total are left
                // unchanged.
                RecoveredDetailRows.Replace(response.Model);
            }
            catch (Exception ex)
            {
                _services.LogError("RecoveredSales / IndexViewModel / OnSelectedRecoveredSaleChange ", SelectedRecoveredSale, ex);
            }
        }

        /// <summary>
        /// Resets the list and the total but leaves RecoveredDetailRows and the current selection
        /// as they are.
        /// </summary>
        private void Clear() { RecoveredSaleRows.Clear(); TotalPaid = 0; }

        /// <summary>
        /// Resets the invoice numbers and both dates to now and then searches again, so the list
        /// matches the reset filter; the department filter is not reset.
        /// </summary>
        private async Task ClearSearchAsync()
        {
            RecoveredSalesInvoiceNumber = 0;
            SalesInvoiceNumber = 0;
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;
            await SearchAsync();
        }


        /// <summary>
        /// Decides whether both the search and clear-search commands can run.
        /// </summary>
        private bool CanView() => _currentUser.HasPermission(EnumPermission.Search);

    }

    /// <summary>
    /// One editable detail line; TotalPrice is stored on its own and is not computed here from
    /// Quantity and Price.
    /// </summary>
    public class RecoverdDetailFormRow : NotifyPropertyChanged
    {
        private decimal _quantity;
        private decimal _totalPrice;
        private Core.Shared.KeyValuePair _measureUnit;
        private decimal _price;

        public Guid SalesDetailId { get; set; }

        public Guid Id { get; set; }

        public Core.Shared.KeyValuePair Item { get; set; }

        public Core.Shared.KeyValuePair MeasureUnit
        {
            get { return _measureUnit; }
            set { _measureUnit = value; OnPropertyChange(); }
        }
        public decimal Quantity
        {
            // The getter returns TrimDecimal of the stored value, while the setter stores the
            // value exactly as given.
            get { return _quantity.TrimDecimal(); }
            set
            {
                _quantity = value;
                OnPropertyChange();
            }
        }
        public decimal Price
        {
            get { return _price; }
            set { _price = value; OnPropertyChange();}
        }

        public decimal TotalPrice
        {
            get { return _totalPrice; }
            set
            {
                _totalPrice = value;
                OnPropertyChange();
            }
        }
        /// <summary>
        /// Starts as an empty HashSet, so the set can be enumerated before any units are assigned.
        /// </summary>
        public IEnumerable<Core.Models.ItemComponent.Item.ItemUnitsModel> MeasureUnites { get; set; } = new HashSet<Core.Models.ItemComponent.Item.ItemUnitsModel>();
    }
}
