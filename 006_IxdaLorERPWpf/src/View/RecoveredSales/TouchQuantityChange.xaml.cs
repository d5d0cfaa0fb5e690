/*
 * A touch pad for entering a new quantity, with its own ChangeQuantityViewModel. Its button writes
 * IntegerNewQuantity to the sales view model's NewQuantity and then calls OnNewQuantityChange, the
 * same call the keyboard dialog makes on Enter.
 */
using IxdaLor.ERP.Wpf.ViewModel.RecoveredSales;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.RecoveredSales;

/// <summary>
/// Interaction logic for TouchQuantityChange.xaml
/// </summary>
public partial class TouchQuantityChange : Window
{
    private readonly ChangeQuantityViewModel _viewModel;
    private readonly FormViewModel _recoveredSalesViewModel;

    public TouchQuantityChange(FormViewModel recoveredSalesViewModel)
    {
        InitializeComponent();
        _recoveredSalesViewModel = recoveredSalesViewModel;
        _viewModel = new();
        DataContext = _viewModel;
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        _recoveredSalesViewModel.NewQuantity = _viewModel.IntegerNewQuantity;
        _recoveredSalesViewModel.OnNewQuantityChange();

        Close();
    }
}
