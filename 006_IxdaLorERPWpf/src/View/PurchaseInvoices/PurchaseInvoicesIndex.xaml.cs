/*
 * Lists purchase invoices through an IndexViewModel, and every button acts on
 * PurchaseInvoiceSelectedRow. When no row is selected, the SelectPurchaseInvoice message is shown
 * instead. Add, edit and split each build a view, wrap it in a maximized modal Window, and let the
 * view's CloseRequested close that window. Reports and barcode labels open with Show, so they do
 * not block the list.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item.Reports;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices.Report;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices;

/// <summary>
/// Interaction logic for PurchaseInvoicesIndex.xaml
/// </summary>

public partial class PurchaseInvoicesIndex : UserControl, IWindow
{
    private readonly IndexViewModel _viewModel;
    private readonly ERPServices _service;
    public PurchaseInvoicesIndex()
    {
        InitializeComponent();
        _viewModel = new IndexViewModel(this);
        DataContext = _viewModel;
        _service = new ERPServices();
        // Loaded can fire again when the control re-enters the visual tree, running LoadAsync
        // again.
        Loaded += (s, e) => _viewModel.LoadAsync();
    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
    }

    public List<object> GetControles()
    {
        return new List<object> { };
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {

    }


    /// <summary>
    /// If the invoice already loaded in the view model has the selected row's Id, the report is
    /// built from that object. Otherwise it is built from the whole view model.
    /// </summary>
    private void Button_Click_2(object sender, RoutedEventArgs e)
    {
        if (_viewModel.PurchaseInvoiceSelectedRow == null)
        {
            _service.DisplayMessage(Core.Resources.Messages.SelectPurchaseInvoice);
            return;
        }

        if (_viewModel.PurchaseInvoice != null && _viewModel.PurchaseInvoice.Id == _viewModel.PurchaseInvoiceSelectedRow.Id)
        {
            new PurchasInvoiceReport(_viewModel.PurchaseInvoice).Show();
            return;
        }

        new PurchasInvoiceReport(_viewModel).Show();
    }

    /// <summary>
    /// Differs from Button_Click_Edit only in passing true to CreatePurchaseInvoiceView and in
    /// using the AddInvoiceWindowTitle title.
    /// </summary>
    private void Button_Click_3(object sender, RoutedEventArgs e)
    {
        if (_viewModel.PurchaseInvoiceSelectedRow is not null)
        {
            var view = IxdaLor.ERP.Wpf.Helpers.OpenViews.OpenViewHelper.CreatePurchaseInvoiceView(_viewModel.PurchaseInvoiceSelectedRow.Id, true, _viewModel);
            var window = new Window
            {
                Title = IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["AddInvoiceWindowTitle"],
                Content = view,
                Icon = Extentions.ImageExtentsion.GetImageSource("logo_1.png"),
                Background = GetImageBrush(), // your custom background
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowState = WindowState.Maximized,
            };
            // Without this subscription the view could not close its window; ShowDialog blocks
            // until the window closes.
            view.CloseRequested += (s, a) => window.Close();
            window.ShowDialog();
        }
        else
        {
            _service.DisplayMessage(Core.Resources.Messages.SelectPurchaseInvoice);
        }

    }

    private void BtnSplitPurchaseInvoice_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel.PurchaseInvoiceSelectedRow == null)
        {
            _service.DisplayMessage(Core.Resources.Messages.SelectPurchaseInvoice);
            return;
        }

        // The split form gets the selected invoice Id and this view model; its CloseRequested
        // closes the wrapping window the same way.
        var form = new PurchaseInvoicesFormSplit(_viewModel.PurchaseInvoiceSelectedRow.Id, false, _viewModel);

        var window = new Window
        {
            Title = IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["SplitInvoiceTabTitle"],
            Content = form,
            Icon = Extentions.ImageExtentsion.GetImageSource("logo_1.png"),
            Background = GetImageBrush(), // your custom background
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
            WindowState = WindowState.Maximized,
        };
        form.CloseRequested += (s, args) => window.Close();
        window.ShowDialog();
    }


    /// <summary>
    /// Same pack-resource loader as in the import form; a failure returns null, leaving the window
    /// without a background image.
    /// </summary>
    private static ImageBrush? GetImageBrush()
    {
        try
        {
            // Load image from WPF application resources folder
            var brush = new ImageBrush
            {
                ImageSource = new BitmapImage(
                    new Uri("pack://application:,,,/Image/background.png", UriKind.Absolute)),
                Opacity = 1.0
            };

            return brush;
        }
        catch (Exception ex)
        {
            // Return null = no image background
            return null;
        }
    }
    private void Button_Click_Edit(object sender, RoutedEventArgs e)
    {
        if (_viewModel.PurchaseInvoiceSelectedRow is not null)
        {
            var view = IxdaLor.ERP.Wpf.Helpers.OpenViews.OpenViewHelper.CreatePurchaseInvoiceView(_viewModel.PurchaseInvoiceSelectedRow.Id, false, _viewModel);
            var window = new Window
            {
                Title = IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["EditInvoiceWindowTitle"],
                Content = view,
                Icon = Extentions.ImageExtentsion.GetImageSource("logo_1.png"),
                Background = GetImageBrush(), // your custom background
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowState = WindowState.Maximized,
            };
            view.CloseRequested += (s, a) => window.Close();
            window.ShowDialog();
        }
        else
        {
            _service.DisplayMessage(Core.Resources.Messages.SelectPurchaseInvoice);
        }

    }

    private void BtnView_Click(object sender, RoutedEventArgs e)
    {
        // Takes the brush from the service instead of the local GetImageBrush.
        var window = new PurchaseInvoicesDetail(_viewModel.PurchaseInvoiceSelectedRow)
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
            Background = _service.GetImageBrush()
        };

        window.ShowDialog();
    }

    private void Button_Click_Edit_Barcode(object sender, RoutedEventArgs e)
    {
        // Keeps only the detail rows that are ticked and have a barcode; for example, three ticked
        // rows with one blank barcode give a two-label report.
        var listSel = _viewModel.PurchaseInvoiceDetailGridRows.Where(i => i.IsSelected && !string.IsNullOrWhiteSpace(i.Barcode));
        if (listSel.Count() > 0)
        {
            var window = new BarcodeReport(listSel.ToList());
            window.Show();
        }
        else
        {
            _service.DisplayMessage(Core.Resources.Messages.SelectItemHaveBarcode);
        }
    }
}
