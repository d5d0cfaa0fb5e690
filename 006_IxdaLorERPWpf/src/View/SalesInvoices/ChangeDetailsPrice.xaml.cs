/*
 * Dialog for entering a new price, bound to whichever of two view models it was constructed with;
 * each constructor sets one field and leaves the other null. The price box is focused on load. On
 * Enter the view model applies the price, and NewPrice then decides the outcome: zero or more
 * closes the window, while a negative value keeps it open with the box refocused and its text
 * selected, so the next typing replaces it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;

namespace IxdaLor.ERP.Wpf.View.SalesInvoices
{
    /// <summary>
    /// Interaction logic for ChangeDetailsPrice.xaml
    /// </summary>
    public partial class ChangeDetailsPrice : Window
    {
        private readonly FormViewModel _viewModel;
        /// <summary>
        /// The KeyDown handler tests _viewModel before this field.
        /// </summary>
        private readonly SecondFormViewModel _secondViewModel;

        public ChangeDetailsPrice(FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;

            Loaded += ChangeDetailsPrice_Loaded;
        }
        public ChangeDetailsPrice(SecondFormViewModel secondViewModel)
        {
            InitializeComponent();
            _secondViewModel = secondViewModel;
            DataContext = _secondViewModel;

            Loaded += ChangeDetailsPrice_Loaded;
        }

        private void ChangeDetailsPrice_Loaded(object sender, RoutedEventArgs e)
        {
            TxtPrice.Focus();
        }

        private void TxtPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;

                if (_viewModel != null)
                {
                    _viewModel.OnNewPriceChange();
                    // The check reads NewPrice after OnNewPriceChange has run, so a price of 0
                    // closes the dialog and -2 does not.
                    if (_viewModel.NewPrice >= 0)
                    {
                        Close();
                    }
                    else
                    {
                        TxtPrice.Focus();
                        TxtPrice.SelectAll();
                    }
                }
                else if (_secondViewModel != null)
                {
                    _secondViewModel.OnNewPriceChange();
                    if (_secondViewModel.NewPrice >= 0)
                    {
                        Close();
                    }
                    else
                    {
                        TxtPrice.Focus();
                        TxtPrice.SelectAll();
                    }
                }
            }
        }
    }
}
