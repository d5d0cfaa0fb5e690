/*
 * Backs the sales invoice list screen. It loads invoices that match the search fields and the
 * department filter, and keeps the full result in memory. It then derives the visible grid rows
 * and the three totals from that result, using the certified-state filter, the inventory filter
 * and an overridable activity filter. Selecting a row fetches that invoice's detail lines. The
 * commands for cancel, reverse, delete draft and Excel exports are each gated by a permission
 * check on the current user. Every service call opens an application scope with
 * InitializeAsync(false) inside a using block, and most calls leave that scope before touching the
 * UI collections.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.SalesInvoices;
using IxdaLor.ERP.Wpf.Helpers.Date;
using IxdaLor.ERP.Wpf.Helpers.Excel;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.SalesInvoices
{
    /// <summary>
    /// Every property setter raises OnPropertyChange with its own name so that WPF bindings
    /// refresh; some setters also re-run filtering.
    /// </summary>
    public class IndexViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        /// <summary>
        /// Shared user instance that all Can* checks and CanEditeInvoice/CanReissueInvoice ask for
        /// permissions.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        private ObservableCollection<InvoiceGridRow> _salesInvoiceRows = new ObservableCollection<InvoiceGridRow>();
        private InvoiceGridRow _selectedSalesInvoice;
        private string _targetAccountName;
        private int _number;
        private DateTime _startDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;
        private ObservableCollection<Core.Models.SalesInvoiceDetail.OutputModel> _salesDetailRows = new ObservableCollection<Core.Models.SalesInvoiceDetail.OutputModel>();
        private Core.Models.SalesInvoiceDetail.OutputModel _selectedSalesDetail;
        private CertifiedFilterMode _certifiedFilter = CertifiedFilterMode.All;
        private decimal _totalSalesInvoice;
        private decimal _totalCertifiedSalesInvoice;
        private decimal _totalDraftSalesInvoice;
        /// <summary>
        /// Holds the full result of the last successful LoadAsync. SalesInvoiceRows is only a
        /// filtered projection of it, so changing a filter never queries the server again. Before
        /// the first load it is empty, so filtering yields no rows and zero totals.
        /// </summary>
        private IEnumerable<InvoiceGridRow> _allLoadedRows = Enumerable.Empty<InvoiceGridRow>();
        private ObservableCollection<Core.Shared.KeyValuePair> _inventoryFilterOptions = new ObservableCollection<Core.Shared.KeyValuePair>();
        /// <summary>
        /// Guid.Empty means "no inventory filter" and is also the key of the "all" option built in
        /// BuildInventoryFilterOptions.
        /// </summary>
        private Guid _selectedInventoryFilterId = Guid.Empty;

        public IndexViewModel()
        {
            _services = new ERPServices();
            // Each command pairs an async action with a permission predicate. Search, clear and
            // both exports share CanView.
            SearchCommand = new RelayCommand(LoadAsync, CanView);
            CancelCommand = new RelayCommand(CancelSalesInvoiceAsync, CanCancel);
            ClearSearchCommand = new RelayCommand(ClearSearchAsync, CanView);
            ExportSalesInvoiceCommand = new RelayCommand(ExportSalesInvoiceAsync, CanView);
            ExportToPurchaseInvoiceCommand = new RelayCommand(ExportToPurchaseInvoiceAsync, CanView);
            ReverseCommand = new RelayCommand(ReverseSalesInvoiceAsync, CanReverse);
            DeleteDraftCommand = new RelayCommand(DeleteDraftAsync, CanDeleteDraft);
            // The department filter is created before its LoadAsync runs. The call is not awaited
            // here, and LoadAsync of this view model reads GetEffectiveDepartmentId only when a
            // search runs.
            DepartmentFilter = new DepartmentFilterContext(_currentUser, _services);
            DepartmentFilter.LoadAsync();
        }

        public DepartmentFilterContext DepartmentFilter { get; }

        public RelayCommand SearchCommand { get; }

        public RelayCommand CancelCommand { get; }

        public RelayCommand ClearSearchCommand { get; }

        public RelayCommand ExportSalesInvoiceCommand { get; }

        public RelayCommand ExportToPurchaseInvoiceCommand { get; }

        public RelayCommand ReverseCommand { get; }

        public RelayCommand DeleteDraftCommand { get; }

        /// <summary>
        /// Changing the mode re-filters the already loaded rows at once. It also raises
        /// CertifiedFilterIndex so that controls bound to either property stay in step.
        /// </summary>
        public CertifiedFilterMode CertifiedFilter
        {
            get => _certifiedFilter;
            set
            {
                _certifiedFilter = value;
                OnPropertyChange(nameof(CertifiedFilter));
                OnPropertyChange(nameof(CertifiedFilterIndex));
                ApplyCertifiedFilter();
            }
        }

        /// <summary>
        /// Converts to and from the enum's underlying integer, so a bound selector's item order
        /// must match the enum's numeric values.
        /// </summary>
        public int CertifiedFilterIndex
        {
            get => (int)_certifiedFilter;
            set => CertifiedFilter = (CertifiedFilterMode)value;
        }

        public ObservableCollection<Core.Shared.KeyValuePair> InventoryFilterOptions
        {
            get => _inventoryFilterOptions;
            set
            {
                _inventoryFilterOptions = value;
                OnPropertyChange(nameof(InventoryFilterOptions));
            }
        }

        /// <summary>
        /// Like CertifiedFilter, setting this only re-filters the in-memory rows and never triggers
        /// a new search.
        /// </summary>
        public Guid SelectedInventoryFilterId
        {
            get => _selectedInventoryFilterId;
            set
            {
                _selectedInventoryFilterId = value;
                OnPropertyChange(nameof(SelectedInventoryFilterId));
                ApplyCertifiedFilter();
            }
        }

        /// <summary>
        /// The three totals are written by ApplyCertifiedFilter from the rows currently visible,
        /// not from everything loaded.
        /// </summary>
        public decimal TotalSalesInvoice
        {
            get => _totalSalesInvoice;
            set
            {
                _totalSalesInvoice = value;
                OnPropertyChange(nameof(TotalSalesInvoice));
            }
        }

        public decimal TotalCertifiedSalesInvoice
        {
            get => _totalCertifiedSalesInvoice;
            set
            {
                _totalCertifiedSalesInvoice = value;
                OnPropertyChange(nameof(TotalCertifiedSalesInvoice));
            }
        }

        public decimal TotalDraftSalesInvoice
        {
            get => _totalDraftSalesInvoice;
            set
            {
                _totalDraftSalesInvoice = value;
                OnPropertyChange(nameof(TotalDraftSalesInvoice));
            }
        }

        #region Objects

        public ObservableCollection<InvoiceGridRow> SalesInvoiceRows
        {
            get => _salesInvoiceRows;
            set
            {
                _salesInvoiceRows = value;
                OnPropertyChange(nameof(SalesInvoiceRows));
            }
        }

        /// <summary>
        /// A non-null selection starts loading that invoice's detail lines. A null selection
        /// empties the detail grid.
        /// </summary>
        public InvoiceGridRow SelectedSalesInvoice
        {
            get => _selectedSalesInvoice;
            set
            {
                _selectedSalesInvoice = value;
                OnPropertyChange(nameof(SelectedSalesInvoice));
                if (SelectedSalesInvoice is not null)
                {
                    // The task is started but not awaited, so the setter returns before the
                    // details arrive. OnSelectedSalesInvoice catches and logs its own exceptions.
                    OnSelectedSalesInvoice().GetAwaiter();
                }
                else
                {
                    SalesDetailRows.Clear();
                }
            }
        }

        public ObservableCollection<Core.Models.SalesInvoiceDetail.OutputModel> SalesDetailRows
        {
            get => _salesDetailRows;
            set
            {
                _salesDetailRows = value;
                OnPropertyChange(nameof(SalesDetailRows));
            }
        }

        public Core.Models.SalesInvoiceDetail.OutputModel SelectedSalesDetail
        {
            get => _selectedSalesDetail;
            set
            {
                _selectedSalesDetail = value;
                OnPropertyChange(nameof(SelectedSalesDetail));
            }
        }

        public string TargetAccountName
        {
            get => _targetAccountName;
            set
            {
                _targetAccountName = value;
                OnPropertyChange(nameof(TargetAccountName));
            }
        }

        public int Number
        {
            get => _number;
            set
            {
                _number = value;
                OnPropertyChange(nameof(Number));
            }
        }

        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                OnPropertyChange(nameof(StartDate));
            }
        }

        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                OnPropertyChange(nameof(EndDate));
            }
        }

        /// <summary>
        /// Exposed for view bindings; these are not command predicates.
        /// </summary>
        public bool CanEditeInvoice => _currentUser.HasPermission(Core.EnumPermission.SalesInvoiceUpdate);
        public bool CanReissueInvoice => _currentUser.HasPermission(Core.EnumPermission.SalesInvoiceReissue);

        #endregion Objects


        /// <summary>
        /// Runs the search: validates the dates, builds the filter model, fetches the invoices,
        /// stores them in _allLoadedRows, rebuilds the inventory options and re-applies the
        /// filters.
        /// </summary>
        public async Task LoadAsync()
        {
            // When DateTimeHelper.CompareDate returns true, a message is shown and no request is
            // sent.
            if (DateTimeHelper.CompareDate(StartDate, EndDate))
            {
                _services.DisplayMessage(Messages.StartDateMustGreatherThanEndDate);
                return;
            }
            var model = new Core.Models.SalesInvoice.FilterModel
            {
                TargetAccountName = TargetAccountName,
                Number = Number,
                StartDate = StartDate,
                EndDate = EndDate,
                DepartmentId = DepartmentFilter.GetEffectiveDepartmentId(),
                IncludeSubDepartments = DepartmentFilter.IncludeSubDepartments
            };


            try
            {
                Response<IEnumerable<Core.Models.SalesInvoice.OutputModel>> res;
                // The scope is disposed before the response is processed; only the Response object
                // is used afterwards.
                using (var erpApp = await _services.InitializeAsync(false))
                {
                    res = await erpApp.SalesInvoices.IndexAsync(model);
                }
                // On an invalid response the message is shown, and the previous rows, totals and
                // options stay as they were.
                if (res.IsValid == false)
                {
                    _services.DisplayMessage(res);
                    return;
                }

                // ToList materializes the grid rows once, so later re-filtering does not re-run
                // ToGrids.
                _allLoadedRows = res.Model.ToGrids().ToList();
                // Detail lines are cleared because they may belong to an invoice that is no longer
                // in the list.
                SalesDetailRows.Clear();
                // Options are rebuilt before filtering because an inventory selection that no
                // longer exists is reset to Guid.Empty here, and ApplyCertifiedFilter must see
                // that reset value.
                BuildInventoryFilterOptions();
                ApplyCertifiedFilter();
            }
            catch (Exception ex)
            {
                // Failures are only logged, with the filter model as context; the grid keeps its
                // previous contents.
                _services.LogError("SalesInvoice / IndexViewModel / LoadAsync", model, ex);
            }
        }

        /// <summary>
        /// Applies the filters in order: certified mode, then inventory, then ApplyActivityFilter.
        /// It then refills SalesInvoiceRows and recomputes the totals from the result.
        /// </summary>
        protected void ApplyCertifiedFilter()
        {
            // The default arm covers All and any other enum value, leaving the rows unfiltered.
            IEnumerable<InvoiceGridRow> filtered = CertifiedFilter switch
            {
                CertifiedFilterMode.DraftsOnly   => _allLoadedRows.Where(r => !r.IsCertified),
                CertifiedFilterMode.CertifiedOnly => _allLoadedRows.Where(r =>  r.IsCertified),
                _                                 => _allLoadedRows
            };

            if (SelectedInventoryFilterId != Guid.Empty)
                filtered = filtered.Where(r => r.InventoryId == SelectedInventoryFilterId);

            filtered = ApplyActivityFilter(filtered);

            // SalesInvoiceRows is refilled in place rather than reassigned, so the collection
            // instance bound to the grid stays the same.
            SalesInvoiceRows.Replace(filtered);
            // Example: visible rows with PaidValue 100 (certified) and 40 (draft) give a total of
            // 140, certified 100 and draft 40. IsCertified and IsDraft are separate flags, so
            // certified plus draft need not equal the total.
            TotalSalesInvoice          = SalesInvoiceRows.Sum(s => s.PaidValue);
            TotalCertifiedSalesInvoice = SalesInvoiceRows.Where(s => s.IsCertified).Sum(s => s.PaidValue);
            TotalDraftSalesInvoice     = SalesInvoiceRows.Where(s => s.IsDraft).Sum(s => s.PaidValue);
        }

        /// <summary>
        /// Hook for derived view models to narrow the rows further; this base version returns them
        /// unchanged.
        /// </summary>
        protected virtual IEnumerable<InvoiceGridRow> ApplyActivityFilter(IEnumerable<InvoiceGridRow> rows) => rows;

        /// <summary>
        /// Rebuilds the inventory options from the loaded rows and keeps the previous choice only
        /// if it still appears among them.
        /// </summary>
        private void BuildInventoryFilterOptions()
        {
            var previousSelection = SelectedInventoryFilterId;
            var options = new List<Core.Shared.KeyValuePair>
            {
                new Core.Shared.KeyValuePair { Key = Guid.Empty, Value = TranslationSource.Instance["FilterAllOption"] }
            };

            // Rows without an inventory id or with a blank name are skipped. Grouping by id
            // removes duplicates, and the label comes from the first row of each group. Example:
            // rows in inventory A, A and B give the options "all", A, B, sorted by name after the
            // leading "all" entry.
            options.AddRange(_allLoadedRows
                .Where(r => r.InventoryId.HasValue && !string.IsNullOrWhiteSpace(r.InventoryName))
                .GroupBy(r => r.InventoryId!.Value)
                .Select(g => new Core.Shared.KeyValuePair
                {
                    Key = g.Key,
                    Value = g.First().InventoryName
                })
                .OrderBy(o => o.Value));

            InventoryFilterOptions.Replace(options);
            // The backing field is set directly so that the setter's ApplyCertifiedFilter does not
            // run twice, since LoadAsync calls it right after. The change notification is then
            // raised manually.
            _selectedInventoryFilterId = options.Any(o => o.Key == previousSelection) ? previousSelection : Guid.Empty;
            OnPropertyChange(nameof(SelectedInventoryFilterId));
        }

        /// <summary>
        /// Reads SelectedSalesInvoice.Id at the moment of the call, so it expects a non-null
        /// selection; the property setter only calls it in that case.
        /// </summary>
        public async Task OnSelectedSalesInvoice()
        {
            try
            {
                Response<IEnumerable<Core.Models.SalesInvoiceDetail.OutputModel>> res;
                using (var erpApp = await _services.InitializeAsync(false))
                {
                    res = await erpApp.SalesInvoices.GetDetailsByInvoiceIdAsync(SelectedSalesInvoice.Id);
                }
                if (res.IsValid == false)
                {
                    _services.DisplayMessage(res);
                    return;
                }
                // On success the detail grid is refilled in place; on failure it keeps its
                // previous lines.
                SalesDetailRows.Replace(res.Model);

            }
            catch (Exception ex)
            {
                // No context model is logged for this call.
                _services.LogError("SalesInvoice / IndexViewModel / OnSelectedSalesInvoice", null, ex);
            }
        }

        /// <summary>
        /// Cancels the selected invoice through RecoveredSales after the user confirms, passing the
        /// current active session id.
        /// </summary>
        private async Task CancelSalesInvoiceAsync()
        {
            if (SelectedSalesInvoice is null)
            {
                _services.DisplayMessage(Messages.SelectSalesInvoice);
                return;
            }

            var isConfirmed = _services.Confirm(Messages.CancelSalesInvoice);
            if (!isConfirmed)
            {
                return;
            }
            try
            {
                Response<Guid> res;
                using (var erpApp = await _services.InitializeAsync(false))
                {
                    res = await erpApp.RecoveredSales.CancelSalesInvoiceAsync(SelectedSalesInvoice.Id, ERPSettingProperty.ActiveSessionId);
                }


                // The response message is shown whether or not it is valid. The invoice grid is
                // not reloaded afterwards.
                _services.DisplayMessage(res);
                if (res.IsValid == false)
                {
                    return;
                }
                // When no session is active and the service returns a non-empty id, that id
                // becomes the active session for later calls.
                if (ERPSettingProperty.ActiveSessionId == Guid.Empty && res.Model != Guid.Empty)
                {
                    ERPSettingProperty.ActiveSessionId = res.Model;
                }
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / IndexViewModel / CancelSalesInvoiceAsync", SelectedSalesInvoice, ex);
            }
        }

        /// <summary>
        /// Asks for a target path and writes the selected invoice's detail lines to an Excel file
        /// there.
        /// </summary>
        private async Task ExportSalesInvoiceAsync()
        {
            if (SelectedSalesInvoice is null)
            {
                _services.DisplayMessage(Messages.SelectSalesInvoice);
                return;
            }
            // path selection
            var path = _services.ShowExcelPathDiloge();
            // A cancelled or empty path dialog ends the export silently.
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }

            try
            {
                Response<IEnumerable<Core.Models.SalesInvoiceDetail.SaleDetailExportModel>> res;
                using (var erpApp = await _services.InitializeAsync(false))
                {
                    res = await erpApp.SalesInvoices.GetSalesDetailsAsync(SelectedSalesInvoice.Id);
                }
                // An invalid response also ends silently, with no message and no file written.
                if (res.IsValid == false)
                {
                    return;
                }

                ExportImportExecl.CreateSalesInvoicExcel(res.Model, path);
                _services.DisplayMessage(Messages.CreateExcel);
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / IndexViewModel / ExportSalesInvoiceAsync", SelectedSalesInvoice, ex);
            }
        }

        /// <summary>
        /// Builds a purchase invoice workbook from the selected sales invoice. The workbook is
        /// written inside the application scope. An empty detail list is rejected with a message,
        /// and errors are shown to the user rather than logged.
        /// </summary>
        private async Task ExportToPurchaseInvoiceAsync()
        {
            if (SelectedSalesInvoice is null)
            {
                _services.DisplayMessage(Messages.SelectSalesInvoice);
                return;
            }
            var filePath = _services.ShowExcelPathDiloge();
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }

            try
            {
                using (var erpApp = await _services.InitializeAsync(false))
                {
                    var res = await erpApp.SalesInvoices.GetSalesDetailsAsync(SelectedSalesInvoice.Id);
                    if (res.IsValid == false)
                    {
                        _services.DisplayMessage(TranslationSource.Instance["FailedToLoadInvoiceDetails"]);
                        return;
                    }

                    var salesDetails = res.Model;
                    if (salesDetails == null || !salesDetails.Any())
                    {
                        _services.DisplayMessage(TranslationSource.Instance["NoInvoiceDetailsToExport"]);
                        return;
                    }

                    ExportImportExecl.CreatePurchaseInvoiceFromSalesInvoiceWithDetails(
                        salesDetails,
                        filePath,
                        SelectedSalesInvoice.TargetAccountName ?? "",
                        SelectedSalesInvoice.Number.ToString(),
                        SelectedSalesInvoice.Date);

                    _services.DisplayMessage(string.Format(TranslationSource.Instance["PurchaseInvoiceExportedFormat"], filePath));
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown; nothing is logged here.
                _services.DisplayMessage(string.Format(TranslationSource.Instance["PurchaseInvoiceExportErrorFormat"], ex.Message));
            }
        }

        /// <summary>
        /// Performs the same cancel as CancelSalesInvoiceAsync, but without a confirmation prompt
        /// or a success message. It returns true only for a valid response, so the caller decides
        /// what opens next.
        /// </summary>
        public async Task<bool> CancelAndOpenSalesInvoice()
        {
            if (SelectedSalesInvoice is null)
            {
                _services.DisplayMessage(Messages.SelectSalesInvoice);
                return false;
            }
            try
            {
                Response<Guid> res;
                using (var erpApp = await _services.InitializeAsync(false))
                {
                    res = await erpApp.RecoveredSales.CancelSalesInvoiceAsync(SelectedSalesInvoice.Id, ERPSettingProperty.ActiveSessionId);
                }

                if (res.IsValid == false)
                {
                    _services.DisplayMessage(res);
                    return false;
                }
                if (ERPSettingProperty.ActiveSessionId == Guid.Empty && res.Model != Guid.Empty)
                {
                    ERPSettingProperty.ActiveSessionId = res.Model;
                }
                return true;
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / IndexViewModel / CancelAndOpenSalesInvoice", SelectedSalesInvoice, ex);
                return false;
            }
        }
        /// <summary>
        /// Resets the number, the account name and both dates to the current time, then reloads.
        /// The certified, inventory and department filters are left unchanged.
        /// </summary>
        private async Task ClearSearchAsync()
        {
            Number = 0;
            TargetAccountName = null;
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;
            await LoadAsync();
        }

        private bool CanView() => _currentUser.HasPermission(Core.EnumPermission.SalesInvoiceRead);
        /// <summary>
        /// Cancel and delete-draft both require the SalesInvoiceRefund permission.
        /// </summary>
        private bool CanCancel() => _currentUser.HasPermission(Core.EnumPermission.SalesInvoiceRefund);
        /// <summary>
        /// Reverse is enabled only for a selected invoice that is neither reversed nor has returns;
        /// the method body checks the same conditions again with specific messages.
        /// </summary>
        private bool CanReverse() => _currentUser.HasPermission(Core.EnumPermission.SalesInvoiceReverse)
                                     && SelectedSalesInvoice is not null
                                     && !SelectedSalesInvoice.IsReversed
                                     && !SelectedSalesInvoice.HasRecovered;
        private bool CanDeleteDraft() => _currentUser.HasPermission(Core.EnumPermission.SalesInvoiceRefund)
                                         && SelectedSalesInvoice is not null
                                         && SelectedSalesInvoice.IsDraft;

        /// <summary>
        /// Permanently deletes the selected invoice after confirmation. The body checks
        /// IsCertified, while the command predicate checks IsDraft.
        /// </summary>
        private async Task DeleteDraftAsync()
        {
            if (SelectedSalesInvoice is null)
            {
                _services.DisplayMessage(Messages.SelectSalesInvoice);
                return;
            }

            if (SelectedSalesInvoice.IsCertified)
            {
                _services.DisplayMessage(TranslationSource.Instance["CannotDeleteApprovedInvoice"]);
                return;
            }

            if (!_services.Confirm(TranslationSource.Instance["ConfirmDeleteDraftPermanently"]))
            {
                return;
            }

            try
            {
                Response res;
                using (var erpApp = await _services.InitializeAsync(false))
                {
                    res = await erpApp.SalesInvoices.DeleteDraftAsync(SelectedSalesInvoice.Id);
                }
                _services.DisplayMessage(res);
                if (res.IsValid)
                {
                    // The list is reloaded only after a successful delete so that the removed
                    // draft disappears; the reload also clears the detail grid.
                    await LoadAsync();
                }
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / IndexViewModel / DeleteDraftAsync", SelectedSalesInvoice, ex);
            }
        }

        /// <summary>
        /// Reverses the selected invoice after the same checks as CanReverse plus a confirmation
        /// prompt, then reloads the list on success.
        /// </summary>
        private async Task ReverseSalesInvoiceAsync()
        {
            if (SelectedSalesInvoice is null)
            {
                _services.DisplayMessage(Messages.SelectSalesInvoice);
                return;
            }

            if (SelectedSalesInvoice.IsReversed)
            {
                _services.DisplayMessage(TranslationSource.Instance["SalesInvoiceAlreadyCancelled"]);
                return;
            }

            if (SelectedSalesInvoice.HasRecovered)
            {
                _services.DisplayMessage(TranslationSource.Instance["CannotCancelInvoiceWithReturns"]);
                return;
            }

            if (!_services.Confirm(TranslationSource.Instance["ConfirmCancelSalesInvoice"]))
            {
                return;
            }

            try
            {
                Response res;
                using (var erpApp = await _services.InitializeAsync(false))
                {
                    // The invoice is identified by its Number here, whereas the other calls use
                    // its Id.
                    res = await erpApp.SalesInvoices.ReverseAsync(SelectedSalesInvoice.Number);
                }
                _services.DisplayMessage(res);
                if (res.IsValid)
                {
                    await LoadAsync();
                }
            }
            catch (Exception ex)
            {
                // The failure is both logged and shown to the user, unlike most handlers in this
                // class, which only log.
                _services.LogError("SalesInvoice / IndexViewModel / ReverseSalesInvoiceAsync", SelectedSalesInvoice, ex);
                _services.DisplayMessage(string.Format(TranslationSource.Instance["InvoiceCancelErrorFormat"], ex.Message));
            }
        }

    }
}
