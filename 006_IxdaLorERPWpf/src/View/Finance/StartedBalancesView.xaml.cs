/*
 * Code-behind for an opening balances entry form. It creates a StartedBalances view model as its
 * DataContext, loads it when the control is loaded, and steers keyboard focus through the entry
 * fields. Text from the AutoCompleter goes to the view model's SearchAccountName, and focus
 * returns to the AutoCompleter after loading and after each CreateComplete. Enter moves on to
 * SelectedNature, and then to Balance, only once an account and a nature above zero are chosen.
 * Customer and supplier short forms open as modal dialogs, and a successful create adds the new
 * account to Accounts and selects it.
 */
using DotNetKit.Windows.Controls;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Customer;
using IxdaLor.ERP.Wpf.ViewModel.StartedBalances;
using IndexViewModel = IxdaLor.ERP.Wpf.ViewModel.StartedBalances.IndexViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.Finance
{
    /// <summary>
    /// Interaction logic for StartedBalancesView.xaml
    /// </summary>
    public partial class StartedBalancesView : UserControl
    {
        private readonly IndexViewModel _viewModel;
        public StartedBalancesView()
        {
            InitializeComponent();

            _viewModel = new IndexViewModel();
            DataContext = _viewModel;

            #region Customer

            // The callback receives the combo's search text and stores it on the view model.
            AutoCompleter.Setting = new IxdaLor.ERP.Wpf.Controls.AutoCompleteComboBoxSetting(s => 
            {
                _viewModel.SearchAccountName = s;
            });

            #endregion

            //Events
            this.Loaded += SecondSalesInvoiceForm_Loaded;
            // Sends focus back to the account box after each completed create, so the next balance
            // can be entered straight away.
            _viewModel.CreateComplete += ViewModel_CreateComplete;
        }

        private async void SecondSalesInvoiceForm_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is set only after loading has finished.
            await _viewModel.LoadAsync();

            //set focus to Customer
            this.FocusCmb();
        }

        private void ViewModel_CreateComplete()
        {
            //set focus to Customer
            this.FocusCmb();
        }
        private void FocusCmb()
        {
            this.AutoCompleter.Focus();
        }
        private void AutoCompleter_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter with no account chosen leaves focus where it is.
            if (e.Key == Key.Enter && _viewModel.SelectedAccount != null)
                this.SelectedNature.Focus();
        }
        private void SelectedNature_KeyDown(object sender, KeyEventArgs e)
        {
            // A nature of zero or below keeps focus on this field.
            if (e.Key == Key.Enter && _viewModel.SelectedNature > 0)
                this.Balance.Focus();
        }
        private void BtnAddCustomer_Click(object sender, RoutedEventArgs e)
        {
            Customer.CustomerShortFormView customerShortForm = new Customer.CustomerShortFormView();
            customerShortForm.OnSuccessCreate += ShortCreateCustomer_OnSuccessCreate;
            // ShowDialog blocks until the form closes, so focus returns to the account box only
            // afterwards, whether or not a customer was created.
            customerShortForm.ShowDialog();

            this.FocusCmb();
        }
        private void ShortCreateCustomer_OnSuccessCreate(object? sender, SuccessCreateEventArgs e)
        {
            _viewModel.Accounts.Add(new Core.Shared.KeyValuePair() { Key = e.Customer.AccountId, Value = e.Customer.Name });
            // Selects the first entry whose key equals the new customer's AccountId. This is the
            // item just added, unless an entry with that key was already in the list.
            _viewModel.SelectedAccount = _viewModel.Accounts.FirstOrDefault(c => c.Key == e.Customer.AccountId);

        }

        private void BtnAddSupplier_Click(object sender, RoutedEventArgs e)
        {
            Supplier.SupplierShortFormView supplierShortForm = new Supplier.SupplierShortFormView();
            supplierShortForm.OnSuccessCreate += ShortCreateSupplier_OnSuccessCreate;
            supplierShortForm.ShowDialog();

            this.FocusCmb();
        }
        private void ShortCreateSupplier_OnSuccessCreate(object? sender, Core.Shared.KeyValuePair e)
        {
            _viewModel.Accounts.Add(e);
            // Picks the first item in Accounts that compares equal to e under ==.
            _viewModel.SelectedAccount = _viewModel.Accounts.FirstOrDefault(c => c == e);
        }
        private void LookupCombo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // وقتی Enter را در هدر (بازشده یا باز) می‌زنیم → برو Balance (عنصر بعدی در TabOrder کارت)
            if (e.Key == Key.Enter && sender is ComboBox cb)
            {
                // فقط اگر dropdown باز نیست → Focus بده
                if (!cb.IsDropDownOpen)
                {
                    // Marking the key as handled stops the ComboBox from processing Enter itself.
                    // When the dropdown is open, this branch is skipped and Enter is left to the
                    // ComboBox.
                    e.Handled = true;
                    cb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next) { Wrapped = true });
                }
            }
        }
    }
}
