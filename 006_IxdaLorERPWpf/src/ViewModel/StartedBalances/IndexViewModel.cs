/*
 * Builds a list of opening balances for accounts, where each row is either debtor or creditor, and
 * saves the whole list in one call. Before any of this, the current user must hold the create
 * permission. Typing non-blank search text starts an account search that fills Accounts. Adding a
 * row checks the account, nature, amount and duplicates, then clears the inputs and recomputes the
 * debtor and creditor totals. Saving is refused on an empty list or unequal totals. IdempotentId
 * links a save request to the inputs present when it was clicked, and Clear replaces that id after
 * every add or successful save.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.StartedBalances;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Collections.ObjectModel;
using System.Linq;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.StartedBalances
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        public IndexViewModel()
        {
            _services = new ERPServices();
            //Commands

            AddToStartedBalanceCommand=new RelayCommand(AddToStartedBalanceRows, CanCreate);
            // The command runs SafeSaveAsync rather than SaveAsync so that the idempotent id is
            // read at the moment the command fires.
            SaveCommand = new RelayCommand(SafeSaveAsync, CanCreate);
            RemoveCommand = new RelayCommand(RemoveFromStartedBalanceRows, CanRemove);
            // This is the first id; Clear replaces it with a fresh Guid.
            IdempotentId = Guid.NewGuid();
        }

        #region  Propeties  
        /// <summary>
        /// SaveAsync compares against this id. The private setter means only this class (Clear and
        /// the constructor) changes it.
        /// </summary>
        public Guid IdempotentId { get; private set; }


        private readonly ERPServices _services;
        private KeyValuePair _selectedAccount;

        //State's Properties
        public AccountNature SelectedNature { get; set; }
        private decimal _Balance;
        public decimal Balance
        {
            get { return _Balance; }
            // The amount is stored rounded to three decimals, so 12.34567 becomes 12.346 before it
            // reaches a row or the totals.
            set { _Balance = Math.Round( value,3); OnPropertyChange(); }
        }
        private string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChange(); }
        }

        private ObservableCollection<KeyValuePair> _accounts = new();

        public ObservableCollection<KeyValuePair> Accounts
        {
            get { return _accounts; }
            set
            {
                _accounts = value;
                OnPropertyChange();
            }
        }
        public KeyValuePair SelectedAccount
        {
            get { return _selectedAccount; }
            set
            {
                _selectedAccount = value;
                OnPropertyChange();
            }
        }

        private ObservableCollection<InputModel> _startedBalanceRows = new();
        public ObservableCollection<InputModel> StartedBalanceRows
        {
            get { return _startedBalanceRows; }
            set
            {
                _startedBalanceRows = value;
                OnPropertyChange();
            }
        }
    
        private InputModel _selectedStartedBalance ;
        public InputModel SelectedStartedBalance
        {
            get { return _selectedStartedBalance; }
            set
            {
                _selectedStartedBalance =value;
                OnPropertyChange();
            }
        }
        private decimal _sumDebtor;
        public decimal SumDebtor
        {
            get { return _sumDebtor; }
            set { _sumDebtor = value;  OnPropertyChange(); }
        }
        private decimal _sumCreditor;
        public decimal SumCreditor
        {
            get { return _sumCreditor; }
            set { _sumCreditor = value; OnPropertyChange(); }
        }
       
        private string _searchAccountName;
        public string SearchAccountName        {
            get { return _searchAccountName; }
            set { _searchAccountName = value; OnPropertyChange();
                // Blank or whitespace text leaves Accounts untouched. Any other value starts a
                // search without waiting for it to finish.
                if (!string.IsNullOrWhiteSpace(_searchAccountName))
                {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                    SearchAsync();
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                }
            }
        }
       /// <summary>
       /// Set to false while SaveAsync runs and set back to true in its finally block.
       /// </summary>
       private  bool _canExcute=true;
        public bool CanExcute
        {
            get
            { return _canExcute; }
            set
            {
                _canExcute = value;
                OnPropertyChange();
            }

        }
        #endregion
        #region CRUDs 
        #region Command 
        public RelayCommand AddToStartedBalanceCommand { get; }
        public RelayCommand RemoveCommand { get; }
        public RelayCommand SaveCommand { get; }
        #endregion

        #region Command Method
        /// <summary>
        /// OnCreateComplete invokes this delegate directly after each add and each successful save,
        /// so the owner must assign it before either can run.
        /// </summary>
        public Action CreateComplete { get; set; } = null!;
        protected virtual void OnCreateComplete()
        {
            CreateComplete();
        }
        #endregion 
        /// <summary>
        /// Only checks the permission and shows a message if it is missing; nothing is loaded here.
        /// </summary>
        public async Task LoadAsync()
        {
            // Ensure the current user has the permission to create started balances
            if (!CanCreate())
            {
                _services.DisplayMessage(Messages.DontHavePermission);
                return;
            }

            await Task.CompletedTask;

        }
     
        private async Task SearchAsync()
        {
            try
            {
                using ERPApp app = await _services.InitializeAsync(false);
                // SearchAccountName is read again here, so the search uses the current text, which
                // may be newer than the value that started this call.
                var r = await app.StartedBalances.SearchAccountAsync(SearchAccountName  );
                if (!r.IsValid)
                {
                    _services.DisplayMessage(r);
                    return;
                }
                // Only a valid result's model goes into Accounts; an invalid result shows its
                // message and keeps the old list.
                Accounts.Replace(r.Model!);


            }
            catch (Exception ex)
            {
                // Failures are logged together with the search text and are not shown to the user.
                _services.LogError("StartedBalances / SearchAsync ", SearchAccountName, ex);
            }
        }
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;
        private async Task SafeSaveAsync()
        {
            // The id read now travels with SaveAsync through SafeExcuteAsync, and SaveAsync
            // compares it with the id current at that later time.
            Guid id = IdempotentId;

            await _services
            .SafeExcuteAsync(SaveAsync, id);
        }
        private async Task SaveAsync(Guid idempotentId)
        {
            // After a successful save or an add, Clear has issued a new id, so a request carrying
            // the old id does nothing.
            if (idempotentId != IdempotentId)
            {
                return;
            }
            try
            {
                // This is set before the validation checks, so the finally block restores it even
                // when a check returns early.
                CanExcute = false;
                if (StartedBalanceRows.Count == 0)
                {
                    _services.DisplayMessage(TranslationSource.Instance["CannotSaveEmptyList"]);
                    return;
                }
                // Totals must balance: one 100 debtor row against creditor rows of 60 and 40 gives
                // 100 = 100 and saves, while creditor rows summing to 90 are refused.
                if (SumDebtor != SumCreditor)
                {
                    _services.DisplayMessage(TranslationSource.Instance["CannotSaveDebitCreditMismatch"]);
                    return;
                }
                using ERPApp app = await _services.InitializeAsync(false);
                var r = await app.StartedBalances.CreateAsync(StartedBalanceRows, _currentUser.Id);
                // The result message is shown whether the create call succeeded or failed.
                _services.DisplayMessage(r);
                if (!r.IsValid)
                    return;
                // Inputs, id, rows and totals are reset only after a valid result, so a failed
                // save keeps everything for another try.
                Clear();
                StartedBalanceRows.Clear();
                CalculateDebtorAndCreditor();
                OnCreateComplete();
            }
            catch (Exception ex)
            {
                // Logs the rows that failed to save; the finally block still re-enables CanExcute.
                _services.LogError("StartedBalances / SaveAsync ", StartedBalanceRows, ex);
            }
            finally
            {
                CanExcute = true;

            }
        }
     
        private async Task AddToStartedBalanceRows()
        {
            await Task.CompletedTask;
            if (SelectedAccount is null)
            {
                _services.DisplayMessage(Messages.SelectAccount);
                return;
            }
            // An enum value of zero or below counts as no transaction type chosen.
            if (SelectedNature <= 0)
            {
                _services.DisplayMessage(Messages.IsSelected + " " + TranslationSource.Instance["TransactionTypeLabel"]);
                return;
            }
            // Only positive amounts are accepted; the sign is expressed by the nature, not by the
            // amount.
            if (Balance <= 0)
            {
                _services.DisplayMessage(Messages.MoreThanZero + " " + TranslationSource.Instance["ValueFieldLabel"]);
                return;
            }
            // Each account may appear in the list at most once, matched by key.
            if (StartedBalanceRows.Any(b => b.AccountId == SelectedAccount.Key))
            {
                _services.DisplayMessage(string.Format(TranslationSource.Instance["AccountAlreadyInListFormat"], SelectedAccount.Value));
                return;
            }

            // The amount goes into one column depending on the nature. For example, Creditor with
            // 50 gives DebtorBalance 0.000 and CreditorBalance 50, and any other nature puts zero
            // in both columns.
            StartedBalanceRows.Add(new InputModel
            {
                AccountId = SelectedAccount!.Key,
                AccountName = SelectedAccount.Value,
                BalanceType = SelectedNature,
                DebtorBalance = SelectedNature == AccountNature.Debtor ? Balance : 0.000M,
                CreditorBalance = SelectedNature == AccountNature.Creditor ? Balance : 0.000M,
                Description = Description
            });
            // Clear leaves SelectedNature as it is, so several rows of the same nature can be
            // entered one after another.
            Clear();
            CalculateDebtorAndCreditor();
            OnCreateComplete();

        }
        private async Task RemoveFromStartedBalanceRows()
        {
            await Task.CompletedTask;
            // With no row selected this is a no-op.
            if (SelectedStartedBalance is null)
            {
                return;
            }
            StartedBalanceRows.Remove(SelectedStartedBalance);
            CalculateDebtorAndCreditor();


        }
        /// <summary>
        /// Both totals are summed again from all rows after each add, remove and save, so they
        /// always match the list.
        /// </summary>
        private void CalculateDebtorAndCreditor()
        {
            SumDebtor = StartedBalanceRows.Sum(b => b.DebtorBalance);
            SumCreditor = StartedBalanceRows.Sum(b => b.CreditorBalance);
        }
        private void Clear()
        {
            // The new id means a save request captured before this point no longer matches in
            // SaveAsync.
            IdempotentId = Guid.NewGuid();
            SelectedAccount = null;
            Balance = 0.000M;
           Description = string.Empty;
        }
    


        private bool CanCreate()
        {
            return _currentUser.HasPermission(EnumPermission.StartedBalanceCreate);
        }
        private bool CanRemove()
        {
            return SelectedStartedBalance is not null;
        }

        #endregion
    }
}
