/*
 * Backs a claims-menu screen: a grid of menus, an edit form for the selected menu's date, hour
 * window and value, the claims already in that menu, and a pending list of supplier claims to add
 * to it. Choosing a row in the grid starts two server lookups, one filling the form and one
 * filling the menu's claims, and neither is awaited. Each server call opens an app through
 * _services.InitializeAsync inside a using block, reads the response after disposal, shows its
 * message and changes local collections only when it is valid. Create, save and edit pass through
 * an IdempotentId check, and the clear methods renew that id.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ClaimsMenus;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.ClaimsMenuDetails;
using IxdaLor.ERP.Wpf.Extentions.ClaimsMenus;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Documents;
using TalroNex.MVVM.ViewModel;
using static System.Collections.Specialized.BitVector32;

namespace IxdaLor.ERP.Wpf.ViewModel.ClaimsMenus
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Every server call, message box, confirmation, error log and error reset goes through
        /// this one service object, built from the window in the constructor.
        /// </summary>
        private readonly ERPServices _services;

        #region declare variables

        private ObservableCollection<ClaimsMenusGridRow> _ClaimsMenusRows = new();
        /// <summary>
        /// Read from WpfCurrentUser.Shared when the instance is created; every permission predicate
        /// in the Security region queries it.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private ClaimsMenusGridRow _selectedRow;
        /// <summary>
        /// Pending claims built with AddClaimToList and not yet saved; SaveCommand sends them all
        /// for the menu in Id and then empties the list.
        /// </summary>
        private ObservableCollection<ClaimsMenuDetailsGridRow> _claims = new();
        private ClaimsMenuDetailsGridRow _claimSelect;
        /// <summary>
        /// Claims already stored in the selected menu, loaded by OnClaimsMenusRowChange; status,
        /// value, migration and removal commands act on its selected item.
        /// </summary>
        private ObservableCollection<ClaimsMenuDetailsGridRow> _claimInClaimsRows = new();
        private ClaimsMenuDetailsGridRow _claimInClaimsSelect;
        /// <summary>
        /// Holds the selected grid row's Number and not a name; the SelectedRow setter writes it
        /// and sets it to 0 when there is no selection.
        /// </summary>
        private int _displayName;
        private DateTime _date = DateTime.Now.Date;
        private decimal _value;
        /// <summary>
        /// Current time cut to the minute; at 14:37:52 this gives 14:37:00, and the next field
        /// gives 16:37:00.
        /// </summary>
        private DateTime _fromHour = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
        private DateTime _toHour = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0).AddHours(2);
        private ObservableCollection<KeyValuePair> _accountRows = new();
        private KeyValuePair _accountSelectedRow;
        private ClaimsMenuSupplierSearchType _selectedSearchType = ClaimsMenuSupplierSearchType.Number;
        /// <summary>
        /// The view type comes from a numeric setting cast to the enum, and GetClaimsMenusFormType
        /// reads it once in the constructor.
        /// </summary>
        private ClaimsMenuViewType _claimsMenuViewType = (ClaimsMenuViewType)ERPSettingProperty.ClaimsMenuViewType;
        private decimal _climsValue;
        private decimal _editValue;
        private int _searchNumber;
        private string _accountName;
        private string _searchValue;
        private int _searchSupplierInvoice;
        private int _rigthGridColumnSpan;
        private bool _isMaineClaimsMenusForm;
        #endregion

  

        public RelayCommand NewCommand { get; }
        public RelayCommand CreateCommand { get; }
        public RelayCommand SaveCommand { get; }
        public RelayCommand EditCommand { get; }
        public RelayCommand DeleteCommand { get; }
        public RelayCommand AddItemToListCommand { get; }
        public RelayCommand RemoveItemToListCommand { get; }
        public RelayCommand ViewClaimsMenusCommand { get; }
        public RelayCommand RemoveClaimFromClaimsMenusCommand { get; }
        public RelayCommand ChangeStatusCommand { get; }
        public RelayCommand MigrationClaimCommand { get; }
        public RelayCommand EditClaimValueCommand { get; }
        public RelayCommand SearchCommand { get; }
        public RelayCommand CleareSearchCommand { get; }

        /// <summary>
        /// Token for the create, save and edit paths: each wrapper captures it, and the worker
        /// returns early if it changed in the meantime.
        /// </summary>
        public Guid IdempotentId { get; private set; }
        /// <summary>
        /// Id of the menu loaded into the form; default means none is loaded. OnRowChange sets it,
        /// ClearAsync resets it, create refuses to run while it is set, and save and claim removal
        /// use it.
        /// </summary>
        public Guid Id { get; private set; }
        public decimal EditValue
        {
            get => _editValue;
            set { _editValue = value; OnPropertyChange(this, nameof(EditValue)); }
        }

        #region public propertes
        public decimal Value
        {
            get => _value;
            set { _value = value; OnPropertyChange(this, nameof(Value)); }
        }
        public DateTime Date
        {
            get => _date;
            set { _date = value; OnPropertyChange(this, nameof(Date)); }
        }
        public DateTime FromHour
        {
            get => _fromHour;
            set { _fromHour = value; OnPropertyChange(this, nameof(FromHour)); }
        }
        public DateTime ToHour
        {
            get => _toHour;
            set { _toHour = value; OnPropertyChange(this, nameof(ToHour)); }
        }
        public ObservableCollection<ClaimsMenusGridRow> ClaimsMenusRows
        {
            get => _ClaimsMenusRows;
            set { _ClaimsMenusRows = value; OnPropertyChange(this, nameof(ClaimsMenusRows)); }
        }
        /// <summary>
        /// Setting a non-null row starts the claims lookup through ViewClaimsMenusCommand and the
        /// form lookup through OnRowChange without awaiting either, so both can finish in any order
        /// after the setter returns. Setting null, which ClearAsync does, only sets DisplayName to
        /// 0 and leaves the form as it is.
        /// </summary>
        public ClaimsMenusGridRow SelectedRow
        {
            get => _selectedRow;
            set
            {
                _selectedRow = value;
                OnPropertyChange(this, nameof(SelectedRow));
                if (SelectedRow is not null)
                {
                    ViewClaimsMenusCommand.ExecuteAsync();
                    OnRowChange();
                    DisplayName = SelectedRow.Number;
                }
                else 
                { DisplayName = 0; }
                    

            }
        }
        public ObservableCollection<ClaimsMenuDetailsGridRow> Claims
        {
            get => _claims;
            set { _claims = value; OnPropertyChange(this, nameof(Claims)); }
        }
        public ClaimsMenuDetailsGridRow ClaimSelect
        {
            get => _claimSelect;
            set { _claimSelect = value; OnPropertyChange(this, nameof(ClaimSelect)); }
        }
        public ObservableCollection<ClaimsMenuDetailsGridRow> ClaimInClaimsRows
        {
            get => _claimInClaimsRows;
            set { _claimInClaimsRows = value; OnPropertyChange(this, nameof(ClaimInClaimsRows)); }
        }
        public ClaimsMenuDetailsGridRow ClaimInClaimsSelect
        {
            get => _claimInClaimsSelect;
            set { _claimInClaimsSelect = value; OnPropertyChange(this, nameof(ClaimInClaimsSelect)); }
        }
        public int DisplayName
        {
            get => _displayName;
            set { _displayName = value; OnPropertyChange(this, nameof(DisplayName)); }
        }
        public ClaimsMenuSupplierSearchType SelectedSearchType
        {
            get => _selectedSearchType;
            set { _selectedSearchType = value; OnPropertyChange(this, nameof(SelectedSearchType)); }
        }
        public int SearchNumber
        {
            get => _searchNumber;
            set { _searchNumber = value; OnPropertyChange(this, nameof(SearchNumber)); }
        }
        public ObservableCollection<KeyValuePair> AccountRows
        {
            get => _accountRows;
            set { _accountRows = value; OnPropertyChange(this, nameof(AccountRows)); }
        }
        /// <summary>
        /// Keeps AccountName in step with the selection: a pair gives its Value as the name, and
        /// null gives an empty string. AccountName raises its own change before this property's
        /// change is raised.
        /// </summary>
        public KeyValuePair AcountSelectedRow
        {
            get => _accountSelectedRow;
            set
            {
                _accountSelectedRow = value;
                if (_accountSelectedRow != null)
                {
                    AccountName = _accountSelectedRow.Value;
                }
                else
                {
                    AccountName = string.Empty;
                }
                OnPropertyChange(this, nameof(AcountSelectedRow));
            }
        }
        public string AccountName
        {
            get => _accountName;
            set { _accountName = value; OnPropertyChange(this, nameof(AccountName)); }
        }


        public decimal ClimsValue
        {
            get => _climsValue;
            set { _climsValue = value; OnPropertyChange(this, nameof(ClimsValue)); }
        }
        public string SearchValue
        {
            get => _searchValue;
            set { _searchValue = value; OnPropertyChange(this, nameof(SearchValue)); }
        }
        public int SearchSupplierInvoice
        {
            get => _searchSupplierInvoice;
            set { _searchSupplierInvoice = value; OnPropertyChange(this, nameof(SearchSupplierInvoice)); }
        }

        public int RigthGridColumnSpan
        {
            get => _rigthGridColumnSpan;
            set { _rigthGridColumnSpan = value; OnPropertyChange(this, nameof(RigthGridColumnSpan)); }
        }

        /// <summary>
        /// Raised with null event args after claims are saved to a menu and after a claim's value
        /// is edited.
        /// </summary>
        public event EventHandler CloseFrom = null!;


        #endregion
        #region Constructors
        /// <summary>
        /// Each command pairs an action with a permission predicate on the current user. New and
        /// clear search are always enabled.
        /// </summary>
        public IndexViewModel(IWindow window)
        {
            _services = new ERPServices(window);
            NewCommand = new RelayCommand(ClearAsync, () => true);
            CreateCommand = new RelayCommand(SafeCreateAsync, CanCreate);
            SaveCommand = new RelayCommand(SafeCreateClaimsMenusAsync, CanCreate);
            EditCommand = new RelayCommand(SafeEditAsync, CanEdit);
            EditClaimValueCommand = new RelayCommand(EditValueAsync, CanChangeValueClaim);
            DeleteCommand = new RelayCommand(DeleteAsync, CanDelete);
            AddItemToListCommand = new RelayCommand(AddClaimToList, CanCreate);
            RemoveItemToListCommand = new RelayCommand(RemoveClaimToList, CanCreate);
            RemoveClaimFromClaimsMenusCommand = new RelayCommand(RemoveItemFromClaimsMenus, CanDeleteClaim);
            ViewClaimsMenusCommand = new RelayCommand(OnClaimsMenusRowChange, CanCreate);
            ChangeStatusCommand = new RelayCommand(ChangeStatusAsync, CanChangeStatusClaim);
            MigrationClaimCommand = new RelayCommand(MigrationClaimAsync, CanMigrationClaim);
            SearchCommand = new RelayCommand(SearchAcync, CanView);
            CleareSearchCommand = new RelayCommand(CleareSearchAcync, () => true);
         
            // Starts the token for the first create, save or edit, and each later clear replaces
            // it.
            IdempotentId = Guid.NewGuid();

            // Sets the layout once from the view type loaded into the field, so later changes to
            // ClaimsMenuViewTyp do not update the flag or the column span.
            GetClaimsMenusFormType();
        }
        #endregion


        #region current form props




        public ClaimsMenuViewType ClaimsMenuViewTyp
        {
            get => _claimsMenuViewType;
            set { _claimsMenuViewType = value; OnPropertyChange(this, nameof(ClaimsMenuViewTyp)); }
        }
        public bool IsMaineClaimsMenusForm
        {
            get => _isMaineClaimsMenusForm;
            set { _isMaineClaimsMenusForm = value; OnPropertyChange(this, nameof(IsMaineClaimsMenusForm)); }
        }
        public bool IsNotMainClaimsMenusType => !IsMaineClaimsMenusForm;

        /// <summary>
        /// Main view gives the flag true and a right grid span of 2; any other view gives false and
        /// span 1. Nothing is awaited apart from a completed task, so the work finishes before the
        /// constructor returns.
        /// </summary>
        private async void GetClaimsMenusFormType()
        {
            if (ClaimsMenuViewTyp == ClaimsMenuViewType.Main)
            {
                IsMaineClaimsMenusForm = true;
                RigthGridColumnSpan = 2;
            }
            else
            {
                IsMaineClaimsMenusForm = false;
                RigthGridColumnSpan = 1;

            }
            await Task.CompletedTask;
        }

        #endregion


        #region Methods

        /// <summary>
        /// Filters by supplier number or name and by supplier invoice number, then replaces the
        /// grid contents. An invalid response shows its message and resets the form with
        /// ClearAsync, and the grid keeps its old rows.
        /// </summary>
        public async Task SearchAcync()
        {
            try
            {
                FilterModel model = new FilterModel
                {
                    SupplierNumberOrName = SearchValue,
                    SupplierInvoiceNumber = SearchSupplierInvoice
                };

                Response<List<OutputModel>> response;
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.ClaimsMenu.SearchAcync(model);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    await ClearAsync();
                    return;
                }
                // Replace swaps the contents of the existing collection rather than assigning a
                // new one.
                ClaimsMenusRows.Replace(response.Model.ToGrid());
            }

            catch (System.Exception ex)
            {
                _services.LogError("ClaimsMenus / LoadAsync ", (dynamic)null, ex);
            }

        }

        /// <summary>
        /// Loads the full menu list with the same replace-or-clear handling as SearchAcync;
        /// CleareSearchAcync calls it to drop a filter.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                Response<List<OutputModel>> response;
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.ClaimsMenu.IndexAsync();
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    await ClearAsync();
                    return;
                }
                ClaimsMenusRows.Replace(response.Model.ToGrid());
            }

            catch (System.Exception ex)
            {
                _services.LogError("ClaimsMenus / LoadAsync ", (dynamic)null, ex);
            }

        }

        /// <summary>
        /// The token is read before the call, so a run started under an older token does nothing
        /// once a clear has replaced it.
        /// </summary>
        private async Task SafeCreateAsync()
        {
            var idempotentId = IdempotentId;
            await _services.SafeExcuteAsync(CreateAsync, idempotentId);
        }
        /// <summary>
        /// Only a blank form may create: a loaded menu (Id set) is rejected first, then a date
        /// before today, then an end hour that is not after the start hour.
        /// </summary>
        private async Task CreateAsync(Guid idempotentId)
        {
            if (idempotentId != IdempotentId) return;


            // id not null cannot create 
            if (Id != default)
            {
                _services.DisplayMessage(Messages.ClearForm);
                return;
            }
            // Only the calendar day counts: yesterday at any hour is refused, and today at 00:00
            // passes.
            if (Date.Date < DateTime.Now.Date)
            {
                _services.DisplayMessage(Messages.DateMustBeGreatherThanOrEqualTodayDate);
                return;
            }

            // Full DateTime values are compared here, date part included, while only TimeOfDay of
            // each hour goes into the model.
            if (ToHour <= FromHour)
            {
                _services.DisplayMessage(Messages.ToHourMustBeLessThanFromHour);
                return;
            }

            var model = new InputModel()
            {
                Date = Date,
                FromHour = FromHour.TimeOfDay,
                ToHour = ToHour.TimeOfDay,
                Value = Value,

            };
            try
            {
                Response<OutputModel> response;
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.ClaimsMenu.CreateAsync(model);
                }
                _services.DisplayMessage(response);
                if (!response.IsValid)
                    return;
                // The server's result is added as a grid row, and ClearAsync then renews
                // IdempotentId so a repeat of this run with the old token returns early.
                ClaimsMenusRows.Add(response.Model.Grid());
                await ClearAsync();

            }
            catch (Exception ex)
            {
                _services.LogError("ClaimsMenus / CreatAsync ", model, ex);
            }
        }

        private async Task SafeCreateClaimsMenusAsync()
        {
            var idempotentId = IdempotentId;
            await _services.SafeExcuteAsync(CreateClaimsMenusAsync, idempotentId);
        }
        /// <summary>
        /// Saves the pending claims to the menu in Id. It needs a loaded menu and at least one
        /// pending claim. On an invalid response the list stays as it is so it can be sent again.
        /// </summary>
        private async Task CreateClaimsMenusAsync(Guid idempotentId)
        {
            if (idempotentId != IdempotentId) return;

            if (Id == default)
            {
                _services.DisplayMessage(Messages.SelectClaimsMenus);
                return;
            }
            if (Claims.Count < 1) // list is empty
            {
                _services.DisplayMessage(Messages.CannotSaveTheListIsEmpty);
                return;
            }
            List<Core.Models.ClaimsMenuDetails.InputModel> Claim =ClaimsMenuDetailsExtention.ToInputModel(Claims);
            try
            {
                Response response;
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.ClaimsMenu.CreateClaimsMenusAsync(Claim,Id);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // close the from 
                CloseFrom?.Invoke(this,null);
                // Clearing comes after the form is told to close. It empties the pending list and
                // renews the token, so running the same save again does nothing.
                await ClearCreateClaimsMenusAsync();
            }

            catch (Exception ex)
            {
                _services.LogError("ClaimsMenus / CreateClaimsMenusAsync ", Claims, ex);
            }

        }
        private async Task ClearCreateClaimsMenusAsync()
        {
            Claims.Clear();
            IdempotentId = Guid.NewGuid();
            await Task.CompletedTask;

        }

        private async Task SafeEditAsync()
        {
            var idempotentId = IdempotentId;
            await _services.SafeExcuteAsync(EditAsync, idempotentId);
        }
        /// <summary>
        /// Edits the menu behind SelectedRow with the same date and hour checks as create, then
        /// copies the server's returned values into that row in place so the grid shows them
        /// without reloading.
        /// </summary>
        private async Task EditAsync(Guid idempotentId)
        {
            if (idempotentId != IdempotentId) return;
            if (SelectedRow is null)
            {
                _services.DisplayMessage(Messages.SelectClaimsMenus);
                return;
            }
            if (Date.Date < DateTime.Now.Date)
            {
                _services.DisplayMessage(Messages.DateMustBeGreatherThanOrEqualTodayDate);
                return;
            }

            if (ToHour <= FromHour)
            {
                _services.DisplayMessage(Messages.ToHourMustBeLessThanFromHour);
                return;
            }


            var model = new InputModel()
            {
                Date = Date,
                FromHour = FromHour.TimeOfDay,
                ToHour = ToHour.TimeOfDay,
                Value = Value

            };
            try
            {
                using (var app = await _services.InitializeAsync(false))
                {
                    var result = await app.ClaimsMenu.EditAsync(SelectedRow.Id, model);
                    _services.DisplayMessage(result);
                    if (!result.IsValid)
                        return;
                    SelectedRow.Id = result.Model.Id;
                    SelectedRow.Date = result.Model.Date;
                    SelectedRow.FromHour = result.Model.FromHour;
                    SelectedRow.ToHour = result.Model.ToHour;
                    SelectedRow.Value = result.Model.Value;
                    // ClearAsync runs inside the using block, before the app is disposed, and sets
                    // SelectedRow to null, so the edited row is no longer selected.
                    await ClearAsync();
                }
            }
            catch (Exception ex)
            {
                _services.LogError("ClaimsMenus / EditAsync ", model, ex);
            }

        }


        /// <summary>
        /// Changes the value of the selected claim in the menu. Zero is accepted and only negatives
        /// are refused. After a valid response the form is told to close, and the local row is then
        /// rounded to three places, so 12.34567 shows as 12.346.
        /// </summary>
        public async Task EditValueAsync()
        {
            // if the selet row is null
            if (ClaimInClaimsSelect == null)
            {
                _services.DisplayMessage(Messages.SelecteSupplier);
                return;
            }

            if (EditValue < 0)
            {
                // The refusal text is the shared message followed by the translated value-field
                // label and two spaces.
                var m = Messages.MoreThanZero + (TranslationSource.Instance["ValueFieldLabelPadded"]) + "  ";
                _services.DisplayMessage(m);
                return;
            }


            try
            {
                Response response;
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.ClaimsMenu.EditValueAsync(ClaimInClaimsSelect.Id, EditValue);
                }
                _services.DisplayMessage(response);
                if (!response.IsValid)
                    return;
                CloseFrom?.Invoke(this, null);
                ClaimInClaimsSelect.Value = Decimal.Round(EditValue, 3);
            }
            catch (Exception ex)
            {
                _services.LogError("ClaimsMenus / EditValueAsync ", ClaimInClaimsSelect, ex);
            }
        }
        /// <summary>
        /// The server toggles the claim's status and returns the new value, which is copied to the
        /// row so it matches the server without reloading.
        /// </summary>
        public async Task ChangeStatusAsync()
        {
            // if the selet row is null
            if (ClaimInClaimsSelect == null)
            {
                _services.DisplayMessage(Messages.SelecteSupplier);
                return;
            }
            try
            {
                Response<bool> response;
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.ClaimsMenu.ChangeStatusAsync(ClaimInClaimsSelect.Id);
                }
                _services.DisplayMessage(response);
                if (!response.IsValid)
                    return;
                ClaimInClaimsSelect.Status = response.Model;
            }
            catch (Exception ex)
            {
                _services.LogError("ClaimsMenus / ChangeStatusAsync ", ClaimInClaimsSelect, ex);
            }
        }
        /// <summary>
        /// After confirmation the server moves the claim away from this menu, and on success the
        /// row is removed from the menu's claims grid.
        /// </summary>
        public async Task MigrationClaimAsync()
        {
            // if the selet row is null
            if (ClaimInClaimsSelect == null)
            {
                _services.DisplayMessage(Messages.SelecteSupplier);
                return;
            }
            if (!_services.Confirm(Messages.TransfareConfirm))
                return;
            try
            {
                Response response;
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.ClaimsMenu.MigrationClaimAsync(ClaimInClaimsSelect.Id);
                }
                _services.DisplayMessage(response);
                if (!response.IsValid)
                    return;
                ClaimInClaimsRows.Remove(ClaimInClaimsSelect);
            }
            catch (Exception ex)
            {
                _services.LogError("ClaimsMenus / MigrationClaimAsync ", ClaimInClaimsSelect, ex);
            }
        }
        /// <summary>
        /// Deletes the selected menu after confirmation. On success the row leaves the grid, the
        /// claims grid empties, and the form resets.
        /// </summary>
        private async Task DeleteAsync()
        {
            try
            {
                if (SelectedRow is null)
                {
                    _services.DisplayMessage(Messages.SelecteSupplier);
                    return;
                }
                if (!_services.Confirm(Core.Resources.Messages.ConfirmDelete))
                {
                    return;
                }

                Response response;
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.ClaimsMenu.DeleteAsync(SelectedRow.Id);
                }
                _services.DisplayMessage(response);
                if (!response.IsValid)
                    return;
                // The row must be removed before ClearAsync, because ClearAsync sets SelectedRow
                // to null and Remove would then find no row.
                ClaimsMenusRows.Remove(SelectedRow);
                ClaimInClaimsRows.Clear();
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("ClaimsMenus / DeleteAsync ", SelectedRow, ex);
            }
        }

        /// <summary>
        /// Loads the selected menu into the form. The row is captured before the await so the
        /// result can be compared with the selection when it arrives. An invalid response shows its
        /// message and resets the form.
        /// </summary>
        private async void OnRowChange()
        {

            try
            {
                var row = SelectedRow;
                Response<OutputModel> response;
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.ClaimsMenu.FindAsync(row.Id);
                }
                // A newer selection has started its own lookup; this result belongs to an older row.
                if (!ReferenceEquals(row, SelectedRow))
                {
                    return;
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response.Message);
                    await ClearAsync();
                    return;
                }
                Id = response.Model.Id;
                Date = response.Model.Date;
                // The hour value is turned into text and parsed with exact HH:mm:ss in the
                // invariant culture. With no date in the format the result carries today's date,
                // so 09:30:00 becomes today at 09:30. Text in any other shape throws and is logged
                // by the catch.
                FromHour = DateTime.ParseExact((response.Model.FromHour).ToString(), "HH:mm:ss", CultureInfo.InvariantCulture);
                ToHour = DateTime.ParseExact((response.Model.ToHour).ToString(), "HH:mm:ss", CultureInfo.InvariantCulture);
                Value = response.Model.Value;

            }
            catch (Exception ex)
            {
                _services.LogError("ClaimsMenus / OnRowChange ", SelectedRow, ex);
            }

        }

        /// <summary>
        /// Fills the claims grid for the selected menu. An invalid response shows its message and
        /// resets the whole form through ClearAsync, not only this grid.
        /// </summary>
        private async Task OnClaimsMenusRowChange()
        {
            try
            {
                if (SelectedRow is null)
                {
                    _services.DisplayMessage(Messages.SelectClaimsMenus);
                    return;
                }
                Response<List<Core.Models.ClaimsMenuDetails.OutputModel>> response;
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.ClaimsMenu.GetItemsByClaimsMenusId(SelectedRow.Id);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response.Message);
                    await ClearAsync();
                    return;
                }
                ClaimInClaimsRows.Replace(response.Model.ToGrid());
               

            }
            catch (Exception ex)
            {
                _services.LogError("ClaimsMenus / OnClaimsMenusRowChange ", SelectedRow, ex);
            }

        }

        /// <summary>
        /// Removes one claim from the loaded menu using Id and the claim's id. A refusal from the
        /// server resets the whole form. Success removes only the local row.
        /// </summary>
        private async Task RemoveItemFromClaimsMenus()
        {
            try
            {
                if (ClaimInClaimsSelect is null)
                {
                    _services.DisplayMessage(Messages.SelecteSupplier);
                    return;
                }
                if (!_services.Confirm(IxdaLor.ERP.Core.Resources.Messages.ConfirmDelete))
                {
                    return;
                }

                Response response;
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.ClaimsMenu.DeleteClaimFromClaimsMenusAsync(Id, ClaimInClaimsSelect.Id);
                }
                _services.DisplayMessage(response);
                if (!response.IsValid)
                {
                    await ClearAsync();
                    return;
                }
                ClaimInClaimsRows.Remove(ClaimInClaimsSelect);
            }
            catch (Exception ex)
            {
                _services.LogError("ClaimsMenus / RemoveItemFromClaimsMenus ", SelectedRow, ex);
            }
        }

        /// <summary>
        /// Adds a pending claim only when a supplier account is chosen and the value is above zero,
        /// so 0 and negatives are refused. The same account can be added more than once and gives
        /// separate rows. The entry fields are cleared after each add.
        /// </summary>
        private async Task AddClaimToList()
        {
            if (AcountSelectedRow == null)
            {
                _services.DisplayMessage(Messages.SelecteSupplier);
                return;
            }
            if (ClimsValue <= 0)
            {
                _services.DisplayMessage(Messages.ValueMustBeGreatherThanZero);
                return;
            }
         
            var model = new ClaimsMenuDetailsGridRow()
            {
                SupplierAccount = AcountSelectedRow,
                Value = ClimsValue
            };
            Claims.Add(model);
            await ClearFormAsync();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Looks up a supplier by the chosen search type and SearchNumber. Assigning
        /// AcountSelectedRow also sets AccountName, so a failed lookup leaves both empty.
        /// </summary>
        public async Task GetSupplierAsync()
        {
            try
            {
                using (var app = await _services.InitializeAsync(false))
                {
                    var result = await app.ClaimsMenu.GetSupplierAsync(SelectedSearchType, SearchNumber);
                    if (!result.IsValid)
                    {
                        _services.DisplayMessage(result);
                        AcountSelectedRow = null;
                        return;
                    }
                    AcountSelectedRow = result.Model;
                }
            }
            catch (Exception ex)
            {
                _services.LogError("ClaimsMenus / GetSupplierAsync ", null, ex);
            }
        }


        #endregion

        #region clear methods
        /// <summary>
        /// Resets the menu form and renews the token so pending create, save or edit runs return
        /// early. Setting SelectedRow to null also sets DisplayName to 0. The pending claims list
        /// and the menu grid are left as they are.
        /// </summary>
        private async Task ClearAsync()
        {
            IdempotentId = Guid.NewGuid();
            Id = default;
            SelectedRow = null;
            // The date is set to the current moment, time included; create and edit compare only
            // its calendar day.
            Date = DateTime.Now;
            FromHour = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
            ToHour = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0).AddHours(2);
            Value = 0;
            ClaimInClaimsRows.Clear();
            _services.ClearErrors();
           
            await Task.CompletedTask;
        }
        /// <summary>
        /// Clears only the fields used to build one pending claim and leaves the pending list
        /// intact.
        /// </summary>
        private async Task ClearFormAsync()
        {
            AcountSelectedRow = null;
            SearchNumber = 0;
            ClimsValue = 0;
            _services.ClearErrors();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Drops both search filters and reloads the full menu list.
        /// </summary>
        private async Task CleareSearchAcync()
        {
            SearchSupplierInvoice = 0;
            SearchValue=null!;
            await LoadAsync();
            _services.ClearErrors();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Removes the highlighted pending claim from the unsaved list; nothing is sent to the
        /// server.
        /// </summary>
        private async Task RemoveClaimToList()
        {
            if (ClaimSelect is null)
            {
                _services.DisplayMessage(Messages.SelecteSupplier);
                return;
            }
            Claims.Remove(ClaimSelect);
            await ClearFormAsync();
            await Task.CompletedTask;
        }

        #endregion


        #region Security
        /// <summary>
        /// Each predicate asks the current user for one permission and is the enable check for the
        /// commands built with it in the constructor.
        /// </summary>
        private bool CanCreate() => _currentUser.HasPermission(EnumPermission.ClaimsMenusCreate);
        private bool CanView() => _currentUser.HasPermission(EnumPermission.ClaimsMenusView);
        private bool CanEdit() => _currentUser.HasPermission(EnumPermission.ClaimsMenusEdit);
        private bool CanDelete() => _currentUser.HasPermission(EnumPermission.ClaimsMenusDelete);
        private bool CanChangeStatusClaim() => _currentUser.HasPermission(EnumPermission.ClaimsMenusChangeStatusClaim);
        private bool CanChangeValueClaim() => _currentUser.HasPermission(EnumPermission.ClaimsMenusChangeValueClaim);
        private bool CanDeleteClaim() => _currentUser.HasPermission(EnumPermission.ClaimsMenusDeleteClaim);
        private bool CanMigrationClaim() => _currentUser.HasPermission(EnumPermission.ClaimsMenusMigrationClaim);
        #endregion

    }
}
