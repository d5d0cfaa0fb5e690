/*
 * Lists the items of an import for a purchase and lets the user open an item view or a box
 * replacement dialog for the selected row, by button or by F1 and F2. All data goes through the
 * FormImportViewModel passed in. The view model's SuccessAddItem event closes the window.
 * Window_Closing then either clears the list or, when the grid is empty, adds the imported items
 * and shows AfterSaveReplacePurchaseForm.
 */
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel;
using System.Windows;
using System.Collections.Generic;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using System;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Extentions;
using MahApps.Metro;
using Window = System.Windows.Window;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices;

public partial class ItemListInPurchaseForm : System.Windows.Window, IWindow
{
    private FormImportViewModel _viewModel = null!;
    private ERPServices _service;

    public ItemListInPurchaseForm(FormImportViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        _service = new ERPServices();
        {
            DataContext = _viewModel;
        }
        // Lets the view model close this window once an add succeeds.
        _viewModel.SuccessAddItem += _viewModel_SuccessAddItemList;
    }

    public List<object> GetControles()
    {
        return new List<object>();
    }

    private async void _viewModel_SuccessAddItemList()
    {
        // GetWindow on a Window returns that same window, so this closes the form itself.
        var window = System.Windows.Window.GetWindow(this);
        window.Close();

        await Task.CompletedTask;
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// F1 and F2 do what Button_Click_1 and Button_Click_2 do, but show no message when no row is
    /// selected; only F1 marks the key as handled, and the base call runs for every key.
    /// </summary>
    protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == Key.F1)
        {
            if (_viewModel.ItemListSelectedRow != null)
            {
                e.Handled = true;
                var res = OpenViewHelper.OpenItemViewFromItemListInPurshase(_viewModel);
                // Hosts the Content of the view returned by the helper in a new maximized window;
                // ShowDialog blocks until that window closes.
                var window = new Window
                {
                    Title = TranslationSource.Instance["AddItemWindowTitle"],
                    Content = res.Content,
                    Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                    Background = GetImageBrush(),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    WindowState = WindowState.Maximized
                };
                window.ShowDialog();
            }
        }
        else if (e.Key == Key.F2)
        {
            if (_viewModel.ItemListSelectedRow != null)
            {
                ReplaceBoxForm replaceBoxForm = new(_viewModel);
                replaceBoxForm.ShowDialog();
            }
        }

        base.OnPreviewKeyDown(e);
    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
        if (_viewModel.ItemListSelectedRow != null)
        {
            var res = OpenViewHelper.OpenItemViewFromItemListInPurshase(_viewModel);
            var window = new Window
            {
                Title = TranslationSource.Instance["AddItemWindowTitle"],
                Content = res.Content,
                Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                Background = GetImageBrush(),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                WindowState = WindowState.Maximized
            };
            window.ShowDialog();
        }
        else
        {
            _service.DisplayMessage(Messages.SelectItem);
        }
    }

    private void Button_Click_2(object sender, RoutedEventArgs e)
    {
        if (_viewModel.ItemListSelectedRow != null)
        {
            ReplaceBoxForm replaceBoxForm = new(_viewModel);
            replaceBoxForm.ShowDialog();
        }
        else
        {
            _service.DisplayMessage(Messages.SelectItem);
        }
    }

    /// <summary>
    /// Any failure to load the packed background image yields null, so the window opens without a
    /// background image instead of throwing.
    /// </summary>
    private static ImageBrush? GetImageBrush()
    {
        try
        {
            return new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Image/background.png"))) { Opacity = 1 };
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// A non-empty ItemGridRow only clears the list; an empty one adds the imported items and,
    /// after that await, opens the follow-up dialog. The handler never sets e.Cancel, and as async
    /// void it returns at its first incomplete await, so closing does not wait for this work.
    /// </summary>
    private async void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (_viewModel.ItemGridRow.Count > 0)
        {
            await _viewModel.ClearItemListInPurchaseForm();
        }
        else
        {
            await _viewModel.AddItemsToListFromImportAsync();
            AfterSaveReplacePurchaseForm afterSaveReplacePurchaseForm = new(_viewModel);
            afterSaveReplacePurchaseForm.ShowDialog();
        }
    }

}
