/*
 * Lets a user pick a date range and request a profit report, and holds a set of bindable decimal
 * report figures for a view to show. SearchCommand runs SearchAsync only when the shared current
 * user has the OwnerProfitReport permission. SearchAsync packs StartDate and EndDate into a
 * FilterModel and sends it through a short-lived application scope from ERPServices. An invalid
 * response is shown to the user through ERPServices, and any exception is logged with the filter.
 * Every property setter raises a change notification under its own name, so bindings refresh on
 * each assignment.
 */
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.AccountReports;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Service;
using System;
using System.Threading.Tasks;
using System.Windows;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Wpf.ViewModel.AccountReports
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        private readonly ERPServices _services;
        /// <summary>
        /// Process-wide current-user instance; CanExcute reads the permission from it each time the
        /// command asks.
        /// </summary>
        private readonly ERP.Application.Contracts.ICurrentUser _currentUser = WpfCurrentUser.Shared;

        /// <summary>
        /// Both dates default to the moment the view model is built, so a search run without
        /// touching them covers a range from that moment to itself.
        /// </summary>
        private DateTime _startDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;

        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
                OnPropertyChange(this, nameof(StartDate));
            }
        }
        public DateTime EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                OnPropertyChange(this, nameof(EndDate));
            }
        }



        #region Report Propertyes
        /// <summary>
        /// Report figures for binding; each setter stores the value and notifies, with no
        /// validation, so negative or zero amounts are passed through as given.
        /// </summary>
        private decimal _salesInvoiceProfit;
        public decimal SalesInvoiceProfit
        {
            get { return _salesInvoiceProfit; }
            set
            {
                _salesInvoiceProfit = value;
                OnPropertyChange(this, nameof(SalesInvoiceProfit));
            }
        }

        private decimal _purchaseExpenses;
        public decimal PurchaseExpenses
        {
            get { return _purchaseExpenses; }
            set
            {
                _purchaseExpenses = value;
                OnPropertyChange(this, nameof(PurchaseExpenses));
            }
        }

        private decimal _earnedDiscount;
        public decimal EarnedDiscount
        {
            get { return _earnedDiscount; }
            set
            {
                _earnedDiscount = value;
                OnPropertyChange(this, nameof(EarnedDiscount));
            }
        }

        private decimal _allowedDiscount;
        public decimal AllowedDiscount
        {
            get { return _allowedDiscount; }
            set
            {
                _allowedDiscount = value;
                OnPropertyChange(this, nameof(AllowedDiscount));
            }
        }

        private decimal _recoveredPurchase;
        public decimal RecoveredPurchase
        {
            get { return _recoveredPurchase; }
            set
            {
                _recoveredPurchase = value;
                OnPropertyChange(this, nameof(RecoveredPurchase));
            }
        }

        private decimal _recoveredSales;
        public decimal RecoveredSales
        {
            get { return _recoveredSales; }
            set
            {
                _recoveredSales = value;
                OnPropertyChange(this, nameof(RecoveredSales));
            }
        }

        private decimal _generalExpenses;
        public decimal GeneralExpenses
        {
            get { return _generalExpenses; }
            set
            {
                _generalExpenses = value;
                OnPropertyChange(this, nameof(GeneralExpenses));
            }
        }
        private decimal _netProfit;
        public decimal NetProfit
        {
            get { return _netProfit; }
            set
            {
                _netProfit = value;
                OnPropertyChange(this, nameof(NetProfit));
            }
        }
        private decimal _wagesAndSalaries;
        public decimal WagesAndSalaries
        {
            get { return _wagesAndSalaries; }
            set
            {
                _wagesAndSalaries = value;
                OnPropertyChange(this, nameof(WagesAndSalaries));
            }
        }

        #endregion

        public IndexViewModel()
        {
            // ERPServices is created per view model and is the only route to the application
            // scope, messages and logging used below.
            _services = new ERPServices();
            // The command pairs SearchAsync with the permission check, so the search is bound to
            // the user's rights rather than to any input state.
            SearchCommand = new RelayCommand(SearchAsync, CanExcute);
        }

        /// <summary>
        /// Reads the current date range into a filter, calls LoadProfitReportAsync inside a using
        /// scope, then stops early on an invalid response or on a null model.
        /// </summary>
        public async Task SearchAsync()
        {
            var model = new FilterModel
            {

                StartDate = StartDate,
                EndDate = EndDate,
            };

            try
            {
                Response<OutputModel> res;

                // The scope is disposed as soon as the report call returns; only the response
                // outlives it.
                using (var app = await _services.InitializeAsync())
                {
                    res = await app.AccountReports.LoadProfitReportAsync(model);
                }

                // Invalid responses are shown to the user instead of being thrown, and the method
                // returns without touching any report property.
                if (!res.IsValid)
                {
                    _services.DisplayMessage(res);
                    return;
                }

                if (res.Model is null)
                    return;
            }
            catch (Exception ex)
            {
                // The exception is swallowed after logging; the filter is logged with it so the
                // failing date range is on record.
                _services.LogError(" ProfitReport / IndexViewModel / SearchAsync ", model, ex);
            }
        }

        public RelayCommand SearchCommand { get; }

        /// <summary>
        /// Grants the search only to users holding OwnerProfitReport.
        /// </summary>
        private bool CanExcute()
        {
            return _currentUser.HasPermission(Core.EnumPermission.OwnerProfitReport);
        }
    }

}
