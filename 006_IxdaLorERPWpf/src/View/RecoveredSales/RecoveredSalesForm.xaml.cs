/*
 * Entry view for recording a new recovered sale. It creates a FormViewModel without an id, loads
 * it when shown, and turns keys and buttons into view-model calls. It has the same F1/F2 shortcuts
 * and touch dialogs as the edit view, plus Enter to run SearchCommand and a local item box that
 * searches the invoice's detail rows by barcode or by name. After a search or the quantity pad
 * finishes, focus goes back into the editable text part of LocalItemNameTxt so the next item can
 * be typed at once. A selected sales invoice can also be opened for editing in its own maximized
 * modal window.
 */
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.RecoveredSales;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.RecoveredSales;

/// <summary>
/// Interaction logic for RecoveredSalesForm.xaml
/// </summary>
public partial class RecoveredSalesForm : UserControl, IWindow
{
    private readonly FormViewModel _viewModel;
    private readonly ERPServices _service;

    public RecoveredSalesForm()
    {
        InitializeComponent();
        _viewModel = new FormViewModel(this);
        DataContext = _viewModel;
        _service = new ERPServices();
        _viewModel.SearchItemChange += _viewModel_SearchItemChange;
        _viewModel.LocalSearchItemChange += _viewModel_LocalSearchItemChange;

        // Text typed into the account auto-complete box is written to SearchTargetAccount, which
        // is how the view model receives the search term.
        AutoCompleter.Setting = new AutoCompleteComboBoxSetting(s => _viewModel.SearchTargetAccount = s);
        Loaded += RecoveredSalesForm_Loaded;
    }

    private async void RecoveredSalesForm_Loaded(object sender, RoutedEventArgs e)
    {
        await _viewModel.LoadAsync();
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
            e.Handled = true;

            if (_viewModel.SelectedRecoveredDetail != null)
            {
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

        else if (e.Key == Key.Enter)
        {
            // Enter is not marked handled, so after the search starts the key still reaches the
            // focused control, including LocalItemNameTxt_KeyDown.
            _viewModel.SearchCommand.ExecuteAsync();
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

        // after closing numeric pad, ensure focus goes to local search item name
        FocusLocalItemNameTxt();
    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
        TouchPaidValueChange change = new(_viewModel);
        change.ShowDialog();
    }

    private void FocusCmb()
    {
    }

    private void LocalItemNameTxt_KeyDown(object sender, KeyEventArgs e)
    {
        // A blank search text or an invoice with no detail rows makes this a no-op, and Enter is
        // then left unhandled.
        if (e.Key is Key.Enter && !string.IsNullOrWhiteSpace(_viewModel.LocalSearchItemName) && _viewModel.SalesDetailRows.Count > 0)
        {
            e.Handled = true;

            // The trimmed text chooses the search: 12345 with surrounding spaces trims to all
            // digits and goes to the barcode search, while 12A goes to the name search.
            if (_viewModel.LocalSearchItemName!.Trim().All(char.IsDigit))
            {
                _viewModel.SearchInSalesInvoiceByBarcode();
            }
            else
            {
                _viewModel.SearchInSalesInvoiceByName();
            }
            // When the search leaves no detail rows, focus returns to the item box for the next
            // entry.
            if (_viewModel.SalesDetailRows.Count == 0)
            {
                FocusLocalItemNameTxt();
            }
        }
    }

    private void _viewModel_LocalSearchItemChange()
    {
        FocusLocalItemNameTxt();
    }

    private void FocusLocalItemNameTxt()
    {
        if (LocalItemNameTxt is null) return;

        try
        {
            // find editable TextBox in combobox template (prefer PART_EditableTextBox)
            TextBox? editable = LocalItemNameTxt.Template?.FindName("PART_EditableTextBox", LocalItemNameTxt) as TextBox;
            if (editable != null)
            {
                editable.Focus();
                editable.SelectAll();
            }
            else
            {
                // fallback: move focus into the combobox
                LocalItemNameTxt.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next) { Wrapped = true });
            }
        }
        catch
        {
            // Any failure while locating or focusing is swallowed, with a plain Focus as a last
            // attempt, so no focus exception escapes into the calling event handler.
            try { LocalItemNameTxt.Focus(); } catch { }
        }
    }

    private void EditSalesInvoice_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel.SelectedSalesInvoice != null)
        {
            // The sales form is built for the selected invoice's Id with true as its second
            // argument, and ShowDialog blocks this view until that window closes.
            Window window = new()
            {
                Title = TranslationSource.Instance["SalesWindowTitleSpaced"],
                Content = SalesFormFactory.CreateForEdit(_viewModel.SelectedSalesInvoice.Id, true),
                Icon = Extentions.ImageExtentsion.GetImageSource("logo_1.png"),
                Background = GetImageBrush(),
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowState = WindowState.Maximized,
            };
            window.ShowDialog();
        }
        else
        {
            _service.DisplayMessage(Core.Resources.Messages.SelectSalesInvoice);
        }
    }

    /// <summary>
    /// Returns null when the packed background image cannot be loaded, so the window keeps its
    /// default background instead of failing.
    /// </summary>
    private static System.Windows.Media.ImageBrush? GetImageBrush()
    {
        try
        {
            var brush = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Image/background.png", System.UriKind.Absolute)))
            {
                Opacity = 1
            };
            return brush;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
