/*
 * A modal dialog where the user types a new quantity for the selected recovered-sale detail. It
 * binds directly to the caller's FormViewModel. Enter in TxtQuantity asks that view model to apply
 * the quantity, and the dialog closes only when the view model raises SuccessChangeQuantity.
 */
using IxdaLor.ERP.Wpf.ViewModel.RecoveredSales;
using System.Windows;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.RecoveredSales;

/// <summary>
/// Interaction logic for ChangeRecoveredDetailsQuantity.xaml
/// </summary>
public partial class ChangeRecoveredDetailsQuantity : Window
{
    private readonly FormViewModel _viewModel;

    public ChangeRecoveredDetailsQuantity(FormViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        DataContext = viewModel;
        Loaded += ChangeRecoveredDetailsQuantity_Loaded;
        _viewModel.SuccessChangeQuantity += _viewModel_SuccessChangeQuantity;
    }

    private void _viewModel_SuccessChangeQuantity()
    {
        Close();
    }

    private void ChangeRecoveredDetailsQuantity_Loaded(object sender, RoutedEventArgs e)
    {
        TxtQuantity.Focus();
        TxtQuantity.SelectAll();

        // This second pair runs last, so keyboard focus ends on TxtPiceQuantity with its text
        // selected.
        TxtPiceQuantity.Focus();
        TxtPiceQuantity.SelectAll();
    }

    private void TxtQuantity_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            _viewModel.OnNewQuantityChange();
        }
    }
}
