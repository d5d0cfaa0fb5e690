/*
 * Drives a WPF form that returns items from an earlier sales invoice. It either creates a new
 * return record or, when built with an id, edits a saved one. The user searches invoices
 * (GetSalesAsync) and picks one, so its lines load into a master list and a filterable grid
 * (GetSalesDetailAsync). Lines then move into RecoveredDetailRows by selection, by barcode or by
 * transferring them all. Adds from a line or barcode, and every quantity or package change, are
 * checked in pieces against the quantity sold, after which Total and possibly PaidValue are
 * recomputed. Saving goes through SafeSaveAsync, which carries IdempotentId so a request made
 * before the next ClearAsync renews that token is dropped; in edit mode, deleted saved rows travel
 * separately as RecoveredRemovedDetailRows.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using InputModel = IxdaLor.ERP.Core.Models.RecoveredSales.InputModel;
using EditModel = IxdaLor.ERP.Core.Models.RecoveredSales.EditModel;
using PreloadModel = IxdaLor.ERP.Core.Models.RecoveredSales.PreloadModel;
using OutputModel = IxdaLor.ERP.Core.Models.SalesInvoice.OutputModel;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.RecoveredSales;
using IxdaLor.ERP.Wpf.Extentions.SalesInvoices;
using IxdaLor.ERP.Wpf.Helpers.Numeric;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.RecoveredSales.Report;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
using System.Collections.ObjectModel;
using System.Windows;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.RecoveredSales;

public class FormViewModel : NotifyPropertyChanged
{
    #region @@-Initialization

    /// <summary>
    /// Built per window; every server call opens a scope through it, and it also handles session
    /// checks, messages, confirmations and error logging.
    /// </summary>
    private readonly ERPServices _services;
    /// <summary>
    /// Shared current user; supplies the permission checks behind the commands and the UserId
    /// written into each saved model.
    /// </summary>
    public readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

    /// <summary>
    /// Raised only after OnNewQuantityChange accepts a new quantity. The empty default handler lets
    /// it be invoked with no subscribers and no null check.
    /// </summary>
    public event Action SuccessChangeQuantity = () => { };
    /// <summary>
    /// Raised when the product search mode changes and at the end of a full clear.
    /// </summary>
    public event Action SearchItemChange = () => { };
    /// <summary>
    /// Raised after rows are added to or removed from RecoveredDetailRows through selection,
    /// transfer or deletion.
    /// </summary>
    public event Action LocalSearchItemChange = () => { };

    /// <summary>
    /// Create-mode constructor. Id stays Guid.Empty, which SafeSaveAsync reads as "create", and
    /// EditCommand is not assigned here.
    /// </summary>
    public FormViewModel(IWindow window)
    {
        _services = new ERPServices(window);
        // Searching is gated by the create permission, not by a separate search permission.
        SearchCommand = new RelayCommand(GetSalesAsync, CanCreate);
        CreateCommand = new RelayCommand(SafeSaveAsync, CanCreate);
        TransfareItemsCommand = new RelayCommand(TransfareAllItemsAsync, () => true);
        RemoveSelectedRecoveredCommand = new RelayCommand(RemoveSelectedRecoveredAsync, CanRemoveSelectedRecovered);
        ClearCommand = new RelayCommand(ClearAllAsync, () => true);
        // Token for the first save; ClearAsync replaces it, so each cleared form gets a new one.
        IdempotentId = Guid.NewGuid();
    }

    /// <summary>
    /// Edit-mode constructor. A non-empty Id makes SafeSaveAsync route to EditAsync, so
    /// CreateCommand and EditCommand both perform an edit here; only their permission checks
    /// differ.
    /// </summary>
    public FormViewModel(IWindow window, Guid id)
    {
        _services = new ERPServices(window);
        SearchCommand = new RelayCommand(GetSalesAsync, CanCreate);
        CreateCommand = new RelayCommand(SafeSaveAsync, CanCreate);
        EditCommand = new RelayCommand(SafeSaveAsync, CanEdit);
        TransfareItemsCommand = new RelayCommand(TransfareAllItemsAsync, () => true);
        RemoveSelectedRecoveredCommand = new RelayCommand(RemoveSelectedRecoveredAsync, CanRemoveSelectedRecovered);
        ClearCommand = new RelayCommand(ClearAllAsync, () => true);
        IdempotentId = Guid.NewGuid();
        Id = id;
    }

    public RelayCommand SearchCommand { get; }
    public RelayCommand CreateCommand { get; }
    public RelayCommand EditCommand { get; }
    public RelayCommand TransfareItemsCommand { get; }
    public RelayCommand RemoveSelectedRecoveredCommand { get; }
    public RelayCommand ClearCommand { get; }

    public Guid IdempotentId { get; private set; }

    /// <summary>
    /// Besides the backing field, writes the value into ERPSettingProperty.ShowRecoveredSalesItem,
    /// which is also where the field takes its initial value.
    /// </summary>
    public bool FunctionKeys
    {
        get => _functionKeys;
        set
        {
            _functionKeys = value;

            ERPSettingProperty.ShowRecoveredSalesItem = value;

            OnPropertyChange();
        }
    }

    public bool SearchSectionToggle
    {
        get => _searchSectionToggle;
        set
        {
            _searchSectionToggle = value;
            OnPropertyChange();
        }
    }

    public decimal PaidValue
    {
        get => _paidValue;
        set
        {
            _paidValue = value;
            OnPropertyChange();
        }
    }

    public bool IsPrint
    {
        get => _isPrint;
        set
        {
            _isPrint = value;
            OnPropertyChange();
        }
    }

    #endregion @@-Initialization

    #region @@-Main

    public int Number
    {
        get => _number;
        set
        {
            _number = value;
            OnPropertyChange();
        }
    }

    public DateTime Date
    {
        get => _date;
        set
        {
            _date = value;
            OnPropertyChange();
        }
    }

    public decimal Total
    {
        get => _total;
        set
        {
            _total = value;
            OnPropertyChange();
        }
    }

    public ObservableCollection<KeyValuePair> PaymentAccounts
    {
        get => _paymentAccounts;
        set
        {
            _paymentAccounts = value;
            OnPropertyChange();
        }
    }

    public KeyValuePair SelectedPaymentAccount
    {
        get => _selectedPaymentAccount;
        set
        {
            _selectedPaymentAccount = value;
            OnPropertyChange();
        }
    }
    #endregion @@-Main

    #region @@-Search

    public ObservableCollection<InvoiceGridRow> SalesInvoiceRows
    {
        get => _salesInvoiceRows;
        set
        {
            _salesInvoiceRows = value;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Choosing an invoice starts loading its lines without awaiting the load. Clearing the
    /// selection drops the loaded lines and all returned rows.
    /// </summary>
    public InvoiceGridRow SelectedSalesInvoice
    {
        get => _selectedSalesInvoice;
        set
        {
            _selectedSalesInvoice = value;
            OnPropertyChange();

            if (SelectedSalesInvoice != null)
            {
                // Not awaited; GetSalesDetailAsync catches and logs its own exceptions, and it
                // discards its response if the selection changes meanwhile.
                _ = GetSalesDetailAsync();
            }
            else
            {
                // Forgetting the last loaded invoice makes the next load reset the returned rows,
                // even when the same invoice is chosen again.
                _lastLoadedInvoiceId = Guid.Empty;
                ClearSalesDetailRows();
                _ = ClearAsync();
            }
        }
    }

    public ObservableCollection<RecoveredModel> SalesDetailRows
    {
        get => _salesDetailRows;
        set
        {
            _salesDetailRows = value;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Selecting a sale line adds it as a returned row. The guard ignores a value with the same
    /// SalesDetailId and unit key as the current one, so a repeated selection adds nothing, and
    /// null replacing null returns at once.
    /// </summary>
    public RecoveredModel SelectedSalesDetail
    {
        get => _selectedSalesDetail;
        set
        {
            if (_selectedSalesDetail?.SalesDetailId == value?.SalesDetailId &&
                _selectedSalesDetail?.MeasureUnit.Key == value?.MeasureUnit.Key)
            {
                return;
            }

            _selectedSalesDetail = value;
            OnPropertyChange();

            // Null is stored without adding anything. RemoveSelectedRecoveredAsync uses this so
            // that the same line can be selected again to re-add it.
            if (SelectedSalesDetail != null)
                OnSelectedSalesDetailChange();
        }
    }

    public ObservableCollection<RecoverdDetailFormRow> RecoveredDetailRows
    {
        get => _recoveredDetailRows;
        set
        {
            _recoveredDetailRows = value;
            OnPropertyChange();
        }
    }

    public ObservableCollection<RecoverdDetailFormRow> RecoveredRemovedDetailRows
    {
        get => _recoveredRemovedDetailRows;
        set
        {
            _recoveredRemovedDetailRows = value;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Selecting a returned row copies its quantity into the NewQuantity editor and decides whether
    /// the package-quantity editor is shown for its unit.
    /// </summary>
    public RecoverdDetailFormRow SelectedRecoveredDetail
    {
        get => _selectedRecoveredDetail;
        set
        {
            _selectedRecoveredDetail = value;
            OnPropertyChange();

            if (SelectedRecoveredDetail != null)
            {
                NewQuantity = SelectedRecoveredDetail.Quantity;
                _ = SetVisibiltyEditQuantityAsync();
            }
        }
    }

    public int SalesInvoiceNumber
    {
        get => _salesInvoiceNumber;
        set
        {
            _salesInvoiceNumber = value;
            OnPropertyChange();
        }
    }

    public decimal SalesInvoiceTotal
    {
        get => _salesInvoiceTotal;
        set
        {
            // Stored rounded to three places before it goes into the search filter; for example
            // 12.34567 becomes 12.346.
            _salesInvoiceTotal = Math.Round(value, 3);
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Non-blank text that differs from the selected item's name starts a server item search. Text
    /// equal to that name does not search again, and blank text empties the item list.
    /// </summary>
    public string SearchNameOrBarcode
    {
        get => _searchNameOrBarcode;
        set
        {
            _searchNameOrBarcode = value;
            OnPropertyChange();

            if (!string.IsNullOrWhiteSpace(SearchNameOrBarcode) && SearchNameOrBarcode != SelectedItem?.Item.Value)
            {
                _ = OnSearchNameOrBarcodeChange();
                return;
            }

            if (string.IsNullOrWhiteSpace(SearchNameOrBarcode))
            {
                ItemRows.Clear();
            }
        }
    }

    public string ItemBarcode
    {
        get => _itemBarcode;
        set
        {
            _itemBarcode = value;
            OnPropertyChange();
        }
    }

    public string ItemNameSearch
    {
        get => _itemNameSearch;
        set
        {
            _itemNameSearch = value;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Barcode mode shows the barcode box. Name mode shows the name box and empties ItemBarcode, so
    /// a leftover barcode is not sent with the next invoice search or used for auto-adding. Both
    /// branches raise SearchItemChange.
    /// </summary>
    public ProductSearch SelectedProductSearch
    {
        get => _selectedProductSearch;
        set
        {
            _selectedProductSearch = value;

            if (SelectedProductSearch == ProductSearch.ByBarcode)
            {
                CmbBarcodeVisibility = true;
                CmbNameVisibility = false;
                OnSearchItemChange();
            }
            else
            {
                CmbNameVisibility = true;
                CmbBarcodeVisibility = false;
                ItemBarcode = string.Empty;
                OnSearchItemChange();
            }
        }
    }

    public bool CmbBarcodeVisibility
    {
        get => _cmbBarcodeVisibility;
        set
        {
            _cmbBarcodeVisibility = value;
            OnPropertyChange();
        }
    }
    public bool CmbNameVisibility
    {
        get => _cmbNameVisibility;
        set
        {
            _cmbNameVisibility = value;
            OnPropertyChange();
        }
    }

    public DateTime StartDate
    {
        get => _startDate;
        set
        {
            _startDate = value;
            OnPropertyChange();
        }
    }

    public DateTime EndDate
    {
        get => _endDate;
        set
        {
            _endDate = value;
            OnPropertyChange();
        }
    }

    #endregion @@-Search

    #region @@-Local Search

    /// <summary>
    /// Filters the loaded invoice lines locally, without a server call. Text made only of digits
    /// after trimming filters by barcode, any other text filters by item name, and blank text
    /// restores the full list. For example "123" searches barcodes and "12a" searches names.
    /// </summary>
    public string LocalSearchItemName
    {
        get => _lItemName;
        set
        {
            // Assigning the current value again is ignored, so the list is not refiltered for a
            // no-op change.
            if (LocalSearchItemName != value)
            {
                _lItemName = value;
                OnPropertyChange();
                if (!string.IsNullOrWhiteSpace(LocalSearchItemName) &&
                    _localSalesDetailRows.Count > 0)
                {
                    if (LocalSearchItemName.Trim().All(c => char.IsDigit(c)))
                        SearchInSalesInvoiceByBarcode();
                    else
                        SearchInSalesInvoiceByName();
                }
                else if (string.IsNullOrWhiteSpace(LocalSearchItemName))
                {
                    // Restores the full list after any filter.
                    if (_localSalesDetailRows.Count > 0)
                    {
                        SalesDetailRows = new ObservableCollection<RecoveredModel>(_localSalesDetailRows);
                    }
                    // The drop-down is closed whether or not there were lines to restore.
                    IsLocalDropDownOpen = false;
                }
            }
        }
    }

    public bool LItemNameVisibility
    {
        get => _lItemNameVisibility;
        set
        {
            _lItemNameVisibility = value;
            OnPropertyChange();
        }
    }


    public ObservableCollection<RecoveredModel> LocalItemRows
    {
        get => _localItemRows;
        set
        {
            _localItemRows = value;
            OnPropertyChange();
        }
    }

    public RecoveredModel LocalSelectedItem
    {
        get => _localSelectedItem;
        set
        {
            _localSelectedItem = value;
            OnPropertyChange();
        }
    }

    public bool IsLocalDropDownOpen
    {
        get => _isLocalDropDownOpen;
        set
        {
            _isLocalDropDownOpen = value;
            OnPropertyChange();
        }
    }

    #endregion @@-Local Search

    #region @@-Items

    public ObservableCollection<SalesModel> ItemRows
    {
        get => _itemRows;
        set
        {
            _itemRows = value;
            OnPropertyChange();
        }
    }

    public SalesModel SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            OnPropertyChange();
        }
    }
    #endregion @@-Items

    #region @@-Accounts

    public string SearchTargetAccount
    {
        get => _searchTargetAccount;
        set
        {
            _searchTargetAccount = value;
            OnPropertyChange();
            if (!string.IsNullOrWhiteSpace(SearchTargetAccount))
            {
                _ = OnSearchTargetAccountChange();
            }
        }
    }

    public ObservableCollection<CustomerAccountModel> TargetAccounts
    {
        get => _targetAccounts;
        set
        {
            _targetAccounts = value;
            OnPropertyChange();
        }
    }

    public CustomerAccountModel SelectedTargetAccount
    {
        get => _selectedTargetAccount;
        set
        {
            _selectedTargetAccount = value;
            OnPropertyChange();
        }
    }
    #endregion @@-Accounts

    #region @@-Quantity

    public decimal NewQuantity
    {
        get => _newQuantity;
        set
        {
            _newQuantity = value;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Stored as an absolute value; entering -5 keeps 5.
    /// </summary>
    public decimal NewPrice
    {
        get => _newPrice;
        set
        {
            _newPrice = Math.Abs(value);
            OnPropertyChange();
        }
    }

    #endregion @@-Quantity

    #region @@-Windows Init

    /// <summary>
    /// Derived from whether a session is active. The setter ignores the assigned value and only
    /// raises a change notification so bindings re-read the getter.
    /// </summary>
    public bool IsWindowEnable
    {
        get => ERPSettingProperty.ActiveSessionId != Guid.Empty;
        set => OnPropertyChange();
    }

    protected virtual void OnSuccessChangeQuantity()
    {
        SuccessChangeQuantity();
    }

    protected virtual void OnSearchItemChange()
    {
        SearchItemChange();
    }

    protected virtual void OnLocalSearchItemChange()
    {
        LocalSearchItemChange();
    }

    public bool CanExcute
    {
        get => _canExcute;
        set
        {
            _canExcute = value;
            OnPropertyChange();
        }
    }

    /// <summary>
    /// Also notifies the negated property, since its getter derives from this one.
    /// </summary>
    public bool IsMeasureUnitEditQuantityVisbilty
    {
        get => _isMeasureUnitEditQuantityVisbilty;
        set
        {
            _isMeasureUnitEditQuantityVisbilty = value;
            OnPropertyChange();
            OnPropertyChange(nameof(IsNotMeasureUnitEditQuantityVisbilty));
        }
    }

    public bool IsNotMeasureUnitEditQuantityVisbilty
    {
        // Always the opposite of IsMeasureUnitEditQuantityVisbilty.
        get => !IsMeasureUnitEditQuantityVisbilty;
        set
        {
            _isNotMeasureUnitEditQuantityVisbilty = value;
            OnPropertyChange();
        }
    }

    #endregion @@-Windows Init

    #region @@-Tasks

    /// <summary>
    /// Guid.Empty for a new record; otherwise the saved return record that LoadEditAsync reads and
    /// EditAsync updates.
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Fills the header for a new return: Number from the preload's MaxNumber and the payment
    /// account list. It preselects the account whose key equals the treasury account setting,
    /// leaving the selection null when none matches. Nothing happens without an open session, and
    /// failures are logged, not thrown.
    /// </summary>
    public async Task LoadAsync()
    {
        if (!_services.IsSessionOpen())
            return;

        try
        {
            Response<PreloadModel> response;

            // The app scope is disposed before the response is used, so the UI updates below run
            // after the connection work has finished.
            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.RecoveredSales.LoadAsync();
            }
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            Number = response.Model.MaxNumber;
            PaymentAccounts = new(response.Model.PaymentAccounts);
            SelectedPaymentAccount = PaymentAccounts.
                                Where(a => a.Key == ERPSettingProperty.TreasuryAccountId).
                                FirstOrDefault();
        }
        catch (Exception e)
        {
            _services.LogError("RecoveredSales / FormViewModel / LoadAsync ", null, e);
        }
    }

    /// <summary>
    /// Loads the saved return identified by Id into the header, the returned rows and the original
    /// invoice lines. The payment account list filled by LoadAsync is extended when the saved
    /// account is not in it.
    /// </summary>
    public async Task LoadEditAsync()
    {
        if (!_services.IsSessionOpen())
            return;

        try
        {
            Response<OutputEditModel> response;
            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.RecoveredSales.LoadEditAsync(Id);
            }

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            Number = response.Model.Number;
            Date = response.Model.Date;
            Total = response.Model.Total;

            // Adding the saved account when it is absent lets First below find it.
            if (!PaymentAccounts.Any(a => a.Key == response.Model.PaymentAccount.Key))
            {
                PaymentAccounts.Add(response.Model.PaymentAccount);
            }

            SelectedPaymentAccount = PaymentAccounts.First(x => x.Key == response.Model.PaymentAccount.Key);
            PaidValue = response.Model.PaidValue;

            // The returned rows come from the saved record, and the sale lines come from the saved
            // record's invoice, so quantity checks can run against them during editing.
            RecoveredDetailRows.Replace(response.Model.RecoveredSalesDetails.ToModels());
            SalesDetailRows.Replace(response.Model.SalesDetails.ToModels());
        }
        catch (Exception e)
        {
            _services.LogError("RecoveredSales / FormViewModel / LoadEditAsync ", null, e);
        }
    }

    /// <summary>
    /// Entry point for both save commands and requires a payment account first. It captures
    /// IdempotentId at click time and hands it to SafeExcuteAsync. CreateAsync and EditAsync then
    /// compare that value with the current token and do nothing when it changed.
    /// </summary>
    private async Task SafeSaveAsync()
    {
        if (SelectedPaymentAccount == null)
        {
            _services.DisplayMessage(Messages.SelectPaymentMethod);
            return;
        }

        var idempotentId = IdempotentId;
        // A non-default Id means the form was opened for editing.
        if (Id != default)
        {
            await _services.SafeExcuteAsync(EditAsync, idempotentId);
            return;
        }
        await _services.SafeExcuteAsync(CreateAsync, idempotentId);
    }

    /// <summary>
    /// Runs its checks in a fixed order: user confirmation of the paid amount, open session, at
    /// least one returned row, then PaidValue within 0..Total. Any failed check returns early, and
    /// CanExcute is restored in finally.
    /// </summary>
    private async Task CreateAsync(Guid idempotentId)
    {
        // A token captured before the last clear no longer matches, so that request is dropped.
        if (idempotentId != IdempotentId)
            return;

        InputModel model = new();
        try
        {
            // Disables saving while the request runs; finally turns it back on even after an early
            // return or an exception.
            CanExcute = false;

            // The paid amount is shown rounded to three places, e.g. 10.12345 appears as 10.123.
            // Declining stops the save.
            if (!_services.Confirm(string.Format(Messages.ThePaidRecoveredSalesValue, decimal.Round((PaidValue * 1.000m), 3))))
                return;

            if (!_services.IsSessionOpen())
                return;

            if (RecoveredDetailRows.Count == 0)
            {
                _services.DisplayMessage(Messages.CannotSaveEmptySalesInvoice);
                return;
            }

            if (PaidValue < decimal.Zero)
            {
                _services.DisplayMessage(Messages.PaidValueShouldBeZeroOrMore);
                return;
            }

            // PaidValue may equal Total but not exceed it; for example Total 50 with PaidValue
            // 50.001 is rejected.
            if (PaidValue > Total)
            {
                _services.DisplayMessage(Messages.TotelPaidValueMustBelessThanItemTotel);
                return;
            }

            // The invoice id comes from the first loaded sale line. All lines come from one
            // GetSalesDetailAsync call for a single invoice, and RecoveredDetailRows being
            // non-empty implies lines were loaded.
            model.SalesInvoiceId = SalesDetailRows.FirstOrDefault()!.SalesInvoiceId;
            model.Number = Number;
            model.Date = Date;
            model.Total = Total;
            model.UserId = _currentUser.Id;
            model.SessionId = ERPSettingProperty.ActiveSessionId;
            model.PaymentAccountId = SelectedPaymentAccount.Key;
            model.RecoveredDetails = RecoveredDetailRows.ToModels();
            model.PaidValue = PaidValue;

            Response<int> response;
            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.RecoveredSales.CreateAsync(model);
            }

            // Shown for success and failure alike before the validity check.
            _services.DisplayMessage(response);

            if (!response.IsValid)
                return;

            if (IsPrint)
            {
                // The report window is built from this view model before the rows and totals are
                // cleared below.
                RecoveredSaleReport window = new(this);
                window.Show();
            }

            // After a successful create, the invoice number filter, sale lines and returned rows
            // are reset. ClearAsync also renews the token, and the number returned by the server
            // becomes the form's next Number.
            SalesInvoiceNumber = 0;
            ClearSalesDetailRows();
            await ClearAsync();
            Number = response.Model;
        }
        catch (Exception e)
        {
            _services.LogError("RecoveredSales / FormViewModel / CreateAsync ", model, e);
        }
        finally
        {
            CanExcute = true;
        }
    }

    /// <summary>
    /// Same pattern as CreateAsync but with no confirmation prompt. It sends the removed saved rows
    /// and the record Id, then reloads the record from the server after success.
    /// </summary>
    private async Task EditAsync(Guid idempotentId)
    {
        if (idempotentId != IdempotentId)
            return;

        EditModel model = new();
        try
        {
            CanExcute = false;

            if (!_services.IsSessionOpen())
                return;

            if (PaidValue < decimal.Zero)
            {
                _services.DisplayMessage(Messages.PaidValueShouldBeZeroOrMore);
                return;
            }

            if (PaidValue > Total)
            {
                _services.DisplayMessage(Messages.TotelPaidValueMustBelessThanItemTotel);
                return;
            }

            model.SalesInvoiceId = SalesDetailRows.FirstOrDefault()!.SalesInvoiceId;
            model.Number = Number;
            model.Date = Date;
            model.Total = Total;
            model.UserId = _currentUser.Id;
            model.SessionId = ERPSettingProperty.ActiveSessionId;
            // SafeSaveAsync has already rejected a null payment account before this runs.
            model.PaymentAccountId = SelectedPaymentAccount!.Key;
            model.RecoveredDetails = RecoveredDetailRows.ToModels();
            // Saved rows the user deleted in this session, so the server can remove them; rows
            // never saved are not tracked here.
            model.RemovedDetails = RecoveredRemovedDetailRows.ToEditModels();
            model.PaidValue = PaidValue;
            model.Id = Id;

            Response<string> response;
            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.RecoveredSales.EditAsync(model);
            }

            _services.DisplayMessage(response);
            if (!response.IsValid)
                return;

            if (IsPrint)
            {
                RecoveredSaleReport window = new(this);
                window.Show();
            }

            // The removed list is emptied before reloading because those deletions are now saved.
            // IdempotentId is kept, so a later save edits the same record again.
            RecoveredRemovedDetailRows.Clear();
            await LoadEditAsync();
        }
        catch (Exception e)
        {
            _services.LogError("RecoveredSales / FormViewModel / EditAsync ", model, e);
        }
        finally
        {
            CanExcute = true;
        }
    }

    /// <summary>
    /// Builds the invoice filter from the search fields. Barcode and name are trimmed, with null
    /// treated as empty. The account is optional and sent as Guid.Empty when none is chosen.
    /// SearchBy is always ByName whatever SelectedProductSearch holds.
    /// </summary>
    private async Task GetSalesAsync()
    {
        string barcode = ItemBarcode?.Trim() ?? string.Empty;
        string itemName = ItemNameSearch?.Trim() ?? string.Empty;

        SalesInvoiceFilterModel model = new()
        {
            SalesInvoiceNumber = SalesInvoiceNumber,
            SalesInvoiceTotal = SalesInvoiceTotal,
            AccountId = SelectedTargetAccount is not null ? SelectedTargetAccount.AccountId : Guid.Empty,
            ProductName = itemName,
            ItemBarcode = barcode,
            SearchBy = ProductSearch.ByName,
            StartDate = StartDate,
            EndDate = EndDate,
        };
        try
        {
            Response<IEnumerable<OutputModel>> response;

            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.RecoveredSales.GetSalesAsync(model);
            }
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            // No match clears the whole form, including search fields and the invoice grid, not
            // just the results.
            if (response.Model.Count() == 0)
            {
                _services.DisplayMessage(Messages.NoResultFound);
                await ClearAllAsync();
                return;
            }

            // Only a non-empty result replaces the invoice grid, and the returned rows are then
            // dropped with a new token.
            SalesInvoiceRows.Replace(response.Model.ToGrids());

            await ClearAsync(); // clear when search
        }
        catch (Exception e)
        {
            _services.LogError("RecoveredSales / FormViewModel / GetSalesAsync ", SalesInvoiceNumber, e);
        }
    }

    /// <summary>
    /// Loads the lines of the selected invoice into the master list and the displayed grid, then
    /// tries to auto-add the line matching ItemBarcode.
    /// </summary>
    private async Task GetSalesDetailAsync()
    {
        if (SelectedSalesInvoice == null) return;

        // The id is captured before awaiting so the response can be matched with the selection
        // afterwards.
        Guid invoiceId = SelectedSalesInvoice.Id;
        try
        {
            Response<IEnumerable<RecoveredModel>> response;

            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.RecoveredSales.GetSalesDetailAsync(invoiceId);
            }

            // If the user picked another invoice or cleared the selection while waiting, this
            // response is stale and is discarded. For example, choosing A then B before A answers
            // drops A's lines.
            if (SelectedSalesInvoice == null || SelectedSalesInvoice.Id != invoiceId)
                return;

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            if (response.Model.Count() == 0)
            {
                _services.DisplayMessage(Messages.NoResultFound);
                ClearSalesDetailRows();
                await ClearAsync();
                return;
            }

            // Returned rows and amounts are reset only when the lines belong to a different
            // invoice than the last load, so reloading the same invoice keeps work in progress.
            if (_lastLoadedInvoiceId != invoiceId)
            {
                RecoveredDetailRows.Clear();
                RecoveredRemovedDetailRows.Clear();
                Total = 0;
                PaidValue = 0;
            }
            // _localSalesDetailRows is the unfiltered master list that the local filters and
            // quantity checks read. LocalItemRows gets its own copy for the drop-down.
            _localSalesDetailRows = new(response.Model);
            LocalItemRows = new(_localSalesDetailRows);
            _lastLoadedInvoiceId = invoiceId;

            // The field is cleared directly instead of through LocalSearchItemName, so the
            // setter's restore logic does not run before the grid is replaced just below.
            if (!string.IsNullOrEmpty(_lItemName))
            {
                _lItemName = string.Empty;
                OnPropertyChange(nameof(LocalSearchItemName));
            }
            SalesDetailRows.Replace(_localSalesDetailRows);

            TryAddItemByBarcodeToRecoveredDetails();
        }
        catch (Exception e)
        {
            _services.LogError("RecoveredSales / FormViewModel / GetSalesDetailAsync ", SalesInvoiceNumber, e);
        }
    }

    /// <summary>
    /// Removes the selected returned row. A row with a non-empty Id came from the saved record, so
    /// it is kept in RecoveredRemovedDetailRows for EditAsync; a row added in this session is
    /// simply dropped.
    /// </summary>
    private async Task RemoveSelectedRecoveredAsync()
    {
        var index = RecoveredDetailRows.IndexOf(SelectedRecoveredDetail);
        if (SelectedRecoveredDetail.Id != Guid.Empty)
        {
            RecoveredRemovedDetailRows.Add(SelectedRecoveredDetail);
        }

        RecoveredDetailRows.Remove(SelectedRecoveredDetail);

        // Selection moves to the previous row, e.g. removing the row at index 2 selects index 1.
        // Removing index 0 selects the new first row, or null when the list is now empty.
        if (index != 0)
            SelectedRecoveredDetail = RecoveredDetailRows[index - 1];
        else
            SelectedRecoveredDetail = RecoveredDetailRows.FirstOrDefault()!;

        CalculateTotalInvoice();

        // Clearing the sale line selection lets the user pick the same line again and have it
        // re-added.
        SelectedSalesDetail = null;

        await Task.CompletedTask;

        OnLocalSearchItemChange();
    }

    /// <summary>
    /// Adds the selected sale line, in its sold unit, as a returned row. A line and unit pair
    /// already present is not added twice. The add is refused when not even one more package fits
    /// within the sold quantity counted in pieces.
    /// </summary>
    private void OnSelectedSalesDetailChange()
    {
        if (SelectedSalesDetail == null) return;

        if (RecoveredDetailRows.Any(rd => rd.SalesDetailId == SelectedSalesDetail.SalesDetailId && rd.MeasureUnit.Key == SelectedSalesDetail.MeasureUnit.Key))
            return;

        // Pieces per package of the line's sold unit; the line's MeasureUnites must contain that
        // unit. The sold quantity is then converted to pieces.
        var piceQty = SelectedSalesDetail.MeasureUnites.Where(mu => mu.Id == SelectedSalesDetail.MeasureUnit.Key).FirstOrDefault()!.PiceQuantity;
        var newRecoveredQuantity = SelectedSalesDetail.Quantity * piceQty;

        // One package of the sold unit, in pieces, is the smallest amount that can be added. For
        // example, 3 boxes of 12 sold is 36 pieces; with 30 already returned, one more box gives
        // 42 > 36 and is refused.
        decimal quantity = (piceQty * 1) * decimal.One;

        // Counts returned rows of this sale line across all units, each in pieces.
        decimal recoveredQuantity = GetRecoveredQuantityOnSelectedSalesDetailChange();

        if (quantity + recoveredQuantity > newRecoveredQuantity)
        {
            _services.DisplayMessage(Messages.NewQyantityShouldLessThanSaleQuantity);
            return;
        }

        // The new row starts with the full sold quantity and total, or, when part of this sale
        // line is already returned, with the whole units still left; quantity edits are validated
        // separately.
        var rowQuantity = recoveredQuantity == 0 ? SelectedSalesDetail.Quantity : Math.Floor((newRecoveredQuantity - recoveredQuantity) / piceQty);
        RecoveredDetailRows.Add(new()
        {
            SalesDetailId = SelectedSalesDetail.SalesDetailId,
            Item = SelectedSalesDetail.Item,
            MeasureUnit = SelectedSalesDetail.MeasureUnit,
            Price = SelectedSalesDetail.Price,
            Quantity = rowQuantity,
            TotalPrice = recoveredQuantity == 0 ? SelectedSalesDetail.TotalPrice : SelectedSalesDetail.Price * rowQuantity,
            MeasureUnites = SelectedSalesDetail.MeasureUnites,
        });

        // A row re-added after being deleted in edit mode no longer needs to be sent as removed;
        // matched by sale line.
        var removedRD = RecoveredRemovedDetailRows.FirstOrDefault(c => c.SalesDetailId == SelectedSalesDetail.SalesDetailId);
        if (removedRD != null)
        {
            RecoveredRemovedDetailRows.Remove(removedRD);
        }

        CalculateTotalInvoice();

        // Selecting the new row copies its quantity into NewQuantity and updates the package
        // editor visibility.
        SelectedRecoveredDetail = RecoveredDetailRows.Where(rd => rd.SalesDetailId == SelectedSalesDetail.SalesDetailId && rd.MeasureUnit.Key == SelectedSalesDetail.MeasureUnit.Key).
                                    FirstOrDefault()!;

        OnLocalSearchItemChange();
    }

    /// <summary>
    /// Searches items by name or barcode within the inventory of the first loaded sale line, or
    /// Guid.Empty when no lines are loaded. Results fill ItemRows.
    /// </summary>
    private async Task OnSearchNameOrBarcodeChange()
    {
        try
        {
            Response<IEnumerable<SalesModel>> response;
            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.SalesInvoices.SearchItemAsync(SearchNameOrBarcode, SalesDetailRows.FirstOrDefault()?.InventoryId ?? Guid.Empty);
            }

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
            ItemRows.Replace(response.Model);
        }
        catch (Exception e)
        {
            _services.LogError("RecoveredSalesInvoice / FormViewModel / OnSearchNameOrBarcodeChange ", SearchNameOrBarcode, e);
        }
    }

    /// <summary>
    /// Fills TargetAccounts with customer accounts matching the typed text; the chosen one becomes
    /// the optional account filter in GetSalesAsync.
    /// </summary>
    private async Task OnSearchTargetAccountChange()
    {
        try
        {
            Response<IEnumerable<CustomerAccountModel>> response;
            using (var app = await _services.InitializeAsync(false))
            {
                response = await app.SalesInvoices.SearchAccountsAsync(SearchTargetAccount);
            }

            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }
            TargetAccounts.Replace(response.Model);
        }
        catch (Exception e)
        {
            _services.LogError("RecoverSalesInvoice / FormViewModel / OnSearchTargetAccountChange ", SearchTargetAccount, e);
        }
    }

    #endregion @@-Tasks

    #region @@-Sub Types

    /// <summary>
    /// Total is the sum of the returned rows' TotalPrice. CalculatePaidValue may then normalise
    /// Total and overwrite PaidValue.
    /// </summary>
    private void CalculateTotalInvoice()
    {
        Total = RecoveredDetailRows.Sum(rd => rd.TotalPrice);
        CalculatePaidValue();
    }

    private void CalculateSelectedRecoveredTotalPrice()
    {
        // Line total from quantity and unit price, e.g. 2 × 7.5 = 15.
        SelectedRecoveredDetail.TotalPrice = SelectedRecoveredDetail.Quantity * SelectedRecoveredDetail.Price;
    }

    #endregion @@-Sub Types

    #region @@-Invoce Details

    /// <summary>
    /// Adds every sale line currently displayed (SalesDetailRows, so a local filter narrows it)
    /// that has no returned row of the same line in any unit. Each gets its full sold quantity and
    /// total. No quantity check is needed because such lines have nothing returned yet.
    /// </summary>
    private async Task TransfareAllItemsAsync()
    {
        if (SalesDetailRows.Count == 0)
        {
            _services.DisplayMessage(TranslationSource.Instance["CannotTransferInvoiceWithoutItems"]);
            return;
        }
        
        var items = SalesDetailRows.Where(sd => !RecoveredDetailRows.Any(rd => rd.SalesDetailId == sd.SalesDetailId)).Select(sd =>
        {
            return new RecoverdDetailFormRow
            {
                SalesDetailId = sd.SalesDetailId,
                Item = sd.Item,
                MeasureUnit = sd.MeasureUnit,
                Price = sd.Price,
                Quantity = (sd.Quantity),
                TotalPrice = sd.TotalPrice,
                MeasureUnites = sd.MeasureUnites
            };
        }).ToList();

        foreach (var item in items)
        {
            RecoveredDetailRows.Add(item);

            // A transferred line that was deleted in edit mode is no longer sent as removed.
            var removedRD = RecoveredRemovedDetailRows.FirstOrDefault(c => c.SalesDetailId == item.SalesDetailId);
            if (removedRD != null)
            {
                RecoveredRemovedDetailRows.Remove(removedRD);
            }
        }

        CalculateTotalInvoice();

        // The last row, usually the last one transferred, becomes selected so its quantity can be
        // edited next.
        SelectedRecoveredDetail = RecoveredDetailRows.LastOrDefault()!;

        await Task.CompletedTask;

        OnLocalSearchItemChange();
    }

    /// <summary>
    /// Applies NewQuantity to the selected returned row after checking in pieces against the sold
    /// quantity. The check subtracts what other units of the same line already return, e.g. sold 2
    /// boxes of 12 is 24 pieces and another row returns 6 single pieces. A box quantity of 2 then
    /// gives 24 + 6 = 30 &gt; 24 and is refused, while 1 gives 18 and is accepted.
    /// </summary>
    public void OnNewQuantityChange()
    {
        if (SelectedRecoveredDetail == null)
        {
            _services.DisplayMessage(Messages.SelectRecoveredItem);
            return;
        }

        if (NewQuantity <= decimal.Zero)
        {
            _services.DisplayMessage(Messages.QuantityShouldBeMoreThanZero);
            return;
        }

        // The master list is searched together with the displayed one, so the sale line is found
        // even when a local filter hides it.
        var originalSalesDetail = _localSalesDetailRows.Concat(SalesDetailRows).Where(sd => sd.SalesDetailId == SelectedRecoveredDetail.SalesDetailId).FirstOrDefault()!;
        var originalPiceQty = originalSalesDetail.MeasureUnites.Where(mu => mu.Id == originalSalesDetail.MeasureUnit.Key).FirstOrDefault()!.PiceQuantity;
        var newRecoveredQuantity = (originalSalesDetail.Quantity) * (originalPiceQty);

        var piceQty = SelectedRecoveredDetail.MeasureUnites.Where(mu => mu.Id == SelectedRecoveredDetail.MeasureUnit.Key).FirstOrDefault()!.PiceQuantity;
        // The requested quantity in pieces, using the row's current unit, which may differ from
        // the sold unit.
        var quantity = (piceQty * NewQuantity);

        decimal recoveredQuantity = GetRecoveredQuantityWithoutSelectedRow();

        if (quantity + recoveredQuantity > newRecoveredQuantity)
        {
            _services.DisplayMessage(Messages.NewQyantityShouldLessThanSaleQuantity);
            return;
        }

        // Only after the check passes are the row quantity, its total, the invoice total and
        // possibly PaidValue updated, and SuccessChangeQuantity raised.
        SelectedRecoveredDetail.Quantity = NewQuantity;
        CalculateSelectedRecoveredTotalPrice();

        CalculateTotalInvoice();
        OnSuccessChangeQuantity();
    }

    /// <summary>
    /// Switches the selected row to the first other unit its item has; with exactly two units this
    /// toggles between them. Items with a single unit are left unchanged.
    /// </summary>
    public void ChangeSelectedRecoveredDetailMeasureUnit()
    {
        if (SelectedRecoveredDetail == null)
        {
            _services.DisplayMessage(Messages.SelectRecoveredItem);
            return;
        }

        if (SelectedRecoveredDetail.MeasureUnites.Count() > 1)
        {
            var newMeasureUnit = SelectedRecoveredDetail.MeasureUnites.Where(m => m.Id != SelectedRecoveredDetail.MeasureUnit.Key).FirstOrDefault()!;
            var existingRow = RecoveredDetailRows
                .Where(rd => rd.SalesDetailId == SelectedRecoveredDetail.SalesDetailId &&
                         rd.MeasureUnit.Key == newMeasureUnit.Id).FirstOrDefault();
            // Two rows for the same line and unit are not allowed, so the existing row is selected
            // instead.
            if (existingRow != null)
            {
                _services.DisplayMessage(string.Format(TranslationSource.Instance["PackageAlreadyInReturnDetailsFormat"], newMeasureUnit.Name, SelectedRecoveredDetail.Item.Value));
                SelectedRecoveredDetail = existingRow;
                return;
            }

            var originalSalesDetail = _localSalesDetailRows.Concat(SalesDetailRows).Where(sd => sd.SalesDetailId == SelectedRecoveredDetail.SalesDetailId).FirstOrDefault()!;
            var originalPiceQty = originalSalesDetail.MeasureUnites.Where(mu => mu.Id == originalSalesDetail.MeasureUnit.Key).FirstOrDefault()!.PiceQuantity;
            var newRecoveredQuantity = (originalSalesDetail.Quantity) * (originalPiceQty);

            // The row keeps its numeric quantity in the new unit. For example 3 pieces switched to
            // a box of 12 becomes 36 pieces and is refused if only 24 were sold.
            var quantity = (newMeasureUnit.PiceQuantity * SelectedRecoveredDetail.Quantity);

            decimal recoveredQuantity = GetRecoveredQuantityWithoutSelectedRow();

            if (quantity + recoveredQuantity > newRecoveredQuantity)
            {
                _services.DisplayMessage(Messages.NewQyantityShouldLessThanSaleQuantity);
                return;
            }

            // The invoice line sold in the target unit, if any; its price is preferred below.
            var originalSD = SalesDetailRows
                .Where(sd => sd.SalesDetailId == SelectedRecoveredDetail.SalesDetailId && sd.MeasureUnit.Key == newMeasureUnit.Id)
                .FirstOrDefault();

            SelectedRecoveredDetail.MeasureUnit = new KeyValuePair
            {
                Key = newMeasureUnit.Id,
                Value = newMeasureUnit.Name,
            };
            // Uses the sold price for that package when the invoice has a line in it; otherwise
            // scales the sold unit's per-piece price by the package's piece count. Example: a box
            // of 12 sold at 60 gives 5 per piece.
            SelectedRecoveredDetail.Price = originalSD?.Price ?? (originalSalesDetail.Price / originalPiceQty * newMeasureUnit.PiceQuantity);
            CalculateSelectedRecoveredTotalPrice();

            CalculateTotalInvoice();
        }
    }

    /// <summary>
    /// Pieces already returned for the selected sale line across all its rows and units. Every
    /// row's unit must exist in its MeasureUnites.
    /// </summary>
    private decimal GetRecoveredQuantityOnSelectedSalesDetailChange()
    {
        return RecoveredDetailRows.Where(rd => rd.SalesDetailId == SelectedSalesDetail.SalesDetailId).
            Sum(rd => (rd.Quantity) * (rd.MeasureUnites.Where(mu => mu.Id == rd.MeasureUnit.Key).FirstOrDefault()!.PiceQuantity));
    }

    /// <summary>
    /// Sums the other package rows of the same sale line, multiplying each by the piece count of
    /// its own unit; falls back to 1 when that unit is missing. Callers compare the result with the
    /// sold quantity in pieces.
    /// </summary>
    private decimal GetRecoveredQuantityWithoutSelectedRow()
    {
        return RecoveredDetailRows.Where(rd => rd.SalesDetailId == SelectedRecoveredDetail.SalesDetailId && rd.MeasureUnit.Key != SelectedRecoveredDetail.MeasureUnit.Key)
            .Sum(rd => (rd.Quantity) * (rd.MeasureUnites.Where(m => m.Id == rd.MeasureUnit.Key).FirstOrDefault()?.PiceQuantity ?? 1));
    }

    #endregion @@-Invoce Details

    #region@@-Private Functions

    /// <summary>
    /// Only acts when the IsRecoveredSaleHasValue setting is on. Total is replaced with the second
    /// value NumericHelper.ToSmallCorrectDecimalNumber returns for it, and PaidValue is set to that
    /// same amount. With the setting off, PaidValue keeps the user's entry, and saving refuses it
    /// if it exceeds the new Total.
    /// </summary>
    private void CalculatePaidValue()
    {
        if (!ERPSettingProperty.IsRecoveredSaleHasValue)
            return;

        var (number, decimalQty) = NumericHelper.ToSmallCorrectDecimalNumber(Total);
        Total = decimalQty;
        PaidValue = decimalQty;
    }

    private void TryAddSearchedItemToRecoveredDetails()
    {
        if (SelectedProductSearch == ProductSearch.ByBarcode && !string.IsNullOrWhiteSpace(ItemBarcode))
        {
            var foundItem = _localSalesDetailRows
                .FirstOrDefault(s => s.MeasureUnites.Any(m => m.Barcodes.Any(v => v == ItemBarcode)));
            if (foundItem != null)
            {
                SelectedSalesDetail = foundItem;
            }
        }

        OnLocalSearchItemChange();
    }

    /// <summary>
    /// Auto-adds the invoice line that matches the barcode or name used in the invoice search,
    /// using the same piece rules as a manual selection. Nothing happens with blank ItemBarcode, no
    /// loaded lines, no match, or when that line and unit pair is already returned.
    /// </summary>
    private void TryAddItemByBarcodeToRecoveredDetails()
    {
        if (string.IsNullOrWhiteSpace(ItemBarcode) || _localSalesDetailRows.Count == 0)
            return;

        var searchValue = ItemBarcode.Trim();
        // Digits only means a barcode, matched against every barcode of every unit. Other text
        // must equal the item name exactly, ignoring case.
        bool isSearchByBarcode = searchValue.All(c => char.IsDigit(c));

        RecoveredModel? foundItem = null;
        if (isSearchByBarcode)
        {
            foundItem = _localSalesDetailRows
                .FirstOrDefault(s => s.MeasureUnites.Any(m => m.Barcodes.Any(v => v == searchValue)));
        }
        else
        {
            foundItem = _localSalesDetailRows
                .FirstOrDefault(s => s.Item.Value.Equals(searchValue, StringComparison.OrdinalIgnoreCase));
        }


        if (foundItem == null)
            return;

        if (RecoveredDetailRows.Any(rd => rd.SalesDetailId == foundItem.SalesDetailId && rd.MeasureUnit.Key == foundItem.MeasureUnit.Key))
            return;

        // Falls back to one piece per package when the line's unit is missing from its unit list.
        var piceQty = foundItem.MeasureUnites.Where(mu => mu.Id == foundItem.MeasureUnit.Key).FirstOrDefault()?.PiceQuantity ?? 1;
        var newRecoveredQuantity = (foundItem.Quantity) * (piceQty);

        decimal quantity = (piceQty * 1) * decimal.One;

        var recoveredQuantity = RecoveredDetailRows.Where(rd => rd.SalesDetailId == foundItem.SalesDetailId)
            .Sum(rd => (rd.Quantity) * (rd.MeasureUnites.Where(mu => mu.Id == rd.MeasureUnit.Key).FirstOrDefault()?.PiceQuantity ?? 1));

        if (quantity + recoveredQuantity > newRecoveredQuantity)
        {
            _services.DisplayMessage(Messages.NewQyantityShouldLessThanSaleQuantity);
            return;
        }

        // As for a selected line, only the whole units still left are added.
        var rowQuantity = recoveredQuantity == 0 ? foundItem.Quantity : Math.Floor((newRecoveredQuantity - recoveredQuantity) / piceQty);
        RecoveredDetailRows.Add(new()
        {
            SalesDetailId = foundItem.SalesDetailId,
            Item = foundItem.Item,
            MeasureUnit = foundItem.MeasureUnit,
            Price = foundItem.Price,
            Quantity = rowQuantity,
            TotalPrice = recoveredQuantity == 0 ? foundItem.TotalPrice : foundItem.Price * rowQuantity,
            MeasureUnites = foundItem.MeasureUnites,
        });

        var removedRD = RecoveredRemovedDetailRows.FirstOrDefault(c => c.SalesDetailId == foundItem.SalesDetailId);
        if (removedRD != null)
        {
            RecoveredRemovedDetailRows.Remove(removedRD);
        }

        CalculateTotalInvoice();

        SelectedRecoveredDetail = RecoveredDetailRows
            .Where(rd => rd.SalesDetailId == foundItem.SalesDetailId && rd.MeasureUnit.Key == foundItem.MeasureUnit.Key)
            .FirstOrDefault()!;
    }

    /// <summary>
    /// Filters both the grid and the drop-down list by a case-insensitive substring of the item
    /// name, e.g. "wat" matches "Water 1L". The drop-down opens only when something matched. Blank
    /// text restores both lists from the master copy.
    /// </summary>
    public void SearchInSalesInvoiceByName()
    {
        if (_localSalesDetailRows.Count == 0)
            return;

        if (!string.IsNullOrWhiteSpace(LocalSearchItemName))
        {
            var searchValue = LocalSearchItemName.Trim().ToLower();
            var list = _localSalesDetailRows
                .Where(s => s.Item.Value.ToLower().Contains(searchValue))
                .ToList();

            SalesDetailRows = new ObservableCollection<RecoveredModel>(list);
            LocalItemRows = new ObservableCollection<RecoveredModel>(list);
            IsLocalDropDownOpen = list.Count > 0;
        }
        else
        {
            if (_localSalesDetailRows.Count > 0)
            {
                SalesDetailRows = new ObservableCollection<RecoveredModel>(_localSalesDetailRows);
                LocalItemRows = new ObservableCollection<RecoveredModel>(_localSalesDetailRows);
            }
            IsLocalDropDownOpen = false;
        }
    }

    /// <summary>
    /// Keeps lines where any unit's Barcode property equals the trimmed text exactly; this reads
    /// the single Barcode value, not the Barcodes list used by auto-add. The drop-down and restore
    /// behaviour is the same as the name filter.
    /// </summary>
    public void SearchInSalesInvoiceByBarcode()
    {
        if (_localSalesDetailRows.Count == 0)
            return;

        if (!string.IsNullOrWhiteSpace(LocalSearchItemName))
        {
            var barcode = LocalSearchItemName.Trim();
            var list = _localSalesDetailRows
                .Where(s => s.MeasureUnites.Any(m => m.Barcode == barcode))
                .ToList();

            SalesDetailRows = new ObservableCollection<RecoveredModel>(list);
            LocalItemRows = new ObservableCollection<RecoveredModel>(list);
            IsLocalDropDownOpen = list.Count > 0;
        }
        else
        {
            if (_localSalesDetailRows.Count > 0)
            {
                SalesDetailRows = new ObservableCollection<RecoveredModel>(_localSalesDetailRows);
                LocalItemRows = new ObservableCollection<RecoveredModel>(_localSalesDetailRows);
            }
            IsLocalDropDownOpen = false;
        }
    }

    #endregion @@-Private Functions

    #region @@-Private Task Functions

    /// <summary>
    /// Shows the package-quantity editor when the selected row's unit holds more than one piece,
    /// e.g. a box of 12, and the plain editor for single pieces.
    /// </summary>
    private async Task SetVisibiltyEditQuantityAsync()
    {
        if (SelectedRecoveredDetail.MeasureUnites.FirstOrDefault(d => d.Id == SelectedRecoveredDetail.MeasureUnit.Key).PiceQuantity > 1)
        {
            IsMeasureUnitEditQuantityVisbilty = true;
        }
        else
        {
            IsMeasureUnitEditQuantityVisbilty = false;
        }

        await Task.CompletedTask;
    }

    #endregion @@-Private Task Functions

    #region@@-Clear

    /// <summary>
    /// Renewing IdempotentId makes any save captured with the old token do nothing. The returned
    /// rows, removed rows, totals and shown errors are reset, but the loaded invoice lines are
    /// kept.
    /// </summary>
    private async Task ClearAsync()
    {
        IdempotentId = Guid.NewGuid();
        RecoveredDetailRows.Clear();
        RecoveredRemovedDetailRows.Clear();
        Total = decimal.Zero;
        PaidValue = decimal.Zero;
        _services.ClearErrors();
        await Task.CompletedTask;
    }

    /// <summary>
    /// Clears both the displayed lines and the master list, so local filters and quantity checks no
    /// longer find any line.
    /// </summary>
    private void ClearSalesDetailRows()
    {
        SalesDetailRows.Clear();
        _localSalesDetailRows.Clear();
    }

    /// <summary>
    /// Full reset: the invoice grid, loaded lines, search fields and local filter are cleared, then
    /// the returned rows and token through ClearAsync, and finally SearchItemChange is raised.
    /// </summary>
    private async Task ClearAllAsync()
    {
        SalesInvoiceRows.Clear();
        ClearSalesDetailRows();
        ClearSearch();
        ClearLocalSearch();
        await ClearAsync();
        OnSearchItemChange();
    }

    /// <summary>
    /// Resets the invoice search fields. SalesDetailRows becomes the master collection itself
    /// rather than a copy, so until either property is reassigned, clearing one also clears the
    /// other.
    /// </summary>
    public void ClearSearch()
    {
        SalesInvoiceNumber = 0;
        SalesInvoiceTotal = decimal.Zero;
        ItemBarcode = string.Empty;
        ItemNameSearch = string.Empty;
        SalesDetailRows = _localSalesDetailRows;
        LocalItemRows = new ObservableCollection<RecoveredModel>(_localSalesDetailRows);
    }

    public void ClearLocalSearch()
    {
        LocalSearchItemName = string.Empty;
    }

    #endregion @@-Clear

    #region @@-->

    /// <summary>
    /// Create permission also gates the search command. CanEdit is used only by EditCommand, which
    /// exists in edit mode.
    /// </summary>
    private bool CanCreate() => _currentUser.HasPermission(EnumPermission.CreateRecoveredAndAPaidSales);

    private bool CanEdit() => _currentUser.HasPermission(EnumPermission.UpdateRecoveredAndAPaidSales);

    /// <summary>
    /// Removing requires a selected returned row; RemoveSelectedRecoveredAsync relies on this.
    /// </summary>
    private bool CanRemoveSelectedRecovered()
    {
        return SelectedRecoveredDetail != null;
    }

    #endregion @@-->

    #region@@- Datafields

    private int _number;
    private DateTime _date = DateTime.Now;
    private decimal _total;
    private ObservableCollection<KeyValuePair> _paymentAccounts = new ObservableCollection<KeyValuePair>();
    private KeyValuePair _selectedPaymentAccount;
    private ObservableCollection<InvoiceGridRow> _salesInvoiceRows = new ObservableCollection<InvoiceGridRow>();
    private InvoiceGridRow _selectedSalesInvoice;
    /// <summary>
    /// Invoice whose lines were last loaded; GetSalesDetailAsync compares against it to decide
    /// whether returned rows must be reset.
    /// </summary>
    private Guid _lastLoadedInvoiceId = Guid.Empty;
    private ObservableCollection<RecoveredModel> _salesDetailRows = new ObservableCollection<RecoveredModel>();
    private RecoveredModel _selectedSalesDetail;
    private ObservableCollection<RecoverdDetailFormRow> _recoveredDetailRows = new ObservableCollection<RecoverdDetailFormRow>();
    private ObservableCollection<RecoverdDetailFormRow> _recoveredRemovedDetailRows = new ObservableCollection<RecoverdDetailFormRow>();
    /// <summary>
    /// Printing after save defaults to the PrintRecoveredSales setting.
    /// </summary>
    private bool _isPrint = ERPSettingProperty.PrintRecoveredSales;
    private int _salesInvoiceNumber;
    private bool _isMeasureUnitEditQuantityVisbilty;
    private RecoverdDetailFormRow _selectedRecoveredDetail;
    private decimal _newQuantity;
    private decimal _newPrice;
    private decimal _salesInvoiceTotal;
    private ObservableCollection<SalesModel> _itemRows = new ObservableCollection<SalesModel>();
    private string _searchNameOrBarcode;
    private SalesModel _selectedItem;
    /// <summary>
    /// Barcode mode by default, matching the barcode box shown and the name box hidden in the two
    /// fields below.
    /// </summary>
    private ProductSearch _selectedProductSearch = ProductSearch.ByBarcode;
    private decimal _paidValue;
    private bool _cmbBarcodeVisibility = true;
    private bool _cmbNameVisibility;
    private string _itemBarcode;
    private bool _isNotMeasureUnitEditQuantityVisbilty;
    /// <summary>
    /// The invoice search covers the last three days by default.
    /// </summary>
    private DateTime _startDate = DateTime.Now.AddDays(-3);
    private DateTime _endDate = DateTime.Now;
    private bool _functionKeys = ERPSettingProperty.ShowRecoveredSalesItem;
    private bool _searchSectionToggle = true;
    private string _itemNameSearch;
    private bool _lItemNameVisibility = true;
    private string? _lItemName;
    private ObservableCollection<RecoveredModel> _localItemRows = new ObservableCollection<RecoveredModel>();
    private RecoveredModel? _localSelectedItem;
    private bool _isLocalDropDownOpen;
    /// <summary>
    /// Unfiltered lines of the loaded invoice; filters, barcode auto-add and quantity checks read
    /// from it, while SalesDetailRows may hold a filtered subset.
    /// </summary>
    private ObservableCollection<RecoveredModel> _localSalesDetailRows = new ObservableCollection<RecoveredModel>();
    private string _searchTargetAccount;
    private ObservableCollection<CustomerAccountModel> _targetAccounts = new ObservableCollection<CustomerAccountModel>();
    private CustomerAccountModel _selectedTargetAccount;
    /// <summary>
    /// Starts enabled; CreateAsync and EditAsync set it to false while a request runs.
    /// </summary>
    private bool _canExcute = true;

    #endregion @@- Datafields
}
