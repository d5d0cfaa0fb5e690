/*
 * Drives the form for creating or editing one account transfer, where value moves from a debit
 * account to a credit account. Call LoadAsync first: it fills both account lists and the next
 * number from the preload call, then, in edit mode, overwrites the fields with the stored
 * transfer. Typing in either search box replaces only that side's list with matching accounts.
 * Saving builds an InputModel from the current fields and the selected account ids. A successful
 * edit raises SuccessSave, while a successful create resets the form for the next entry. Every
 * server call opens its own ERPApp and disposes it when done.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.AccountTransfer;
using InputModel = IxdaLor.ERP.Core.Models.AccountTransfer.InputModel;
using OutputModel = IxdaLor.ERP.Core.Models.AccountTransfer.OutputModel;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.AccountTransfers
{
    public class FormViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Starts with an empty handler, so the event is never null and can be raised even when
        /// nobody has subscribed.
        /// </summary>
        public event Action SuccessSave = () => { };
        // ------------------------------
        // الخدمات و الحالة
        // ------------------------------
        private readonly ERPServices _services;

        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        /// <summary>
        /// Guid.Empty means the form creates a new transfer; any other value is the id of the
        /// transfer being edited.
        /// </summary>
        private readonly Guid _editId;

        public bool IsEdit => this._editId != Guid.Empty;

        /// <summary>
        /// Picks the localized title by mode, for example "EditAccountTransferTitle" whenever
        /// _editId is not empty.
        /// </summary>
        public string Title => !IsEdit ? TranslationSource.Instance["NewAccountTransferTitle"] : TranslationSource.Instance["EditAccountTransferTitle"];

        // ------------------------------
        // الحقول الأساسية
        // ------------------------------
        private int _number;
        public int Number
        {
            get => _number;
            set
            {
                _number = value;
                base.OnPropertyChange(this, nameof(Number));
            }
        }

        /// <summary>
        /// Defaults to the moment the view model is built, including the time of day; ClearAsync
        /// resets it the same way.
        /// </summary>
        private DateTime _date = DateTime.Now;
        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                base.OnPropertyChange(this, nameof(Date));
            }
        }

        private decimal _value;
        public decimal Value
        {
            get => _value;
            set
            {
                _value = value;
                base.OnPropertyChange(this, nameof(Value));
            }
        }

        private string? _note;
        public string? Note
        {
            get => _note;
            set
            {
                _note = value;
                base.OnPropertyChange(this, nameof(Note));
            }
        }

        // ------------------------------
        // الحسابات (مدين / دائن)
        // ------------------------------
        private ObservableCollection<CustomModel> _debitAccounts = new();
        public ObservableCollection<CustomModel> DebitAccounts
        {
            get => _debitAccounts;
            set
            {
                _debitAccounts = value;
                base.OnPropertyChange(this, nameof(DebitAccounts));
            }
        }

        private ObservableCollection<CustomModel> _creditAccounts = new();
        public ObservableCollection<CustomModel> CreditAccounts
        {
            get => _creditAccounts;
            set
            {
                _creditAccounts = value;
                base.OnPropertyChange(this, nameof(CreditAccounts));
            }
        }

        private CustomModel? _selectedDebitAccount;
        public CustomModel? SelectedDebitAccount
        {
            get => _selectedDebitAccount;
            set
            {
                _selectedDebitAccount = value;
                base.OnPropertyChange(this, nameof(SelectedDebitAccount));
            }
        }

        private CustomModel? _selectedCreditAccount;
        public CustomModel? SelectedCreditAccount
        {
            get => _selectedCreditAccount;
            set
            {
                _selectedCreditAccount = value;
                base.OnPropertyChange(this, nameof(SelectedCreditAccount));
            }
        }

        // ------------------------------
        // البحث عن الحسابات
        // ------------------------------
        private string? _searchDebitAccount;
        public string? SearchDebitAccount
        {
            get => _searchDebitAccount;
            set
            {
                _searchDebitAccount = value;
                base.OnPropertyChange(this, nameof(SearchDebitAccount));

                // Searches only for non-blank text, so clearing the box keeps the last list. The
                // task is not awaited because a setter cannot await; the search methods catch and
                // log their own exceptions.
                if (!string.IsNullOrWhiteSpace(value))
                    _ = OnSearchDebitAccountChange();
            }
        }

        private string? _searchCreditAccount;
        public string? SearchCreditAccount
        {
            get => _searchCreditAccount;
            set
            {
                _searchCreditAccount = value;
                base.OnPropertyChange(this, nameof(SearchCreditAccount));

                if (!string.IsNullOrWhiteSpace(value))
                    _ = OnSearchCreditAccountChange();
            }
        }
        // ------------------------------
        // Constructors
        // ------------------------------
        public FormViewModel(IWindow window)
            : this(window, Guid.Empty)
        {
        }

        /// <summary>
        /// Both commands share CanSave, so a user who may not save in the current mode cannot clear
        /// either.
        /// </summary>
        public FormViewModel(IWindow window, Guid editId)
        {
            _services = new ERPServices(window);
            _editId = editId;

            SaveCommand = new RelayCommand(SafeSaveAsync, CanSave);
            ClearCommand = new RelayCommand(ClearAsync, CanSave);
        }

        public RelayCommand SaveCommand { get; }
        public RelayCommand ClearCommand { get; }
        // ------------------------------
        // العمليات الرئيسية
        // ------------------------------
        protected virtual void OnSuccessSave()
        {
            this.SuccessSave?.Invoke();
        }

        /// <summary>
        /// The preload must finish before LoadEditAsync, because the edit step picks the selected
        /// accounts out of the lists filled here. On an invalid preload it returns early and never
        /// loads the edited record.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                using (ERPApp erpApp = await this._services.InitializeAsync(false))
                {
                    var result = await erpApp.AccountTransfers.PreloadAsync();
                    if (!result.IsValid)
                    {
                        this._services.DisplayMessage(result);
                        return;
                    }
                    // Both sides get the same preloaded account set; after that, each side changes
                    // only through its own search box.
                    this.DebitAccounts.Replace(result.Model.Accounts);
                    this.CreditAccounts.Replace(result.Model.Accounts);
                    // Set to MaxNumber for a new form; in edit mode LoadEditAsync replaces it with
                    // the stored number.
                    this.Number = result.Model.MaxNumber;
                }

                if (IsEdit)
                    await LoadEditAsync();
            }
            catch (Exception e)
            {
                this._services.LogError("AccountTransfer / FormViewModel / LoadAsync", null, e);
            }
        }

        private async Task LoadEditAsync()
        {
            try
            {
                Core.Shared.Response<OutputModel> loadResult;
                // The response is captured inside the using block, so the ERPApp is disposed
                // before the fields are updated.
                using (ERPApp erpApp = await this._services.InitializeAsync(false))
                    loadResult = await erpApp.AccountTransfers.LoadEditAsync(_editId);

                if (!loadResult.IsValid)
                {
                    this._services.DisplayMessage(loadResult);
                    return;
                }

                var model = loadResult.Model;

                this.Number = model.Number;
                this.Date = model.Date;
                this.Value = model.Value;
                this.Note = model.Note;

                // Matches by Id against the current list; if the stored account is not in it, the
                // selection stays null.
                this.SelectedDebitAccount = DebitAccounts.FirstOrDefault(a => a.Id == model.DebitAccountId);
                this.SelectedCreditAccount = CreditAccounts.FirstOrDefault(a => a.Id == model.CreditAccountId);
            }
            catch (Exception e)
            {
                this._services.LogError("AccountTransfer / FormViewModel / LoadEditAsync", this._editId, e);
            }
        }

        private async Task OnSearchDebitAccountChange()
        {
            try
            {
                // Shows no message on an invalid result: the list is simply left as it was.
                Core.Shared.Response<System.Collections.Generic.IEnumerable<CustomModel>> result;
                using (ERPApp erpApp = await this._services.InitializeAsync(false))
                    result = await erpApp.AccountTransfers.SearchAccountsAsync(this.SearchDebitAccount!);

                if (result.IsValid)
                    DebitAccounts.Replace(result.Model);
            }
            catch (Exception e)
            {
                this._services.LogError("AccountTransfer / FormViewModel / OnSearchDebitAccountChange", null, e);
            }
        }

        private async Task OnSearchCreditAccountChange()
        {
            try
            {
                Core.Shared.Response<System.Collections.Generic.IEnumerable<CustomModel>> result;
                using (ERPApp erpApp = await this._services.InitializeAsync(false))
                    result = await erpApp.AccountTransfers.SearchAccountsAsync(this.SearchCreditAccount!);

                if (result.IsValid)
                    CreditAccounts.Replace(result.Model);
            }
            catch (Exception e)
            {
                this._services.LogError("AccountTransfer / FormViewModel / OnSearchCreditAccountChange", null, e);
            }
        }

        // ------------------------------
        // Save
        // ------------------------------
        private async Task SafeSaveAsync() =>
            await this._services.SafeExcuteAsync(SaveAsync);

        /// <summary>
        /// The input is built before the try block so the same model can be passed to LogError if
        /// the call throws.
        /// </summary>
        private async Task SaveAsync()
        {
            var model = BuildInput();

            try
            {
                Core.Shared.Response<OutputModel> result;
                using (ERPApp erpApp = await this._services.InitializeAsync(false))
                    result = IsEdit
                        ? await erpApp.AccountTransfers.EditAsync(_editId, model)
                        : await erpApp.AccountTransfers.CreateAsync(model);

                // The result is shown whether it succeeded or failed, so validation messages from
                // the server reach the user.
                this._services.DisplayMessage(result);

                if (!result.IsValid)
                    return;

                // After an edit the form raises SuccessSave instead of clearing, leaving closing
                // or refreshing to the subscriber. After a create it clears for the next entry.
                if (IsEdit)
                {
                    OnSuccessSave();
                }
                else
                {
                    await ClearAsync();
                }
            }
            catch (Exception e)
            {
                this._services.LogError("AccountTransfer / FormViewModel / SaveAsync", model, e);
            }
        }

        /// <summary>
        /// A missing selection is sent as Guid.Empty rather than null. For example, no debit
        /// account chosen gives DebitAccountId = Guid.Empty.
        /// </summary>
        private InputModel BuildInput()
        {
            return new InputModel
            {
                Number = Number,
                Date = Date,
                Value = Value,
                Note = Note,
                DebitAccountId = SelectedDebitAccount?.Id ?? Guid.Empty,
                CreditAccountId = SelectedCreditAccount?.Id ?? Guid.Empty,
                UserId = _currentUser.Id,
            };
        }

        // ------------------------------
        // Clear
        // ------------------------------
        private async Task ClearAsync()
        {
            // Resets the entry fields but not the search texts or the account lists. Number keeps
            // its old value until the preload below returns a new MaxNumber.
            Value = 0;
            Note = null;
            Date = DateTime.Now;
            SelectedDebitAccount = null;
            SelectedCreditAccount = null;
            _services.ClearErrors();

            try
            {
                using ERPApp erpApp = await _services.InitializeAsync(false);
                Core.Shared.Response<PreLoadModel> loadResult = await erpApp.AccountTransfers.PreloadAsync();

                // If the preload is invalid or throws, Number keeps its previous value. The empty
                // catch means a failure here is neither shown nor logged.
                if (loadResult.IsValid)
                    Number = loadResult.Model.MaxNumber;
            }
            catch
            {
            }
        }

        // ------------------------------
        // صلاحيات الحفظ
        // ------------------------------
        private bool CanSave()
        {
            // Chooses the permission by mode: a new transfer needs AccountTransfer_New and an edit
            // needs AccountTransfer_Edit.
            if (!IsEdit)
                return _currentUser.HasPermission(Core.EnumPermission.AccountTransfer_New);

            return _currentUser.HasPermission(Core.EnumPermission.AccountTransfer_Edit);
        }
    }
}
