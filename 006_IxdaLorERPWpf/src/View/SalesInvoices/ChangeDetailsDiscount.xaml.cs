/*
 * Dialog for entering a new reduction value, bound to whichever of two view models it was
 * constructed with. Each constructor sets exactly one of the two fields and uses it as the
 * DataContext, and the reduction box gets focus once the window loads. On Enter the chosen view
 * model applies the value, and NewReduction then decides whether the window closes or focus
 * returns to the box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;

namespace IxdaLor.ERP.Wpf.View.SalesInvoices
{
    /// <summary>
    /// Interaction logic for ChangeDetailsDiscount.xaml
    /// </summary>
    public partial class ChangeDetailsDiscount : Window
    {
        private readonly FormViewModel _viewModel;
        /// <summary>
        /// Only one of these is non-null per instance, and the Enter handler checks _viewModel
        /// first.
        /// </summary>
        private readonly SecondFormViewModel _secondViewModel;

        public ChangeDetailsDiscount(FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;

            Loaded += ChangeDetailsDiscount_Loaded;
        }
        public ChangeDetailsDiscount(SecondFormViewModel secondViewModel)
        {
            InitializeComponent();
            _secondViewModel = secondViewModel;
            DataContext = _secondViewModel;

            Loaded += ChangeDetailsDiscount_Loaded;
        }

        private void ChangeDetailsDiscount_Loaded(object sender, RoutedEventArgs e)
        {
            TxtReduction.Focus();
        }

        private void TxtReduction_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Marking Enter as handled keeps later handlers on the route from also reacting to
                // it.
                e.Handled = true;

                if (_viewModel != null)
                {
                    _viewModel.OnNewReductionChange();
                    // NewReduction is read after OnNewReductionChange runs, so it reflects the
                    // value the view model kept: 0 closes the dialog, while -1 keeps it open.
                    if (_viewModel.NewReduction >= 0)
                    {
                        Close();
                    }
                    else
                    {
                        TxtReduction.Focus();
                    }
                }
                else if (_secondViewModel != null)
                {
                    _secondViewModel.OnNewReductionChange();
                    if (_secondViewModel.NewReduction >= 0)
                    {
                        Close();
                    }
                    else
                    {
                        TxtReduction.Focus();
                    }
                }
            }
        }
    }
}
