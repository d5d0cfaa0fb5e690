/*
 * Runs the shortcomings page, which lists shortcoming records for a date range with paging, shows
 * the items of the selected record and builds a list of item names to submit as a new shortcoming.
 * SearchAsync and the PaginationState, which is handed ReloadAsync, both lead to ReloadAsync; it
 * sends From, To and the current page to the server and replaces ShortcomingRows. Selecting a row
 * starts two lookups: one for the record's items and one for its detail. Item names typed into
 * ItemSeacrchValue fetch suggestions; AddItemToList gathers normalized names in Items; CreateAsync
 * submits them under IdempotentId, which ClearAsync renews after each successful save.
 */
using System.Collections.ObjectModel;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Models.Shortcomings;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Controls.Pagination;
using IxdaLor.ERP.Wpf.Extentions.Shortcomings;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Shortcomings
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        private ObservableCollection<ShortcomingGridRow> _ShortcomingRows = new();
        
        public RelayCommand NewCommand { get; }
        public RelayCommand CreateCommand { get; }
        public RelayCommand SaveCommand { get; }
        public RelayCommand EditCommand { get; }
        public RelayCommand DeleteCommand { get; }
        public RelayCommand AddItemToListCommand { get; }
        public RelayCommand RemoveItemToListCommand { get; }
        public RelayCommand ViewShortcomingCommand { get; }
        public RelayCommand RemoveItemFromShortcomingCommand { get; }
        public RelayCommand SearchCommand { get; }
        public PaginationState Pagination { get; }

        /// <summary>
        /// Permission checks for every command predicate below go through this shared user.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private ERPServices _services;

        /// <summary>
        /// Fields hold the state behind the bindable properties; _itemRows feeds the suggestion
        /// drop-down, and _items holds the names collected for the next submission.
        /// </summary>
        private bool _isSearchEnabled = true;
        private ShortcomingGridRow? _selectedRow;
        private ProductSearch _selectedProductSearch = ProductSearch.ByBarcode;
        private string? _itemSeacrchValue;
        private string? _itemBarcode;
        private bool _cmbBarcodeVisibility = true;
        private bool _cmbNameVisibility;
        private ObservableCollection<string> _itemRows = new ObservableCollection<string>();
        private bool _isDropDown;
        private string? _itemSelectedRow;
        private string? _itemSelect;
        private ObservableCollection<string> _items = new ObservableCollection<string>();
        private ObservableCollection<ItemWithSupplierGridRow> _itemsInGroupRow = new();
        private ItemWithSupplierGridRow _itemInGroupSelect;
        private string? _displayName;
        private DateTime _from;
        private DateTime _to;
        private DateTime _date;
        /// <summary>
        /// Starts true so the first ReloadAsync is allowed to run; ReloadAsync clears it while a
        /// request is in flight.
        /// </summary>
        private bool _isAllowedToGetData = true;

        /// <summary>
        /// Builds the services for the given window and wires each command to a permission
        /// predicate: search needs the view permission, while create, add, remove and viewing a
        /// record's items need the create permission. A new idempotency key is issued here, and the
        /// date range starts at the current month.
        /// </summary>
        public IndexViewModel(IWindow window)
        {
            _services = new ERPServices(window);
            Pagination = new PaginationState(ReloadAsync);

            NewCommand = new RelayCommand(ClearAsync, () => true);
            CreateCommand = new RelayCommand(SafeCreateAsync, CanCreate);
            SearchCommand = new RelayCommand(SearchAsync, CanView);
            AddItemToListCommand = new RelayCommand(AddItemToList, CanCreate);
            RemoveItemToListCommand = new RelayCommand(RemoveItemToList, CanCreate);
            ViewShortcomingCommand = new RelayCommand(OnShortcomingRowChange, CanCreate);

            IdempotentId = Guid.NewGuid();
            GetFirstAndLastDay();
        }

        /// <summary>
        /// Key for one submission of the form. SafeCreateAsync reads it at click time, and
        /// CreateAsync only proceeds while it still matches. ClearAsync replaces it, so a key that
        /// has already been saved is not accepted again.
        /// </summary>
        public Guid IdempotentId { get; private set; }
        /// <summary>
        /// Set from the server's answer in OnRowChange; ClearAsync resets it to Guid.Empty.
        /// </summary>
        public Guid Id { get; private set; }

        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                OnPropertyChange(this, nameof(Date));
            }
        }

        public DateTime From
        {
            get => _from;
            set
            {
                _from = value;
                OnPropertyChange(this, nameof(From));
            }
        }

        public DateTime To
        {
            get => _to;
            set
            {
                _to = value;
                OnPropertyChange(this, nameof(To));
            }
        }

        public ObservableCollection<ShortcomingGridRow> ShortcomingRows
        {
            get => _ShortcomingRows;
            set
            {
                _ShortcomingRows = value;
                OnPropertyChange(this, nameof(ShortcomingRows));
            }
        }

        public ShortcomingGridRow? SelectedRow
        {
            get => _selectedRow;

            // On a non-null row, this starts the item lookup and the detail fetch without awaiting
            // either, so the setter returns before their results arrive, and then shows the row's
            // date. Setting null, as ClearAsync does, only blanks DisplayName.
            set
            {
                _selectedRow = value;
                OnPropertyChange(this, nameof(SelectedRow));

                if (SelectedRow != null)
                {
                    ViewShortcomingCommand.ExecuteAsync();
                    OnRowChange();
                    DisplayName = SelectedRow.Date.ToShortDateString();
                }
                else
                {
                    DisplayName = string.Empty;
                }
            }
        }

        public string? ItemBarcode
        {
            get => _itemBarcode;
            set
            {
                _itemBarcode = value;
                OnPropertyChange(this, nameof(ItemBarcode));
            }
        }

        public ProductSearch SelectedProductSearch
        {
            get => _selectedProductSearch;
            // Switching the search mode clears both inputs and flips the two visibility flags, so
            // only one input, by barcode or by name, is shown at a time.
            set
            {
                _selectedProductSearch = value;
                ItemSeacrchValue = null;
                ItemBarcode = null;
                if (SelectedProductSearch == ProductSearch.ByBarcode)
                {
                    CmbBarcodeVisibility = true;
                    CmbNameVisibility = false;
                }
                else
                {
                    CmbNameVisibility = true;
                    CmbBarcodeVisibility = false;
                }
            }
        }

        public bool CmbBarcodeVisibility
        {
            get => _cmbBarcodeVisibility;
            set
            {
                _cmbBarcodeVisibility = value;
                OnPropertyChange(this, nameof(CmbBarcodeVisibility));
            }
        }

        public bool CmbNameVisibility
        {
            get => _cmbNameVisibility;
            set
            {
                _cmbNameVisibility = value;
                OnPropertyChange(this, nameof(CmbNameVisibility));
            }
        }

        public ObservableCollection<string> Items
        {
            get => _items;
            set
            {
                _items = value;
                OnPropertyChange(this, nameof(Items));
            }
        }

        public string? ItemSelect
        {
            get => _itemSelect;
            set
            {
                _itemSelect = value;
                OnPropertyChange(this, nameof(ItemSelect));
            }
        }

        public ObservableCollection<ItemWithSupplierGridRow> ItemsInGroupRow
        {
            get => _itemsInGroupRow;
            set
            {
                _itemsInGroupRow = value;
                OnPropertyChange(this, nameof(ItemsInGroupRow));
            }
        }

        public ItemWithSupplierGridRow ItemInGroupSelect
        {
            get => _itemInGroupSelect;
            set
            {
                _itemInGroupSelect = value;
                OnPropertyChange(this, nameof(ItemInGroupSelect));
            }
        }

        public string? DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                OnPropertyChange(this, nameof(DisplayName));
            }
        }

        public string? ItemSeacrchValue
        {
            get => _itemSeacrchValue;
            // Acts only on a real change. Non-blank text that differs from ItemSelectedRow starts
            // a server filter without awaiting it. For example, typing "bo" while nothing is
            // picked refreshes the suggestions, while text equal to the picked suggestion does
            // not. Blank text empties the suggestions and closes the drop-down.
            set
            {
                if (ItemSeacrchValue != value)
                {
                    _itemSeacrchValue = value;
                    OnPropertyChange(this, nameof(ItemSeacrchValue));
                    if (!string.IsNullOrWhiteSpace(ItemSeacrchValue) && ItemSelectedRow != value)
                    {
                        FilterItemAsync().GetAwaiter();
                    }
                    else if (string.IsNullOrWhiteSpace(ItemSeacrchValue))
                    {
                        ItemRows.Clear();
                        IsDropDown = false;
                    }
                }
            }
        }

        public string? ItemSelectedRow
        {
            get => _itemSelectedRow;
            // Picking any suggestion closes the drop-down; setting null leaves it as it is.
            set
            {
                _itemSelectedRow = value;
                OnPropertyChange(this, nameof(ItemSelectedRow));
                if (ItemSelectedRow != null)
                {
                    IsDropDown = false;
                }
            }
        }

        public ObservableCollection<string> ItemRows
        {
            get => _itemRows;
            set
            {
                _itemRows = value;
                OnPropertyChange(this, nameof(ItemRows));
            }
        }

        public bool IsDropDown
        {
            get => _isDropDown;
            set
            {
                _isDropDown = value;
                OnPropertyChange(this, nameof(IsDropDown));
            }
        }

        public bool IsSearchEnabled
        {
            get => _isSearchEnabled;
            set
            {
                _isSearchEnabled = value;
                OnPropertyChange(this, nameof(IsSearchEnabled));
            }
        }

        /// <summary>
        /// Busy flag for ReloadAsync: it returns at once while this is false, and every exit path
        /// of a reload sets it back to true.
        /// </summary>
        public bool IsAllowedToGetData
        {
            get => _isAllowedToGetData;
            set
            {
                _isAllowedToGetData = value;
                OnPropertyChange(this, nameof(IsAllowedToGetData));
            }
        }

        /// <summary>
        /// Sets the range to the whole current month: From is day 1, and adding a month and then
        /// subtracting one day gives the month's last day, so a 30-day month yields days 1 to 30
        /// and February ends on 28 or 29. Nothing awaited here is pending, so the body finishes
        /// before the constructor goes on.
        /// </summary>
        private async void GetFirstAndLastDay()
        {
            var today = DateTime.Today;

            From = new DateTime(today.Year, today.Month, 1);

            To = From.AddMonths(1).AddDays(-1);
            await Task.CompletedTask;
        }

        public async Task LoadAsync()
        {
            try
            {
                // Unfiltered load with no date range or page. ClearAsync calls this after every
                // save and reset, so a failed load shows its message and leaves the list as it was.
                using var app = await _services.InitializeAsync(false);
                var result = await app.Shortcoming.IndexAsync();

                if (!result.IsValid)
                {
                    _services.DisplayMessage(result);
                    return;
                }

                ShortcomingRows.Replace(result.Model.Data.ToGrid());
                Pagination.UpdateTotal(result.Model.Total);
            }
            catch (Exception ex)
            {
                // Errors are only logged here; the rows keep their previous contents.
                _services.LogError("Shortcoming / LoadAsync ", null, ex);
            }
        }

        public async Task SearchAsync()
        {
            // Starts a new search on page one, so the results are not read from the page the old
            // search had reached.
            Pagination.ResetToFirstPage();
            await ReloadAsync();
        }

        /// <summary>
        /// Sends the date range and the pagination position to the server and replaces the grid
        /// rows with the page it returns.
        /// </summary>
        private async Task ReloadAsync()
        {
            if (!IsAllowedToGetData)
                return;

            var model = new FilterModel
            {
                From = From,
                To = To,
                CurrentPage = Pagination.CurrentPage,
                PageSize = Pagination.PageSize,
            };
            try
            {
                // Cleared before the request, so a second trigger, for example a page change
                // during a search, returns early instead of running in parallel.
                IsAllowedToGetData = false;

                Response<PaginationModel<OutputModel>> result;
                // The app context is disposed right after the call, before the result is applied
                // to the grid.
                using (var app = await _services.InitializeAsync(false))
                {
                    result = await app.Shortcoming.IndexAsync(model);
                }

                if (!result.IsValid)
                {
                    _services.DisplayMessage(result);
                    IsAllowedToGetData = true;
                    return;
                }

                // An empty page clears the grid and sets the total to zero, so the pager shows no
                // pages instead of a stale count.
                if (result.Model.Data.Count() < 1)
                {
                    ShortcomingRows.Clear();
                    Pagination.UpdateTotal(0);
                }
                else
                {
                    ShortcomingRows.Replace(result.Model.Data.ToGrid());
                    Pagination.UpdateTotal(result.Model.Total);
                }
                IsAllowedToGetData = true;
            }
            catch (Exception ex)
            {
                _services.LogError($"Shortcomings / IndexViewModel / SearchAsync", model, ex);
                IsAllowedToGetData = true;
            }
        }

        private async Task SafeCreateAsync()
        {
            // Captures the key now, so a later ClearAsync cannot change which key this submission
            // carries.
            var id = IdempotentId;
            await _services.SafeExcuteAsync(CreateAsync, id);
        }

        private async Task CreateAsync(Guid idempotentId)
        {
            // A stale key means this form was already saved and reset, so the call does nothing.
            if (idempotentId != IdempotentId)
                return;

            // The new shortcoming is built only from the collected item names; the date range and
            // selection play no part.
            var model = new InputModel
            {
                ShortcomingDetails = Items.ToList(),
            };

            try
            {
                using var app = await _services.InitializeAsync(false);
                var result = await app.Shortcoming.CreateAsync(model);

                _services.DisplayMessage(result);
                // On failure, Items and the key stay as they are, so the same list can be
                // submitted again.
                if (!result.IsValid)
                    return;

                // Success renews the key, clears the selection and lists, and reloads the grid.
                await ClearAsync();
            }
            catch (Exception ex)
            {
                _services.LogError($"Shortcoming / CreatAsync ", model, ex);
            }
        }

        /// <summary>
        /// Fetches the selected record to take its Id. It is async void, so its failures are caught
        /// and logged here rather than reaching the caller. An invalid answer resets the whole page
        /// through ClearAsync.
        /// </summary>
        private async void OnRowChange()
        {
            try
            {
                Response<OutputModel> result;
                using (var app = await _services.InitializeAsync(false))
                {
                    result = await app.Shortcoming.FindAsync(SelectedRow.Id);
                }

                if (!result.IsValid)
                {
                    _services.DisplayMessage(result.Message);
                    await ClearAsync();
                    return;
                }
                Id = result.Model.Id;
            }
            catch (Exception ex)
            {
                _services.LogError($"Shortcoming / OnRowChange ", SelectedRow, ex);
            }
        }

        /// <summary>
        /// Loads the selected record's items, with their suppliers, into ItemsInGroupRow. With no
        /// selection it shows a prompt, and a failed lookup resets the page.
        /// </summary>
        private async Task OnShortcomingRowChange()
        {
            try
            {
                if (SelectedRow == null)
                {
                    _services.DisplayMessage(Messages.SelectShortcoming);
                    return;
                }

                Response<List<ItemWithSupplierModel>> result;
                using (var app = await _services.InitializeAsync(false))
                {
                    result = await app.Shortcoming.GetItemsShortcomingId(SelectedRow.Id);
                }

                if (!result.IsValid)
                {
                    _services.DisplayMessage(result.Message);
                    await ClearAsync();
                    return;
                }

                ItemsInGroupRow.Replace(result.Model.ToGridRows());
            }
            catch (Exception ex)
            {
                _services.LogError($"Shortcoming / OnShortcomingRowChange ", SelectedRow, ex);
            }
        }

        /// <summary>
        /// Order matters: the key is renewed first so a pending create is rejected. Clearing
        /// SelectedRow also blanks DisplayName without starting lookups. The lists are emptied, and
        /// LoadAsync then reloads without the date range or page.
        /// </summary>
        private async Task ClearAsync()
        {
            IdempotentId = Guid.NewGuid();
            Id = default;
            SelectedRow = null;
            ItemRows.Clear();
            ItemsInGroupRow.Clear();
            Items.Clear();

            _services.ClearErrors();
            await LoadAsync();
        }

        /// <summary>
        /// Resets only the item entry controls. Setting the search text to empty runs the blank
        /// branch of its setter, which empties the suggestions and closes the drop-down.
        /// </summary>
        private async Task ClearFormAsync()
        {
            ItemSeacrchValue = string.Empty;
            ItemBarcode = string.Empty;
            ItemSelectedRow = null;
            _services.ClearErrors();
            await Task.CompletedTask;
        }

        private async Task FilterItemAsync()
        {
            try
            {
                // Clears the previous pick so the new suggestions are not taken as already chosen.
                ItemSelectedRow = null;

                using var app = await _services.InitializeAsync(false);
                var result = await app.Shortcoming.FilterItemAsync(ItemSeacrchValue);

                if (!result.IsValid)
                {
                    _services.DisplayMessage(result);
                    return;
                }

                ItemRows.Replace(result.Model);

                // The drop-down opens only when the server returned at least one match.
                if (result.Model.Count > 0)
                {
                    IsDropDown = true;
                }
                else
                {
                    IsDropDown = false;
                }
            }
            catch (Exception ex)
            {
                _services.LogError($"Shortcoming / FilterItemAsync ", null, ex);
            }
        }

        /// <summary>
        /// Adds the typed name, lower-cased and trimmed, to Items. For example, " Bolt " is stored
        /// as "bolt", and typing "BOLT" later is reported as already present because the names are
        /// compared the same way. With an empty list the loop does not run, and the name is added
        /// directly.
        /// </summary>
        private async Task AddItemToList()
        {
            if (string.IsNullOrWhiteSpace(ItemSeacrchValue))
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }

            foreach (string item in Items)
            {
                if (Items.Any(i => i == ItemSeacrchValue.ToLower().Trim()))
                {
                    _services.DisplayMessage(Messages.ItemIsExist);
                    await ClearFormAsync();
                    return;
                }
            }

            Items.Add(ItemSeacrchValue.ToLower().Trim());
            await ClearFormAsync();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Removes the name chosen in the list; the entry controls are reset either way once a name
        /// is given.
        /// </summary>
        private async Task RemoveItemToList()
        {
            if (ItemSelect == null)
            {
                _services.DisplayMessage(Messages.SelectItem);
                return;
            }

            Items.Remove(ItemSelect);
            await ClearFormAsync();
            await Task.CompletedTask;

        }

        /// <summary>
        /// Gates creating, editing the pending list and viewing a record's items.
        /// </summary>
        private bool CanCreate()
        {
            return _currentUser.HasPermission(Core.EnumPermission.ShortCommingCreate);
        }
        /// <summary>
        /// Gates searching the list.
        /// </summary>
        private bool CanView()
        {
            return _currentUser.HasPermission(Core.EnumPermission.ShortCommingView);
        }
    }
}
