/*
 * Modal dialog for changing a quantity, usable with three kinds of view models. Each constructor
 * fills only its own field and sets it as DataContext. The OK handler checks the fields in a fixed
 * order, calls ChangeItemQuantity, and closes the dialog only when EditQuantity ends up at 1 or
 * more.
 */
using IxdaLor.ERP
    .Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;
using System;
using System.Collections.Generic;
using System.Windows;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices;

/// <summary>
/// Interaction logic for QuantityInvoiceForm.xaml
/// </summary>
public partial class QuantityInvoiceForm : Window, IWindow
{
    private ViewModel.PurchaseInvoices.FormViewModel _viewModel;
    private ViewModel.PurchaseFirstProductos.FormViewModel _viewModelFirstProductos;
    private ERPServices _services;
    private FirstFormViewModel _viewModelProductFirstProductos;


    public QuantityInvoiceForm(ViewModel.PurchaseInvoices.FormViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        _services = new ERPServices();
        DataContext = _viewModel;
        Loaded += QuantityInvoiceForm_Loaded;
    }

    public QuantityInvoiceForm(ViewModel.PurchaseFirstProductos.FormViewModel viewModel)
    {
        InitializeComponent();
        _viewModelFirstProductos = viewModel;
        _services = new ERPServices();
        DataContext = _viewModelFirstProductos;
        Loaded += QuantityInvoiceForm_Loaded;
    }

    public QuantityInvoiceForm(ViewModel.PurchaseFirstProductos.FirstFormViewModel viewModel)
    {
        InitializeComponent();
        _viewModelProductFirstProductos = viewModel;
        _services = new ERPServices();
        DataContext = _viewModelProductFirstProductos;
        Loaded += QuantityInvoiceForm_Loaded;
    }

    /// <summary>
    /// Focusing and selecting all lets the user type a new quantity straight over the old one.
    /// </summary>
    private void QuantityInvoiceForm_Loaded(object sender, RoutedEventArgs e)
    {
        TxtQuantity.Focus();
        TxtQuantity.SelectAll();
    }

    public List<object> GetControles()
    {
        return new List<object> { TxtQuantity };
    }
    /// <summary>
    /// Fields are tried in order: invoice view model, then PurchaseFirstProductos.FormViewModel,
    /// then FirstFormViewModel. After the change, an EditQuantity of 0 keeps the dialog open, while
    /// 2 closes it.
    /// </summary>
    private async void Button_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel is not null)
        {
            await _viewModel.ChangeItemQuantity();
            if (_viewModel.EditQuantity >= 1)
            {
                // Only the invoice path re-selects the row before closing.
                _viewModel.SetSelectedRow();
                Close();
            }
        }
        else if (_viewModelFirstProductos is not null)
        {
            await _viewModelFirstProductos.ChangeItemQuantity();
            if (_viewModelFirstProductos.EditQuantity >= 1)
            {
                Close();
            }
        }
        else
        {
            // The FirstFormViewModel constructor sets only its own view model.
            await _viewModelProductFirstProductos.ChangeItemQuantity();
            if (_viewModelProductFirstProductos.EditQuantity >= 1)
            {
                Close();
            }
        }
    }
}
