/*
 * A touch pad for entering a new paid value, with its own ChangePaidValueViewModel. Its button
 * copies DecimalNewPaidValue into the sales view model's PaidValue and then closes; closing the
 * window any other way leaves PaidValue unchanged.
 */
using IxdaLor.ERP.Wpf.ViewModel.RecoveredSales;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.RecoveredSales;

/// <summary>
/// Interaction logic for TouchPaidValueChange.xaml
/// </summary>
public partial class TouchPaidValueChange : Window
{
    private readonly ChangePaidValueViewModel _viewModel;
    private readonly FormViewModel _recoveredSalesViewModel;

    public TouchPaidValueChange(FormViewModel recoveredSalesViewModel)
    {
        InitializeComponent();
        _recoveredSalesViewModel = recoveredSalesViewModel;
        _viewModel = new();
        DataContext = _viewModel;
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        _recoveredSalesViewModel.PaidValue = _viewModel.DecimalNewPaidValue;

        Close();
    }
}
