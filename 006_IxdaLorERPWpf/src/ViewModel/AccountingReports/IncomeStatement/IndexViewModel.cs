/*
 * Builds an income statement from the account tree and lets the user save the resulting profit.
 * LoadAsync fetches trial-balance rows, optionally for a chosen department and consolidated, then
 * splits them by account-number prefix into income ("3") and expense ("4" or "5") lists. The
 * totals and the profit come only from the top-level rows, and the profit's sign picks its colour.
 * SaveCommand goes through ERPServices.SafeExcuteAsync with an IdempotentId, and a successful save
 * shows a report window and clears all loaded state. A fresh LoadAsync is therefore required
 * before each save. Main-department users also get a department list, loaded in the background
 * when the view model is built.
 */
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Finance.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.AccountingReports.IncomeStatement
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        /// <summary>
        /// Both collections are kept as the same instances and refilled with Replace, so views
        /// bound to them see item changes without a property change.
        /// </summary>
        private ObservableCollection<TrialBalanceModel> _incomeAccounts = new ObservableCollection<TrialBalanceModel>();
        private ObservableCollection<TrialBalanceModel> _expenseAccount = new ObservableCollection<TrialBalanceModel>();
        private decimal _totalIncome;
        private decimal _totalExpens;
        private decimal _profit;
        private Brush _profitColor;
        /// <summary>
        /// Raw rows from the last successful load; SaveProfitAsync treats an empty sequence as
        /// "nothing loaded" and refuses to save.
        /// </summary>
        private IEnumerable<TrialBalanceModel> _allAccountTree = new List<TrialBalanceModel>();
        /// <summary>
        /// Starts true and is set false only while a save is running.
        /// </summary>
        private bool _canExcute = true;

        private ObservableCollection<KeyValuePair> _departments = new ObservableCollection<KeyValuePair>();
        private KeyValuePair _selectedDepartment;
        private bool _isConsolidated;

        private readonly ERP.Application.Contracts.ICurrentUser _currentUser = WpfCurrentUser.Shared;

        public IndexViewModel()
        {
            _services = new ERPServices();
            SaveCommand = new RelayCommand(SafeSaveProfitAsync, CanCreate);
            RefreshCommand = new RelayCommand(async () => await LoadAsync());
            // First token for the idempotent save; it is replaced only after a save succeeds.
            IdempotentId = Guid.NewGuid();
            if (_currentUser.IsMainDepartment)
            {
                // Fire-and-forget: the constructor does not wait, and LoadDepartmentsAsync catches
                // and logs its own errors.
                _ = LoadDepartmentsAsync();
            }
        }
        public bool IsConsolidated
        {
            get => _isConsolidated;
            set
            {
                _isConsolidated = value;
                OnPropertyChange(this, nameof(IsConsolidated));
            }
        }
        public RelayCommand RefreshCommand { get; }

        public ObservableCollection<KeyValuePair> Departments
        {
            get => _departments;
            set
            {
                _departments = value;
                OnPropertyChange(this, nameof(Departments));
            }
        }

        public KeyValuePair SelectedDepartment
        {
            get => _selectedDepartment;
            set
            {
                _selectedDepartment = value;
                OnPropertyChange(this, nameof(SelectedDepartment));
            }
        }

        public bool IsMainDepartment => _currentUser.IsMainDepartment;

        /// <summary>
        /// Returns null, meaning no department filter, for users outside the main department, when
        /// nothing is selected, or when the selected key is Guid.Empty.
        /// </summary>
        private Guid? GetSelectedDepartmentId()
        {
            if (!_currentUser.IsMainDepartment || SelectedDepartment == null || SelectedDepartment.Key == Guid.Empty)
                return null;

            return SelectedDepartment.Key;
        }

        /// <summary>
        /// Fills Departments in place; an invalid or null result leaves the existing list as it
        /// was, and failures are logged without a message to the user.
        /// </summary>
        private async Task LoadDepartmentsAsync()
        {
            try
            {
                Response<List<KeyValuePair>> res;
                using (var app = await _services.InitializeAsync())
                {
                    res = await app.Department.IndexAsync();
                }

                if (!res.IsValid || res.Model == null)
                    return;

                Departments.Replace(res.Model);

            }
            catch (Exception ex)
            {
                _services.LogErrorWithoutDisplayMessage("IncomeStatement / LoadDepartmentsAsync", null, ex);
            }
        }

        public RelayCommand SaveCommand { get; }
        public Guid IdempotentId { get; private set; }

        public ObservableCollection<TrialBalanceModel> IncomeAccounts
        {
            get => _incomeAccounts;
            set
            {
                _incomeAccounts = value;
                OnPropertyChange(this, nameof(IncomeAccounts));
            }
        }
        public ObservableCollection<TrialBalanceModel> ExpenseAccount
        {
            get => _expenseAccount;
            set
            {
                _expenseAccount = value;
                OnPropertyChange(this, nameof(ExpenseAccount));
            }
        }
        public string StrDate => DateTime.Now.ToShortDateString();

        public decimal TotalIncome
        {
            get => _totalIncome;
            set
            {
                _totalIncome = value;
                OnPropertyChange(this, nameof(TotalIncome));
            }
        }
        public decimal TotalExpens
        {
            get => _totalExpens;
            set
            {
                _totalExpens = value;
                OnPropertyChange(this, nameof(TotalExpens));
            }
        }
        public decimal Profit
        {
            get => _profit;
            set
            {
                _profit = value;
                OnPropertyChange(this, nameof(Profit));
            }
        }
        public Brush ProfitColor
        {
            get => _profitColor;
            set
            {
                _profitColor = value;
                OnPropertyChange(this, nameof(ProfitColor));
            }
        }
        public bool CanExcute
        {
            get => _canExcute;
            set
            {
                _canExcute = value;
                OnPropertyChange(this, nameof(CanExcute));
            }
        }

        /// <summary>
        /// Loads the tree, then derives everything else from it. The Number == "3" filter, and the
        /// "4"/"5" one below it, total only the top-level rows, so a sub-account such as "31" is
        /// listed but not added again. Example: row "3" = 1000, "4" = 300, "5" = 200 gives
        /// TotalIncome 1000, TotalExpens 500, Profit 500, and a green colour.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                Response<List<TrialBalanceModel>> response;

                using (var app = await _services.InitializeAsync())
                {
                    response = await app.IncomeStatements.GetIncomeStatementAsync(GetSelectedDepartmentId(), IsConsolidated, IsConsolidated);
                }

                // On an invalid response, the lists, totals and _allAccountTree keep their
                // previous values.
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                _allAccountTree = response.Model;

                var incomeAccounts = response.Model
                    .Where(a => a.Number.StartsWith("3"));

                var expenseAccount = response.Model
                     .Where(a => a.Number.StartsWith("4") || a.Number.StartsWith("5"));

                IncomeAccounts.Replace(incomeAccounts);
                TotalIncome = incomeAccounts
                    .Where(i => i.Number == "3")
                    .Sum(i => i.Balance);

                ExpenseAccount.Replace(expenseAccount);
                TotalExpens = expenseAccount
                    .Where(e => e.Number == "4" || e.Number == "5")
                    .Sum(e => e.Balance);

                Profit = TotalIncome - TotalExpens;

                // Positive profit is green, negative red, and exactly zero black.
                if (Profit > 0)
                    ProfitColor = Brushes.Green;
                else if (Profit < 0)
                    ProfitColor = Brushes.Red;
                else
                    ProfitColor = Brushes.Black;
            }
            catch (Exception ex)
            {
                _services.LogError("IncomeStatement / IndexViewModel / LoadAsync ", null, ex);
            }
        }


        /// <summary>
        /// Captures the token before the call so SaveProfitAsync can tell whether a save has
        /// already succeeded since the command fired.
        /// </summary>
        private async Task SafeSaveProfitAsync()
        {
            var idempotentId = IdempotentId;
            await _services.SafeExcuteAsync<Guid>(SaveProfitAsync, idempotentId);
        }

        public async Task SaveProfitAsync(Guid idempotentId)
        {
            // A stale token means a save already completed and regenerated IdempotentId, so a
            // repeated call does nothing.
            if (idempotentId != IdempotentId)
                return;

            try
            {

                // Cleared for the whole save and restored in finally, even on early return or
                // exception.
                CanExcute = false;

                if (_allAccountTree.Count() == 0)
                {
                    _services.DisplayMessage(Core.Resources.Messages.EmptyAccountList);
                    return;
                }

                Response<bool> response;
                using (var app = await _services.InitializeAsync())
                {
                    // Sends the Profit computed by the last LoadAsync together with the current
                    // user's id.
                    response = await app.IncomeStatements.SaveProfitAsync(Profit, _currentUser.Id);
                }

                // The response is displayed whether valid or not; only a valid one goes on to the
                // report and the reset.
                _services.DisplayMessage(response);
                if (!response.IsValid)
                    return;

                // The report window receives this view model and is shown before the fields below
                // are cleared.
                var report = new IncomeStatementReport(this);
                report.Show();

                // A new token plus the cleared tree means the next save needs a new load first.
                IdempotentId = Guid.NewGuid();
                IncomeAccounts.Clear();
                TotalIncome = 0.000m;
                ExpenseAccount.Clear();
                TotalExpens = 0.000m;
                Profit = 0.000m;
                ProfitColor = Brushes.Black;
                _allAccountTree = new List<TrialBalanceModel>();
            }
            catch (Exception ex)
            {
                // Profit is logged with the exception so the value that failed to save is on
                // record.
                _services.LogError("IncomeStatement / IndexViewModel / SaveProfitAsync ", Profit, ex);
            }
            finally
            {
                CanExcute = true;
            }

        }

        /// <summary>
        /// Enables SaveCommand only for users with OwnerCreateProfit.
        /// </summary>
        private bool CanCreate()
        {
            return _currentUser.HasPermission(Core.EnumPermission.OwnerCreateProfit);
        }
    }
}
