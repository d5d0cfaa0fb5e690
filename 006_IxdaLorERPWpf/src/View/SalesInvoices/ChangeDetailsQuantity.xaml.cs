/*
 * Dialog for entering a new quantity, bound to whichever of two view models it was constructed
 * with. Each constructor also calls SetVisibiltyEditQuantity on its view model before the window
 * is shown. Unlike the price and reduction dialogs, acceptance depends on the awaited bool that
 * OnNewQuantityChange returns, not on a value check here: true closes the window, and false
 * refocuses the quantity box with its text selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;

namespace IxdaLor.ERP.Wpf.View.SalesInvoices
{
    /// <summary>
    /// Interaction logic for ChangeDetailsQuantity.xaml
    /// </summary>
    public partial class ChangeDetailsQuantity : Window
    {
        private readonly FormViewModel _viewModel;
        /// <summary>
        /// One of the two fields stays null.
        /// </summary>
        private readonly SecondFormViewModel _secondViewModel;

        public ChangeDetailsQuantity(FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;
            _viewModel.SetVisibiltyEditQuantity();

            Loaded += ChangeDetailsQuantity_Loaded;
        }
        public ChangeDetailsQuantity(SecondFormViewModel secondViewModel)
        {
            InitializeComponent();
            _secondViewModel = secondViewModel;
            DataContext = _secondViewModel;
            _secondViewModel.SetVisibiltyEditQuantity();

            Loaded += ChangeDetailsQuantity_Loaded;
        }

        private void ChangeDetailsQuantity_Loaded(object sender, RoutedEventArgs e)
        {
            TxtQuantity.Focus();
            TxtQuantity.SelectAll();

            // Focus moves twice and the second call wins, so TxtPiceQuantity is the box that is
            // focused and selected when the window opens.
            TxtPiceQuantity.Focus();
            TxtPiceQuantity.SelectAll();
        }

        private async void TxtQuantity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;

                if(_viewModel != null)
                {
                    // The await hands control back to the dispatcher until the check completes,
                    // then resumes here on the UI thread to either close or refocus.
                    bool isAccepted = await _viewModel.OnNewQuantityChange();
                    if (isAccepted)
                    {
                        Close();
                    }
                    else
                    {
                        TxtQuantity.Focus();
                        TxtQuantity.SelectAll();
                    }
                }    
                else if(_secondViewModel != null)
                {
                    bool isAccepted = await _secondViewModel.OnNewQuantityChange();
                    if (isAccepted)
                    {
                        Close();
                    }
                    else
                    {
                        TxtQuantity.Focus();
                        TxtQuantity.SelectAll();
                    }
                }       
            }
        }
    }
}
