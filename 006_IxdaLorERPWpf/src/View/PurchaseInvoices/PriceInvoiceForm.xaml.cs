/*
 * Edits an item price in a small window that works with any of three view models, one per
 * constructor. Each constructor stores its view model in its own field and leaves the other two
 * null, then sets it as data context. Once the window has loaded, focus goes to TxtPrice.
 * Button_Click_3 applies the price through whichever view model is set and closes the window only
 * when the resulting EditPrice is zero or more.
 */
using MediatR;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using IxdaLor.ERP.Core.Shared;
using System.Text.Json;
using IxdaLor.ERP.Core.Helpers;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices;

public partial class PriceInvoiceForm : System.Windows.Window, IWindow
{
    /// <summary>
    /// Only the field filled by the constructor that ran holds a value; the null! initialisers just
    /// silence nullable warnings for the other two.
    /// </summary>
    private readonly ViewModel.PurchaseInvoices.FormViewModel _viewModel = null!;
    private readonly ViewModel.PurchaseFirstProductos.FormViewModel _viewModelFirstProductos = null!;
    private readonly ViewModel.PurchaseFirstProductos.FirstFormViewModel _viewModelProductFirstProductos = null!;
    private ERPServices _services;

    public PriceInvoiceForm(ViewModel.PurchaseInvoices.FormViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        _services = new ERPServices();
        {
            DataContext = _viewModel;
        }

        Loaded += PriceInvoiceForm_Loaded;

    }

    public PriceInvoiceForm(ViewModel.PurchaseFirstProductos.FormViewModel viewModel)
    {
        InitializeComponent();
        _viewModelFirstProductos = viewModel;
        _services = new ERPServices();
        {
            DataContext = _viewModelFirstProductos;
        }

        Loaded += PriceInvoiceForm_Loaded;
    }

    public PriceInvoiceForm(ViewModel.PurchaseFirstProductos.FirstFormViewModel viewModel)
    {
        InitializeComponent();
        _viewModelProductFirstProductos = viewModel;
        _services = new ERPServices();
        {
            DataContext = _viewModelProductFirstProductos;
        }

        Loaded += PriceInvoiceForm_Loaded;
    }
    /// <summary>
    /// Puts the cursor in the price box as soon as the window has loaded.
    /// </summary>
    private void PriceInvoiceForm_Loaded(object sender, RoutedEventArgs e)
    {
        TxtPrice.Focus();
    }

    /// <summary>
    /// Exposes TxtPrice as the form's only input control.
    /// </summary>
    public List<object> GetControles()
    {
        var list = new List<object>()
        {
            TxtPrice
        };
        return list;
    }

    private async void Button_Click_3(object sender, RoutedEventArgs e)
    {
        // A null _viewModel means one of the FirstProductos view models is set; each is changed
        // through its own view model.
        if (_viewModel != null)
        {
            await _viewModel.ChangeItemPrice();
            // A negative EditPrice after the change keeps the window open, e.g. 0 closes and -1
            // stays; only this branch also calls SetSelectedRow before closing.
            if (_viewModel.EditPrice >= 0)
            {
                _viewModel.SetSelectedRow();
                Close();
            }
        }
        else if (_viewModelFirstProductos != null)
        {
            await _viewModelFirstProductos.ChangeItemPrice();
            if (_viewModelFirstProductos.EditPrice >= 0)
            {
                Close();
            }
        }
        else
        {
            await _viewModelProductFirstProductos.ChangeItemPrice();
            if (_viewModelProductFirstProductos.EditPrice >= 0)
            {
                Close();
            }
        }
    }
}
