/*
 * Drives the recovered purchases screen. The user sets a number, an invoice number, a date range
 * and department criteria, then runs a search that fills a master grid of recovered purchases.
 * Picking a row loads that purchase's detail lines into a second grid. Each server call opens its
 * own ERPApp through _services.InitializeAsync inside a using block, checks response.IsValid,
 * shows the response message on failure and logs any exception through _services. The department
 * filter starts loading from the constructor, and both commands are gated by the user's view
 * permission.
 */
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Extentions.RecoveredPurchaseDetails;
using IxdaLor.ERP.Wpf.Extentions.RecoveredPurchases;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Shared;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;
using CorePermission = IxdaLor.ERP.Core.EnumPermission;
using WpfHelpers = IxdaLor.ERP.Wpf.Helpers;

namespace IxdaLor.ERP.Wpf.ViewModel.RecoveredPurchases
{
    public class IndexViewModel : NotifyPropertyChanged
    {

        private IxdaLor.ERP.Wpf.IxdaLorApp.ERPServices _services;

        /// <summary>
        /// The current user's permissions gate both commands, and the same user is handed to the
        /// department filter context. It is taken from the shared WPF current user.
        /// </summary>
        private readonly IxdaLor.ERP.Application.Contracts.ICurrentUser _currentUser = WpfCurrentUser.Shared;

        private RecoveredPurchaseGridRow _recoveredPurchaseSelectedRow;
        public DepartmentFilterContext DepartmentFilter { get; }
        public RelayCommand SearchCommand { get; }
        public RelayCommand ClearSearchCommand { get; }
        private int _searchNumber;
        private int _searchPurchaseInvoiceNumber;

        private ObservableCollection<RecoveredPurchaseGridRow> _recoveredPurchaseGridRows = new ObservableCollection<RecoveredPurchaseGridRow>();
        private ObservableCollection<RecoveredPurchaseDetailGridRow> _recoveredPurchaseDetailGridRows = new ObservableCollection<RecoveredPurchaseDetailGridRow>();


        public IndexViewModel(IWindow window)
        {
            // Services are bound to the hosting window and are used for every server call, message
            // and error log in this class.
            _services = new ERPServices(window);
            DepartmentFilter = new DepartmentFilterContext(_currentUser, _services);
            // The department load is started but not awaited, so the constructor returns before it
            // finishes.
            _ = DepartmentFilter.LoadAsync();
            // Both commands share CanView as their can-execute check, so they follow the same
            // permission.
            SearchCommand = new RelayCommand(SearchAsync, CanView);
            ClearSearchCommand = new RelayCommand(ClearSearchAsync, CanView);
        }
        public ObservableCollection<RecoveredPurchaseGridRow> RecoveredPurchaseGridRows
        {
            get => _recoveredPurchaseGridRows;
            set
            {
                _recoveredPurchaseGridRows = value;
                OnPropertyChange(this, "RecoveredPurchaseGridRows");
            }
        }
        public RecoveredPurchaseGridRow RecoveredPurchaseSelectedRow
        {
            get => _recoveredPurchaseSelectedRow;
            set
            {
                _recoveredPurchaseSelectedRow = value;
                OnPropertyChange(this, "RecoveredPurchaseSelectedRow");
                // Only a non-null row starts a detail load, and that load is not awaited, so the
                // setter returns at once. Setting the selection to null leaves the detail grid as
                // it is.
                if (RecoveredPurchaseSelectedRow != null)
                {
                    _ = GetRecoveredDetailsById();
                }

            }
        }
        public ObservableCollection<RecoveredPurchaseDetailGridRow> RecoveredPurchaseDetailGridRows
        {
            get => _recoveredPurchaseDetailGridRows;
            set
            {
                _recoveredPurchaseDetailGridRows = value;
                OnPropertyChange(this, "RecoveredPurchaseDetailGridRows");
            }
        }
        public int SearchPurchaseInvoiceNumber
        {
            get => _searchPurchaseInvoiceNumber;
            set
            {
                _searchPurchaseInvoiceNumber = value;
                OnPropertyChange(this, "SearchPurchaseInvoiceNumber");
            }
        }
        public int SearchNumber
        {
            get => _searchNumber;
            set
            {
                _searchNumber = value;
                OnPropertyChange(this, "SearchNumber");
            }
        }
        /// <summary>
        /// Both date bounds start at today's date with the time at midnight. ClearSearchAsync
        /// restores these same values.
        /// </summary>
        private DateTime _searchDateFrom = DateTime.Now.Date;
        public DateTime SearchDateFrom
        {
            get => _searchDateFrom;
            set
            {
                _searchDateFrom = value;
                OnPropertyChange(this, "SearchDateFrom");
            }
        }
        private DateTime _searchDateTo = DateTime.Now.Date;
        public DateTime SearchDateTo
        {
            get => _searchDateTo;
            set
            {
                _searchDateTo = value;
                OnPropertyChange(this, "SearchDateTo");
            }
        }
        /// <summary>
        /// Loads recovered purchases with no filter, unlike SearchAsync. On an invalid response the
        /// message is shown and the grid keeps its previous rows.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                using ERPApp app = await _services.InitializeAsync(false);
                var response = await app.RecoveredPurchase.IndexAsync();
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // Refills the existing bound collection through the Replace extension instead of
                // assigning a new one, so the property setter and its notification are not used.
                RecoveredPurchaseGridRows.Replace(response.Model.ToGrid());
            }

