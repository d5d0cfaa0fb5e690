/*
 * Quick customer-entry dialog driven by the keyboard. The window subscribes to its view model's
 * close and created events and focuses the autocompleter on load. Enter then moves the user from
 * the autocompleter to the phone box, to the sale type, and finally triggers creation. On success
 * it re-raises the view model's event with itself as sender and then closes, so subscribers
 * receive the new customer before the window goes away.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Customer;

namespace IxdaLor.ERP.Wpf.View.Customer
{
    /// <summary>
    /// Interaction logic for CustomerShortFormView.xaml
    /// </summary>
    public partial class CustomerShortFormView : Window, IWindow
    {
        private readonly ERPServices _services;
        private readonly ShortFromViewModel _viewModel;


        /// <summary>
        /// Starting with an empty delegate means the Invoke below always has a target, even when
        /// nobody has subscribed.
        /// </summary>
        public event EventHandler<SuccessCreateEventArgs> OnSuccessCreate = delegate { };

        public CustomerShortFormView()
        {
            InitializeComponent();
            _services = new ERPServices();
            _viewModel = new ShortFromViewModel(this);
            DataContext = _viewModel;
            _viewModel.CloseFrom += CloseFrameHander;
            _viewModel.OnSuccessCreate += _viewModel_OnSuccessCreate;

            Loaded += BoxForm_Loaded;
        }

        private void BoxForm_Loaded(object sender, RoutedEventArgs e)
        {
            AutoCompleterSupplier.Focus();
        }

        private void _viewModel_OnSuccessCreate(object sender, SuccessCreateEventArgs e)
        {
            OnSuccessCreate.Invoke(this, e);
            Close();
        }

        public List<object> GetControles()
        {
            return [TxtCustomerName];
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _services.DisplayWindowsKeyboard();

            TxtCustomerName.Focus();
        }

        private void CloseFrameHander(object sender, EventArgs e)
        {
            Close();
        }

        private void AutoCompleterSupplier_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter && e.Key != Key.Return) return;

            // The focus change is queued at Background priority, so it runs after pending input
            // work. The key is not marked handled, so the autocompleter still gets its own Enter.
            Dispatcher.BeginInvoke(() =>
            {
                TxtPhone.Focus();
                TxtPhone.SelectAll();
            }, DispatcherPriority.Background);
        }
        private void TxtPhone_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter && e.Key != Key.Return)
                return;

            // Marking the key handled stops this Enter from being processed further once focus has
            // moved on.
            e.Handled = true;
            CmbSaleType.Focus();
        }

        private void CmbSaleType_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter && e.Key != Key.Return) return;

            // While the drop-down is open, Enter is left to the combo box to pick an item. Only an
            // Enter with the list closed creates the customer.
            if (CmbSaleType.IsDropDownOpen) return;

            e.Handled = true;
            _viewModel.CreateCommand.ExecuteAsync();
        }
    }
}
