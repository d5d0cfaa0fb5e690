/*
 * Shows a trial balance as grid rows and totals its debit and credit columns.
 * LoadTrialBalanceAsync fetches the balance, optionally for a chosen department and consolidated,
 * and converts it with ToGrids into AccountingReportGrid rows. It then sums Debtor and Creditor
 * over only the single-digit account numbers. Each row's colour depends on the length of its
 * account number, which marks its depth in the account tree. Main-department users get a
 * department list loaded in the background at construction, and RefreshCommand reloads the
 * balance.
 */
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.AccountingReports;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.AccountingReports
{
    public class AccountingReportGrid
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public decimal Debtor { get; set; }
        public decimal Creditor { get; set; }

        /// <summary>
        /// Picks the colour from the number's length alone, so "1" is gold, "12" pale green and
        /// "123" spring green. Length 4, and any length above 5, falls to white. A colour is
        /// returned as a hex ARGB string or a named colour, both of which a WPF brush binding can
        /// take.
        /// </summary>
        public string RowColor
        {
            get
            {
                switch (Number.Length)
                {
                    case 1: return "#FFFFD700";//Gold
                    case 2: return "PaleGreen";//PaleGreen
                    case 3: return "#FF00FF7F";//SpringGreen
                    case 5: return "#FF00FFFF";//Cyan
                    default: return "#FFFFFFFF";//White
                }
            }
        }
    }
    public class IndexViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services ;
        /// <summary>
        /// Refilled in place with Replace, so the bound grid keeps the same collection instance.
        /// </summary>
        private ObservableCollection<AccountingReportGrid> _trialBalanceRows = new ObservableCollection<AccountingReportGrid>();
        decimal sumDebtor;
        decimal sumCreditor;

        private ObservableCollection<KeyValuePair> _departments = new ObservableCollection<KeyValuePair>();
        private KeyValuePair _selectedDepartment;
        private bool _isConsolidated;

        private readonly ERP.Application.Contracts.ICurrentUser _currentUser = WpfCurrentUser.Shared;

        public IndexViewModel()
        {
            _services = new ERPServices();
            RefreshCommand = new RelayCommand(async () => await LoadTrialBalanceAsync());
            if (_currentUser.IsMainDepartment)
            {
                // Not awaited; LoadDepartmentsAsync logs its own failures without showing a
                // message.
                _ = LoadDepartmentsAsync();
            }
        }
        public ObservableCollection<AccountingReportGrid> TrialBalanceRows
        {
            get => _trialBalanceRows;
            set
            {
                _trialBalanceRows = value;
                OnPropertyChange(this, nameof(TrialBalanceRows));
            }
        }
        public string StrDate => DateTime.Now.ToShortDateString();

        public decimal SumDebtor
        {
            get => sumDebtor;
            set
            {
                sumDebtor = value;
                OnPropertyChange(this, nameof(SumDebtor));
            }
        }
        public decimal SumCreditor
        {
            get => sumCreditor;
            set
            {
                sumCreditor = value;
                OnPropertyChange(this, nameof(SumCreditor));
            }
        }
        
        public bool IsMainDepartment { get { return _currentUser.IsMainDepartment; } }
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

        /// <summary>
        /// Yields null, meaning no department filter, for users outside the main department, when
        /// nothing is selected, or when the selected key is Guid.Empty.
        /// </summary>
        private Guid? GetSelectedDepartmentId()
        {
            if (!_currentUser.IsMainDepartment || SelectedDepartment == null || SelectedDepartment.Key == Guid.Empty)
                return null;

            return SelectedDepartment.Key;
        }
        /// <summary>
        /// Replaces Departments only on a valid, non-null response; otherwise the list is left
        /// unchanged.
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
                _services.LogErrorWithoutDisplayMessage("TrialBalance / LoadDepartmentsAsync", null, ex);
            }
        }
        /// <summary>
        /// On an invalid response the message is shown and the previous rows and sums stay in
        /// place; exceptions are logged and not rethrown.
        /// </summary>
        public async Task LoadTrialBalanceAsync()
        {
            try
            {
                Response<IEnumerable<TrialBalanceModel>> response;
                using (var app = await _services.InitializeAsync())
                {
                    response = await app.AccountingReports.GetTrialBalanceAsync(GetSelectedDepartmentId(), IsConsolidated, IsConsolidated);
                }

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }

                TrialBalanceRows.Replace(response.Model.ToGrids());

                // Only one-character numbers, the top-level accounts, are summed, so sub-accounts
                // are not counted twice. Example: "1" with debtor 500 and "11" with debtor 500
                // give SumDebtor 500.
                SumDebtor = TrialBalanceRows
                   .Where(r => r.Number.Length == 1)
                   .Sum(r => r.Debtor);

                SumCreditor = TrialBalanceRows
                   .Where(r => r.Number.Length == 1)
                   .Sum(r => r.Creditor);
            }
            catch (Exception ex)
            {
                _services.LogError("AccountingReports / IndexViewModel / LoadTrialBalanceAsync ", null, ex);
            }

        }
    }
}