            catch (Exception exception)
            {
                _services.LogError("RecoveredPurchases / IndexViewModel / LoadAsync ", null, exception);

            }

        }

        public async Task SearchAsync()
        {

            #region Validations 

            // When CompareDate returns true for the from/to pair, the date message is shown and no
            // request is sent.
            if (WpfHelpers.Date.DateTimeHelper.CompareDate(SearchDateFrom, SearchDateTo))
            {
                _services.DisplayMessage(Messages.StartDateMustGreatherThanEndDate);
                return;
            }
            #endregion
            // The filter is built before the try block so the catch block can log it together with
            // the exception.
            var model = new FilterModel()
            {
                Number = SearchNumber,
                PurchaseInvoiceNumber = SearchPurchaseInvoiceNumber,
                DateFrom = SearchDateFrom,
                DateTo = SearchDateTo,
                DepartmentId = DepartmentFilter.GetEffectiveDepartmentId(),
                IncludeSubDepartments = DepartmentFilter.IncludeSubDepartments
            };

            try
            {
                using ERPApp app = await _services.InitializeAsync(false);
                var response = await app.RecoveredPurchase.IndexAsync(model);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                // An empty result tells the user and clears both grids. A non-empty result
                // replaces the master rows and empties the details, which belonged to a row of the
                // previous result.
                if (response.Model.Count < 1)
                {
                    _services.DisplayMessage(Messages.NoResultFound);
                    RecoveredPurchaseGridRows.Clear();
                    RecoveredPurchaseDetailGridRows.Clear();
                    return;
                }
                RecoveredPurchaseGridRows.Replace(response.Model.ToGrid());
                ClearDetails();

            }

            catch (Exception exception)
            {
                _services.LogError("RecoveredPurchases / IndexViewModel / SearchAsync ", model, exception);

            }

        }

        /// <summary>
        /// Fetches the lines of the selected recovered purchase by its Id and replaces the detail
        /// grid with them. An invalid response shows its message and leaves the previous lines in
        /// place.
        /// </summary>
        private async Task GetRecoveredDetailsById()
        {

            if (RecoveredPurchaseSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelectRecovryPurchaseInvoic);
            }
            try
            {
                using ERPApp app = await _services.InitializeAsync(false);
                var response = await app.RecoveredPurchase.GetRecoveredPurchaseDetailsById(RecoveredPurchaseSelectedRow.Id);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                RecoveredPurchaseDetailGridRows.Replace(response.Model.ToOutputModel());
            }
            catch (Exception exception)
            {
                _services.LogError("RecoveredPurchases / GetPurchaseDetailsById ", null, exception);
            }
        }

        /// <summary>
        /// Resets both number fields to 0 and both dates to today, then runs the search through
        /// SearchCommand. The department filter is not reset.
        /// </summary>
        public async Task ClearSearchAsync()
        {
            SearchPurchaseInvoiceNumber = 0;
            SearchNumber = 0;
            SearchDateFrom = DateTime.Now.Date;
            SearchDateTo = DateTime.Now.Date;
            await SearchCommand.ExecuteAsync();
        }

        private void ClearDetails()
        {
            RecoveredPurchaseDetailGridRows.Clear();
        }

        /// <summary>
        /// Reads the permission from the current user on every check.
        /// </summary>
        private bool CanView() => _currentUser.HasPermission(CorePermission.ViewRecoveredPurchase);

    }
}
