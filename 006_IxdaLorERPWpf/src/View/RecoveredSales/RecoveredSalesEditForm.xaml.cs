/*
 * Edit view for one existing recovered sale, identified by the Guid passed in. It builds a
 * FormViewModel for that id and loads it in edit mode once the control is loaded. F1 or the
 * quantity button opens a quantity dialog on the selected detail, F2 changes that detail's measure
 * unit, and the paid-value button opens a touch pad. Every dialog receives this same view model,
 * so values they write show up here without further copying.
 */
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.RecoveredSales;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.RecoveredSales;

/// <summary>
/// Interaction logic for RecoveredSalesEditForm.xaml
/// </summary>
public partial class RecoveredSalesEditForm : UserControl, IWindow
{
    private readonly FormViewModel _viewModel;
    private readonly ERPServices _service;

    public Guid Id { get; }

    public RecoveredSalesEditForm(Guid id)
    {
        InitializeComponent();
        _viewModel = new FormViewModel(this, id);
        DataContext = _viewModel;
        _service = new ERPServices();
        _viewModel.SearchItemChange += _viewModel_SearchItemChange;
        _viewModel.LocalSearchItemChange += _viewModel_LocalSearchItemChange;
        Loaded += RecoveredSalesForm_Loaded;
        Id = id;
    }

    private async void RecoveredSalesForm_Loaded(object sender, RoutedEventArgs e)
    {
        await _viewModel.LoadEditAsync();
        FocusCmb();
    }

    private void _viewModel_SearchItemChange()
    {
        FocusCmb();
    }

    public List<object> GetControles()
    {
        return new List<object>
        {
            TxtNumber
        };
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.F1)
        {
            // Only F1 is marked handled, so F2 and every other key continue on to the focused
            // control after this override.
            e.Handled = true;

            if (_viewModel.SelectedRecoveredDetail != null)
            {
                // ShowDialog blocks until that dialog closes, which happens once the view model
                // reports a successful quantity change.
                ChangeRecoveredDetailsQuantity detailsQuantity = new(_viewModel);
                detailsQuantity.ShowDialog();
            }
            else
            {
                _service.DisplayMessage(Core.Resources.Messages.SelectRecoveredSales);
            }
        }

        else if (e.Key == Key.F2)
        {
            if (_viewModel.SelectedRecoveredDetail != null)
            {
                _viewModel.ChangeSelectedRecoveredDetailMeasureUnit();
            }
            else
            {
                _service.DisplayMessage(Core.Resources.Messages.SelectRecoveredSales);
            }
        }

        base.OnPreviewKeyDown(e);
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel.SelectedRecoveredDetail != null)
        {
            TouchQuantityChange change = new(_viewModel);
            change.ShowDialog();
        }
        else
        {
            _service.DisplayMessage(Core.Resources.Messages.SelectRecoveredSales);
        }

        SetFocusToLocalSearchControls();
    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
        // Unlike the quantity paths, no selected detail is needed here; the pad writes straight
        // into the view model's PaidValue.
        TouchPaidValueChange change = new(_viewModel);
        change.ShowDialog();
    }

    private void FocusCmb()
    {
        if ((object)_viewModel.SelectedProductSearch is not null)
        {
        }
    }

    private void LItemBarcodeTxt_KeyDown(object sender, KeyEventArgs e)
    {
        // Enter always runs the barcode search here, and only while SalesDetailRows holds at least
        // one row; with no rows the key does nothing.
        if (e.Key == Key.Enter && _viewModel.SalesDetailRows.Count > 0)
        {
            _viewModel.SearchInSalesInvoiceByBarcode();
            if (_viewModel.SalesDetailRows.Count == 0)
            {
            }
        }
    }

    private void _viewModel_LocalSearchItemChange()
    {
        SetFocusToLocalSearchControls();
    }

    private void SetFocusToLocalSearchControls()
    {
       
    }
}
