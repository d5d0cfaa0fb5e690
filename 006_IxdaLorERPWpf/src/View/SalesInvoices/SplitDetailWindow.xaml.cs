/*
 * Serves as the split-detail dialog for both sales and purchase invoice view models: each
 * constructor stores one view model, makes it the DataContext and closes the window when that view
 * model raises SuccessSplitDetail. Pressing Enter moves from quantity to price, then runs the
 * stored view model's SplitDetailCommand.
 */
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
using FormViewModel = IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices.FormViewModel;
using System;
using System.Windows;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.SalesInvoices;

public partial class SplitDetailWindow : Window
{
    /// <summary>
    /// Only the field matching the constructor used is set; the other stays null, which the key
    /// handler and OnClosed check.
    /// </summary>
    private readonly SecondFormViewModel _salesViewModel;
    private readonly FormViewModel _purchaseViewModel;
    public SplitDetailWindow(SecondFormViewModel viewModel)
    {
        InitializeComponent();
        _salesViewModel = viewModel;
        Bind(viewModel);
        _salesViewModel.SuccessSplitDetail += Close;
    }

    public SplitDetailWindow(FormViewModel viewModel)
    {
        InitializeComponent();
        _purchaseViewModel = viewModel;
        Bind(viewModel);
        _purchaseViewModel.SuccessSplitDetail += Close;
    }

    private void Bind(object viewModel)
    {
        DataContext = viewModel;
        // Focus is deferred to Loaded because the text box cannot take keyboard focus before the
        // window is shown.
        Loaded += (s, e) => TxtSplitQuantity.Focus();
    }

    private void TxtSplitQuantity_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter) return;
        // Marking the key handled stops Enter from being processed further by other handlers.
        e.Handled = true;
        TxtSplitPrice.Focus();
    }

    private void TxtSplitPrice_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter) return;
        e.Handled = true;
        // The sales view model is checked first; the purchase one is used only when no sales view
        // model was given.
        if (_salesViewModel != null)
        {
            _salesViewModel.SplitDetailCommand.Execute(null);
        }
        else
        {
            _purchaseViewModel?.SplitDetailCommand.Execute(null);
        }
    }

    protected override void OnClosed(EventArgs e)
    {
        if (_salesViewModel != null)
        {
            // Removing the handler keeps the view model from holding this closed window and
            // calling Close on it again.
            _salesViewModel.SuccessSplitDetail -= Close;
        }
        if (_purchaseViewModel != null)
        {
            _purchaseViewModel.SuccessSplitDetail -= Close;
        }
        base.OnClosed(e);
    }
}
