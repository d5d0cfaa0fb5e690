/*
 * Payment method screen. A FormViewModel built over this IWindow is the DataContext and is awaited
 * through LoadAsync on each Loaded. GetControles returns the name, bank account and discount
 * boxes.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PaymentMehtod;

namespace IxdaLor.ERP.Wpf.View.PaymentMethod;

/// <summary>
/// Interaction logic for PaymentMethodIndex.xaml
/// </summary>
public partial class PaymentMethodIndex : UserControl, IWindow
{
    private readonly FormViewModel _viewModel;

    public PaymentMethodIndex()
    {
        InitializeComponent();
        _viewModel = new FormViewModel(this);
        DataContext = _viewModel;
        Loaded += async (s, e) => await _viewModel.LoadAsync();
    }

    public List<object> GetControles() => [TxtName, TxtBankAccountNumber, TxtDiscountPercentage];
}
