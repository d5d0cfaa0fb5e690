/*
 * Drives a screen that lists the accounts under a chosen band of the accounts tree and lets the
 * user add accounts or rename them. LoadAsync fills Bands. Setting SelectedBand copies the band's
 * number and nature, picks a hint, resets paging and starts ReloadAccountsAsync, which fills
 * AccountRows, the total and the next expected number. SaveCommand renames when an account row is
 * selected. Otherwise it creates, routing by band number to a plain account, a customer, a
 * supplier, an expense, a dedicated screen through DedicatedScreenRequested, or nothing. CanSave
 * gates the command by band and by the shared current user's permissions.
 */
using IxdaLor.ERP.Core;
using static IxdaLor.ERP.Core.Extensions.GeneralExtentions.LinqExtensions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.Account;
using IxdaLor.ERP.Wpf.Extentions.AccountsTree;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.AccountsTree;
using System.Collections.ObjectModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Account
{
    public class DropdownIndexViewModel : TalroNex.MVVM.ViewModel.NotifyPropertyChanged
    {
        private readonly IxdaLor.ERP.Wpf.IxdaLorApp.ERPServices _services;

        /// <summary>
        /// Raised in place of a create when the band maps to a dedicated screen; the arguments are
        /// the screen key from _dedicatedScreens and the band's name.
        /// </summary>
        public event Action<string, string>? DedicatedScreenRequested;
        /// <summary>
        /// Paging state whose callback reloads the current band's page, so page changes go through
        /// the same guarded ReloadAccountsAsync as band changes.
        /// </summary>
        public IxdaLor.ERP.Wpf.Controls.Pagination.PaginationState Pagination { get; }
        /// <summary>
        /// Taken from the shared WpfCurrentUser instance; used only by CanSave for permission
        /// checks.
        /// </summary>
        private readonly IxdaLor.ERP.Application.Contracts.ICurrentUser _currentUser = IxdaLor.ERP.Wpf.Service.WpfCurrentUser.Shared;
        /// <summary>
        /// Acts as a reentrancy guard: while a reload runs it is false, so overlapping page reloads
        /// are dropped; a band changed meanwhile is reloaded once the running reload ends.
        /// </summary>
        private bool _isAllowedToGetAccountData = true;

        /// <summary>
        /// Each instance builds its own ERPServices for the given window. Every operation below
        /// opens a fresh app scope from it with InitializeAsync(false) and disposes that scope when
        /// done.
        /// </summary>
        public DropdownIndexViewModel(IxdaLor.ERP.Wpf.IxdaLorApp.IWindow window)
        {
            _services = new ERPServices(window);
            Pagination = new IxdaLor.ERP.Wpf.Controls.Pagination.PaginationState(
                async () => await ReloadAccountsAsync());
            // CanSave decides whether Save is enabled. Clear is always enabled and only drops the
            // selected account.
            SaveCommand = new(SafeSaveAsync, CanSave);
            ClearCommand = new(ClearAsync, () => true);
        }

        public TalroNex.MVVM.ViewModel.RelayCommand SaveCommand { get; }
        public TalroNex.MVVM.ViewModel.RelayCommand ClearCommand { get; }

        private ObservableCollection<IxdaLor.ERP.Wpf.ViewModel.AccountsTree.AccountsTreeNode> _bands = new ObservableCollection<IxdaLor.ERP.Wpf.ViewModel.AccountsTree.AccountsTreeNode>();
        public ObservableCollection<IxdaLor.ERP.Wpf.ViewModel.AccountsTree.AccountsTreeNode> Bands
        {
            get { return _bands; }
            set
            {
                _bands = value;
                OnPropertyChange(this, "Bands");
            }
        }

        private IxdaLor.ERP.Wpf.ViewModel.AccountsTree.AccountsTreeNode _selectedBand;

        public IxdaLor.ERP.Wpf.ViewModel.AccountsTree.AccountsTreeNode SelectedBand
        {
            get { return _selectedBand; }
            set
            {
                _selectedBand = value;
                OnPropertyChange(this, "SelectedBand");
                OnPropertyChange(this, "HasSelectedBand");
                // A new band starts its reload without awaiting it, so the setter returns before
                // the accounts arrive. Clearing the band wipes the derived fields and the paging
                // total but leaves AccountRows as they were.
                if (_selectedBand != null)
                {
                    OnSelectedBandChange().GetAwaiter();
                }
                else
                {
                    ClearDerived();
                }
            }
        }
        public bool HasSelectedBand => _selectedBand != null;

        private string _nameOfAccount;
        public string NameOfAccount
        {
            get { return _nameOfAccount; }
            set
            {
                _nameOfAccount = value;
                OnPropertyChange(this, "NameOfAccount");
            }
        }

        private ObservableCollection<AccountGridRow> _accountRows = new ObservableCollection<AccountGridRow>();
        public ObservableCollection<AccountGridRow> AccountRows
        {
            get { return _accountRows; }
            set
            {
                _accountRows = value;
                OnPropertyChange(this, "AccountRows");
            }
        }

        private AccountGridRow _selectedAccount;
        public AccountGridRow SelectedAccount
        {
            get { return _selectedAccount; }
            set
            {
                _selectedAccount = value;
                OnPropertyChange(this, "SelectedAccount");
                OnPropertyChange(this, "IsEditMode");
                // Selecting a row enters edit mode: its name is copied into NameOfAccount for
                // editing and the edit hint replaces the band hint. Deselecting clears the name
                // and restores the band's own hint.
                if (_selectedAccount != null)
                {
                    NameOfAccount = _selectedAccount.Name;
                    RestrictionHint = TranslationSource.Instance["AccountBandEditModeHint"];
                }
                else
                {
                    NameOfAccount = string.Empty;
                    UpdateBandHint();
                }
            }
        }
        public bool IsEditMode => _selectedAccount != null;

        private string _parentNumber;
        public string ParentNumber
        {
            get { return _parentNumber; }
            set
            {
                _parentNumber = value;
                OnPropertyChange(this, "ParentNumber");
            }
        }

        private string _strNature;
        public string StrNature
        {
            get { return _strNature; }
            set
            {
                _strNature = value;
                OnPropertyChange(this, "StrNature");
            }
        }

        private string _expectedNumber;
        public string ExpectedNumber
        {
            get { return _expectedNumber; }
            set
            {
                _expectedNumber = value;
                OnPropertyChange(this, "ExpectedNumber");
            }
        }

        private int _accountsCount;
        public int AccountsCount
        {
            get { return _accountsCount; }
            set
            {
                _accountsCount = value;
                OnPropertyChange(this, "AccountsCount");
            }
        }

        private string _restrictionHint;
        public string RestrictionHint
        {
            get { return _restrictionHint; }
            set
            {
                _restrictionHint = value;
                OnPropertyChange(this, "RestrictionHint");
                OnPropertyChange(this, "HasRestriction");
            }
        }
        public bool HasRestriction => !string.IsNullOrEmpty(_restrictionHint);

        /// <summary>
        /// Lowered while an edit or create is in flight, and raised again in their finally blocks.
        /// </summary>
        private bool _canExcute = true;
        public bool CanExcute
        {
            get { return _canExcute; }
            set
            {
                _canExcute = value;
                OnPropertyChange(this, "CanExcute");
            }
        }

        /// <summary>
        /// Public view of the reload guard; writing it from outside also decides whether
        /// ReloadAccountsAsync runs.
        /// </summary>
        public bool IsAllowedToGetAccountData
        {
            get { return _isAllowedToGetAccountData; }
            set
            {
                _isAllowedToGetAccountData = value;
                OnPropertyChange(this, "IsAllowedToGetAccountData");
            }
        }

        /// <summary>
        /// Loads the bands. Entries with a null or empty Number are dropped and the rest are
        /// ordered by Number as strings, so "104" sorts before "2". On an invalid response or an
        /// exception, the message is shown or the error logged and Bands is not touched.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                using var app = await _services.InitializeAsync(false);
                var response = await app.Account.LoadAsync();
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                var bands = response.Model
                    .Where(b => !string.IsNullOrEmpty(b.Number))
                    .OrderBy(b => b.Number)
                    .Select(b => b.ToTreeRow())
                    .ToList();
                Bands.Replace(bands);
            }
            catch (Exception ex)
            {
                _services.LogError("AccountDropdown / LoadAsync", null, ex);
            }
        }

        /// <summary>
        /// The hint is computed for the new band and paging is reset to page one before the reload,
        /// so the request asks for the first page of the new band rather than the page left over
        /// from the previous band.
        /// </summary>
        private async Task OnSelectedBandChange()
        {
            ParentNumber = SelectedBand.Number;
            StrNature = SelectedBand.StrNature;
            UpdateBandHint();
            Pagination.ResetToFirstPage();
            await ReloadAccountsAsync();
        }

        /// <summary>
        /// Bands whose accounts are created on another screen. CreateAsync raises
        /// DedicatedScreenRequested with the mapped key, and CanSave enables Save for these bands
        /// without a permission check.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> _dedicatedScreens =
            new Dictionary<string, string>
            {
                ["10201"] = "TreasuryIndex",
                ["10202"] = "PaymentMethodIndex",
                ["104"] = "TransferVoucherIndex",
                ["10203"] = "VoucherIndex"
            };

        /// <summary>
        /// Bands that CreateAsync silently refuses and that CanSave always disables; they show the
        /// AccountBandAutoManagedHint text.
        /// </summary>
        private static readonly IReadOnlyCollection<string> _autoManagedBands =
            new HashSet<string>
            {
                "407"
            };

        /// <summary>
        /// Bands whose accounts are created through the customer, supplier or expense services; the
        /// label fills the AccountBandInlineEntityHint format. Labels are read from
        /// TranslationSource once, when the static field is initialized, and reused afterwards.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> _inlineEntityLabels =
            new Dictionary<string, string>
            {
                ["10301"] = TranslationSource.Instance["AccountBandCustomerLabel"],
                ["20101"] = TranslationSource.Instance["AccountBandSupplierLabel"],
                ["401"] = TranslationSource.Instance["AccountBandGeneralExpenseLabel"],
                ["402"] = TranslationSource.Instance["AccountBandShippingExpenseLabel"]
            };

        /// <summary>
        /// Checks the tables in order: dedicated screen, then inline entity, then auto-managed. No
        /// band, or a band in none of them, gets an empty hint, which makes HasRestriction false.
        /// </summary>
        private void UpdateBandHint()
        {
            if (SelectedBand == null)
            {
                RestrictionHint = string.Empty;
                return;
            }

            if (_dedicatedScreens.ContainsKey(SelectedBand.Number))
            {
                RestrictionHint = TranslationSource.Instance["AccountBandDedicatedScreenHint"];
            }
            else if (_inlineEntityLabels.TryGetValue(SelectedBand.Number, out var entityLabel))
            {
                RestrictionHint = string.Format(TranslationSource.Instance["AccountBandInlineEntityHint"], entityLabel);
            }
            else if (_autoManagedBands.Contains(SelectedBand.Number))
            {
                RestrictionHint = TranslationSource.Instance["AccountBandAutoManagedHint"];
            }
            else
            {
                RestrictionHint = string.Empty;
            }
        }

        /// <summary>
        /// Loads one page of accounts for the selected band. The band is captured before the first
        /// await so that a late response can be recognised and discarded. While a request runs the
        /// guard is false, so calls from paging or from a band change are dropped rather than
        /// queued.
        /// </summary>
        private async Task ReloadAccountsAsync()
        {
            if (SelectedBand == null) return;
            var band = SelectedBand;
            if (IsAllowedToGetAccountData == false) return;
            FilterModel model = new()
            {
                IsMoreThanZero = false,
                CurrentPage = Pagination.CurrentPage,
                PageSize = Pagination.PageSize
            };
            try
            {
                // Each exit path below sets the guard back to true; if it stayed false, every
                // later reload would return at the check above.
                IsAllowedToGetAccountData = false;
                using var app = await _services.InitializeAsync(false);
                var response = await app.Account.SearchAsync(band.Id, model);
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    IsAllowedToGetAccountData = true;
                    return;
                }
                // The user picked another band during the await, so these rows are not shown; the
                // finally block then reloads for the new band.
                if (!ReferenceEquals(band, SelectedBand))
                {
                    IsAllowedToGetAccountData = true;
                    return;
                }
                AccountRows.Replace(response.Model.Data.ToGrids());
                Pagination.UpdateTotal(response.Model.Total);
                AccountsCount = response.Model.Total;
                // The next number uses the total plus one. For example, band "401" with 7 accounts
                // gives "401" + "00008" = "40100008".
                ExpectedNumber = BuildExpectedNumber(response.Model.Total + 1);
                IsAllowedToGetAccountData = true;
            }
            catch (Exception ex)
            {
                _services.LogError("AccountDropdown / ReloadAccountsAsync", model, ex);
                IsAllowedToGetAccountData = true;
            }
            finally
            {
                // Picks up a band selected while this request ran, whose own reload the guard
                // dropped. Page changes for the same band made during the request are not
                // replayed.
                if (IsAllowedToGetAccountData && SelectedBand != null && !ReferenceEquals(band, SelectedBand))
                {
                    await ReloadAccountsAsync();
                }
            }
        }

        private async Task SafeSaveAsync()
            => await _services.SafeExcuteAsync(SaveAsync);

        /// <summary>
        /// Edit or create is decided by SelectedAccount alone, so a selected row is renamed even in
        /// a band where a create would be refused.
        /// </summary>
        private async Task SaveAsync()
        {
            if (SelectedAccount != null)
            {
                await EditAsync();
            }
            else
            {
                await CreateAsync();
            }
        }

        /// <summary>
        /// Renames the selected account to NameOfAccount. The response message is shown whether or
        /// not the call succeeds. On success the selection is cleared, which also empties
        /// NameOfAccount and restores the band hint, and then the current page is reloaded.
        /// </summary>
        private async Task EditAsync()
        {
            EditModel model = new()
            {
                AccountId = SelectedAccount.Id,
                Name = NameOfAccount
            };
            try
            {
                CanExcute = false;
                using var app = await _services.InitializeAsync(false);
                var response = await app.Account.EditeAsync(model);
                _services.DisplayMessage(response);
                if (!response.IsValid) return;
                SelectedAccount = null;
                await ReloadAccountsAsync();
            }
            catch (Exception ex)
            {
                _services.LogError("AccountDropdown / EditAsync", model, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }

        /// <summary>
        /// Checked in order: with no band a message is shown, an auto-managed band does nothing,
        /// and a dedicated-screen band raises DedicatedScreenRequested. Only the remaining bands
        /// reach a service call, and only that part lowers CanExcute.
        /// </summary>
        private async Task CreateAsync()
        {
            if (SelectedBand == null)
            {
                _services.DisplayMessage(Messages.SelectAccountsTree);
                return;
            }

            if (_autoManagedBands.Contains(SelectedBand.Number))
            {
                return;
            }

            if (_dedicatedScreens.TryGetValue(SelectedBand.Number, out var screenKey))
            {
                DedicatedScreenRequested?.Invoke(screenKey, SelectedBand.Name);
                return;
            }

            try
            {
                CanExcute = false;
                // The band number picks the service; any other band creates a plain account in the
                // band, named from NameOfAccount.
                var created = SelectedBand.Number switch
                {
                    "10301" => await TryShortCreateCustomerAsync(),
                    "20101" => await TryShortCreateSupplierAsync(),
                    "401" => await TryCreateExpenseAsync(Core.Models.Enums.ExpenseClassifications.Classification.GeneralExpenses),
                    "402" => await TryCreateExpenseAsync(Core.Models.Enums.ExpenseClassifications.Classification.ShippingExpenses),
                    _ => await TryCreateAccountAsync()
                };
                // After a successful create the name box is emptied and the page reloaded, which
                // also refreshes AccountsCount and ExpectedNumber.
                if (created)
                {
                    NameOfAccount = string.Empty;
                    await ReloadAccountsAsync();
                }
            }
            catch (Exception ex)
            {
                _services.LogError("AccountDropdown / CreateAsync", SelectedBand.Number, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }

        /// <summary>
        /// Each Try* method opens its own app scope, shows the response message in every outcome
        /// and returns IsValid, which tells CreateAsync whether to reload. Exceptions propagate to
        /// CreateAsync's catch.
        /// </summary>
        private async Task<bool> TryCreateAccountAsync()
        {
            var model = new InputModel
            {
                AccountTreeId = SelectedBand.Id,
                Name = NameOfAccount
            };
            using var app = await _services.InitializeAsync(false);
            var response = await app.Account.CreateAsync(model);
            _services.DisplayMessage(response);
            return response.IsValid;
        }

        private async Task<bool> TryShortCreateCustomerAsync()
        {
            using var app = await _services.InitializeAsync(false);
            var response = await app.Customers.ShortCreateAsync(NameOfAccount, null, null);
            _services.DisplayMessage(response);
            return response.IsValid;
        }

        private async Task<bool> TryShortCreateSupplierAsync()
        {
            using var app = await _services.InitializeAsync(false);
            var response = await app.Supplier.ShortCreateAsync(NameOfAccount, null);
            _services.DisplayMessage(response);
            return response.IsValid;
        }

        private async Task<bool> TryCreateExpenseAsync(Core.Models.Enums.ExpenseClassifications.Classification classification)
        {
            var model = new IxdaLor.ERP.Core.Models.Expenses.InputModel
            {
                Name = NameOfAccount,
                Classification = classification
            };
            using var app = await _services.InitializeAsync(false);
            var response = await app.Expense.CreateAsync(model);
            _services.DisplayMessage(response);
            return response.IsValid;
        }

        /// <summary>
        /// Only drops the selected account, which leaves edit mode; the band and its rows stay.
        /// </summary>
        private async Task ClearAsync()
        {
            SelectedAccount = null;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Resets everything derived from the band and sets the paging total to zero.
        /// </summary>
        private void ClearDerived()
        {
            ParentNumber = string.Empty;
            StrNature = string.Empty;
            ExpectedNumber = string.Empty;
            RestrictionHint = string.Empty;
            AccountsCount = 0;
            Pagination.UpdateTotal(0);
        }

        /// <summary>
        /// Appends nextIndex left-padded with zeros to five digits. PadLeft never truncates, so
        /// 123456 appends "123456" in full.
        /// </summary>
        private string BuildExpectedNumber(int nextIndex)
        {
            if (SelectedBand == null) return string.Empty;
            return $"{SelectedBand.Number}{nextIndex.ToString().PadLeft(5, '0')}";
        }

        /// <summary>
        /// Checked in order. Edit mode needs UpdateAccount whatever the band, and no band falls
        /// back to CreateAccount. Numbers starting with "5" and auto-managed bands are never
        /// saveable. Dedicated-screen bands are always saveable, since saving only raises
        /// DedicatedScreenRequested. Any other band needs the permission for the service
        /// CreateAsync would call.
        /// </summary>
        private bool CanSave()
        {
            if (SelectedAccount != null)
            {
                return _currentUser.HasPermission(Core.EnumPermission.UpdateAccount);
            }

            if (SelectedBand == null)
            {
                return _currentUser.HasPermission(Core.EnumPermission.CreateAccount);
            }
            if (SelectedBand.Number.StartsWith("5") || _autoManagedBands.Contains(SelectedBand.Number))
            {
                return false;
            }

            if (_dedicatedScreens.ContainsKey(SelectedBand.Number))
            {
                return true;
            }

            var permission = SelectedBand.Number switch
            {
                "10301" => Core.EnumPermission.CreateCustomer,
                "20101" => Core.EnumPermission.CreateSupplier,
                "401" or "402" => Core.EnumPermission.CreateExpense,
                _ => Core.EnumPermission.CreateAccount
            };
            return _currentUser.HasPermission(permission);
        }
    }
}
