/*
 * Backs a balance sheet screen by loading account rows and splitting them into asset and liability
 * lists with their totals. The constructor builds its own service holder and binds RefreshCommand
 * to LoadAsync. For users of the main department it also starts loading the department list
 * without awaiting it. LoadAsync opens a short-lived service scope and requests rows for the
 * selected department and the consolidation flag. It then refills the existing Assets and
 * Liabilities collections by account-number prefix. Failures are logged rather than thrown.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Service;
using TalroNex.MVVM.ViewModel;
using System.Collections.ObjectModel;

namespace IxdaLor.ERP.Wpf.ViewModel.AccountingReports.BalanceSheet
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        private readonly IxdaLorApp.ERPServices _services;
        /// <summary>
        /// The user's IsMainDepartment flag decides whether departments are loaded and whether a
        /// department filter is sent.
        /// </summary>
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        /// <summary>
        /// Keeps the full, unsplit result of the last valid load.
        /// </summary>
        private IEnumerable<TrialBalanceModel> _allAccounts = new ObservableCollection<TrialBalanceModel>();
        private ObservableCollection<TrialBalanceModel> _assets = new();
        private decimal _totalAssets;
        private ObservableCollection<TrialBalanceModel> _liabilities = new();
        private decimal _totalLiabilities;
        private ObservableCollection<KeyValuePair> _departments = new();
        private KeyValuePair _selectedDepartment;
        private bool _isConsolidated = false;

        public IndexViewModel()
        {
            _services = new IxdaLorApp.ERPServices();
            // LoadAsync catches its own exceptions, so the async lambda does not leak them to the
            // command.
            RefreshCommand = new RelayCommand(async () => await LoadAsync());
            if (_currentUser.IsMainDepartment)
            {
                // Not awaited: the constructor returns before the departments arrive, and any
                // failure is only logged without a message.
                LoadDepartmentsAsync();
            }
        }
        public bool IsConsolidated
        {
            get => _isConsolidated;
            set
            {
                _isConsolidated = value;
                OnPropertyChange();
            }
        }
        public RelayCommand RefreshCommand { get; }
        public ObservableCollection<KeyValuePair> Departments
        {
            get => _departments;
            set
            {
                _departments = value;
                OnPropertyChange();
            }
        }
        public KeyValuePair SelectedDepartment
        {
            get => _selectedDepartment;
            set
            {
                _selectedDepartment = value;
                OnPropertyChange();
            }
        }
        public bool IsMainDepartment => _currentUser.IsMainDepartment;
        /// <summary>
        /// Returns null for non-main users, for no selection, or for a selection whose key is
        /// Guid.Empty. No department id is sent in those cases.
        /// </summary>
        private Guid? GetSelectedDepartmentId()
        {
            if (_currentUser.IsMainDepartment && SelectedDepartment != null && SelectedDepartment.Key != Guid.Empty)
            {
                return SelectedDepartment.Key;
            }
            return null;
        }
        private async Task LoadDepartmentsAsync()
        {
            try
            {
                Response<List<KeyValuePair>> result;
                // The result is captured outside the using block so the scope is disposed before
                // the model is read.
                using (var app = await _services.InitializeAsync(false))
                {
                    result = await app.Department.IndexAsync();
                }

                // An invalid or empty answer silently leaves Departments as it was.
                if (!result.IsValid || result.Model == null) return;

                // Fills the existing collection through Replace instead of the setter, so no
                // Departments change notification is raised.
                Departments.Replace(result.Model);
            }
            catch (Exception ex)
            {
                _services.LogErrorWithoutDisplayMessage("BalanceSheet / LoadDepartmentsAsync", null, ex);
            }
        }
        /// <summary>
        /// Recomputed on every read from the local clock in the current culture's short date
        /// format.
        /// </summary>
        public string StrDate
        {
            get
            {
                return DateTime.Now.ToShortDateString();
            }
        }

        public ObservableCollection<TrialBalanceModel> Assets
        {
            get => _assets;
            set
            {
                _assets = value;
                OnPropertyChange(nameof(Assets));
            }
        }

        public decimal TotalAssets
        {
            get => _totalAssets;
            set
            {
                _totalAssets = value;
                OnPropertyChange(nameof(TotalAssets));
            }
        }

        public ObservableCollection<TrialBalanceModel> Liabilities
        {
            get => _liabilities;
            set
            {
                _liabilities = value;
                OnPropertyChange(nameof(Liabilities));
            }
        }
        public decimal TotalLiabilities
        {
            get => _totalLiabilities;
            set
            {
                _totalLiabilities = value;
                OnPropertyChange(nameof(TotalLiabilities));
            }
        }

        public async Task LoadAsync()
        {
            try
            {
                Response<IEnumerable<TrialBalanceModel>> result;
                using (var app = await _services.InitializeAsync(false))
                {
                    // The same IsConsolidated value is passed for both boolean arguments.
                    result = await app.BalanceSheets.GetBalanceSheetAsync(GetSelectedDepartmentId(), IsConsolidated, IsConsolidated);
                }
                // On failure the message is shown, and the previous lists and totals stay in
                // place.
                if (!result.IsValid)
                {
                    _services.DisplayMessage(result);
                    return;
                }
                _allAccounts = result.Model;

                // These are deferred queries, so each is filtered again by Replace and by Sum.
                // Numbers "1", "101" and "50201" count as assets, while "501" does not.
                var assets = result.Model.Where(a => a.Number.StartsWith("1") || a.Number.StartsWith("502"));
                var liabilities = result.Model.Where(a => a.Number.StartsWith("2"));


                Assets.Replace(assets);
                // Only the rows numbered exactly 1 and 502 are summed. For example, 1 (500), 101
                // (300) and 502 (20) give 520.
                TotalAssets = assets.Where(i => i.Number == "1" || i.Number == "502")
                    .Sum(i => i.Balance);


                Liabilities.Replace(liabilities);
                // Likewise, only the row numbered exactly 2 feeds the liability total.
                TotalLiabilities = liabilities.Where(e => e.Number == "2").Sum(e => e.Balance);
            }
            catch (Exception ex)
            {
                // Unlike the department load, this uses LogError rather than the no-message
                // variant.
                _services.LogError("BalanceSheet / IndexViewModel / LoadAsync ", null, ex);
            }
        }
    }
}
