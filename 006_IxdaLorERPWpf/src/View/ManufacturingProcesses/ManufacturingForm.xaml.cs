/*
 * A manufacturing process form hosted as a UserControl. It runs in create mode, or in edit mode
 * when it gets an id. On Loaded it asks its own FormViewModel for either a new form or the record
 * to edit. The item combo box copies its typed text into the view model's ItemSearchValue. When
 * the user presses Enter, the form tries to select the item with that name. If none matches, it
 * opens a modal window for creating an item, pre-filled with the text, and then reloads.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Core.Entities;

using IxdaLor.ERP.Infrastructure.Persistence;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ManufacturingProcesses;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Infrastructure.Services;

namespace IxdaLor.ERP.Wpf.View.ManufacturingProcesses;

/// <summary>
/// Interaction logic for ManufacturingForm.xaml
/// </summary>
public partial class ManufacturingForm : UserControl, IWindow
{
    private readonly FormViewModel _viewModel;
    /// <summary>
    /// This field stays null for a new process. The id constructor sets it before Loaded fires, and
    /// the Loaded handler reads it to choose edit or create.
    /// </summary>
    private readonly Guid? _editId;
    public ManufacturingForm()
    {
        InitializeComponent();
        _viewModel = new FormViewModel(this);
        DataContext = _viewModel;
        // The combo box calls OnItemSearchTextChanged each time its search text changes. This
        // keeps ItemSearchValue in step with what is typed, and the Enter handler relies on that
        // value.
        CmbItemName.Setting = new IxdaLor.ERP.Wpf.Controls.AutoCompleteComboBoxSetting(OnItemSearchTextChanged);
        Loaded += ManufacturingForm_Loaded;
    }
    /// <summary>
    /// Calling this() runs InitializeComponent and wires up Loaded first. The id is stored
    /// afterwards but still before the control loads.
    /// </summary>
    public ManufacturingForm(Guid id) : this()
    {
        _editId = id;
    }
    private async void ManufacturingForm_Loaded(object sender, RoutedEventArgs e)
    {
        // With an id the form loads that record through LoadEditAsync; without one it calls
        // LoadAsync for a blank form.
        if (_editId.HasValue)
            await _viewModel.LoadEditAsync(_editId.Value);
        else
            await _viewModel.LoadAsync();
    }
    public List<object> GetControles()
    {
        return new List<object>();
    }
    private void OnItemSearchTextChanged(string searchText)
    {
        _viewModel.ItemSearchValue = searchText;
    }
    private async void CmbItemName_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter)
            return;
        // Pressing Enter with blank or whitespace-only text does nothing and leaves the key
        // unhandled.
        if (string.IsNullOrWhiteSpace(_viewModel.ItemSearchValue))
            return;
        e.Handled = true;

        // Because of short-circuit evaluation, the name lookup runs only when no item row is
        // selected. The dialog opens only if that lookup also returns false.
        if (_viewModel.ItemSelectedRow == null && !await _viewModel.TrySelectItemByNameAsync())
        {
            try
            {
                var itemIndex = new ViewModel.ItemComponent.Item.IndexViewModel(this);
                // The purchase-invoice form view model is used here only as the host for adding an
                // item. ItemSeacrchValue carries the typed text into it, and the barcode starts
                // empty.
                var formVM = new ViewModel.PurchaseInvoices.FormViewModel(this, new ViewModel.PurchaseInvoices.IndexViewModel(this), false, true)
                {
                    ItemSeacrchValue = _viewModel.ItemSearchValue,
                    ItemBarcode = string.Empty,
                };
                var formView = OpenViewHelper.GetAppropriateItemViewFromOtherWindow(Guid.Empty, itemIndex, formVM);

                // The new window takes the content of the view that the helper returned, so the
                // item view appears inside a maximized modal window.
                Window itemWindow = new()
                {
                    Title = TranslationSource.Instance["AddItemTitle"],
                    Content = formView.Content,
                    Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                    Background = BackgroundHelper.GetImageBrush(),
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    WindowState = WindowState.Maximized
                };
                itemWindow.ShowDialog();


                // ShowDialog blocks until the item window closes. Reloading afterwards lets the
                // form see an item that was just created.
                await _viewModel.LoadAsync();
            }
            catch (Exception)
            {

            }
        }
    }
}
