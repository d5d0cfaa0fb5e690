/*
 * Code-behind for the manual recovered purchase entry form. It creates a FormViewModel as its
 * DataContext and sends the text typed in the supplier and item combos to that view model's search
 * properties. Loading starts on Loaded: a new record loads through LoadAsync, and an existing one
 * loads through LoadEditAsync together with the index view model it was opened from. Enter in the
 * item combo looks the text up first as a barcode, then as a name, and moves focus to the quantity
 * box once an item is selected.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.ManualRecoveredPurchases;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.ManualRecoveredPurchases
{
    public partial class ManualRecoveredPurchaseForm : UserControl
    {
        private readonly FormViewModel _viewModel;

        // Mirrors ManualRecoveredSaleForm.ItemCombo_KeyDown — guards against fast Enter
        // sequences starting a second lookup while the first is still running.
        private bool _itemLookupRunning;

        public event EventHandler CloseRequested;

        public ManualRecoveredPurchaseForm()
        {
            InitializeComponent();
            _viewModel = new();
            DataContext = _viewModel;
            WireSearchSettings();
            Loaded += async (s, e) => await _viewModel.LoadAsync();
        }

        /// <summary>
        /// Only this edit constructor relays the view model's CloseRequested as the control's own
        /// event, with the control as sender, so whatever hosts it can close it.
        /// </summary>
        public ManualRecoveredPurchaseForm(Guid editId, IndexViewModel refreshTarget)
        {
            InitializeComponent();
            _viewModel = new(editId, refreshTarget);
            DataContext = _viewModel;
            WireSearchSettings();
            _viewModel.CloseRequested += (s, e) => CloseRequested?.Invoke(this, EventArgs.Empty);
            Loaded += async (s, e) => await _viewModel.LoadEditAsync();
        }

        private void WireSearchSettings()
        {
            // Each setting writes the combo's current search text into a view model property.
            SupplierCombo.Setting = new AutoCompleteComboBoxSetting(s => _viewModel.SearchTargetAccount = s);
            ItemCombo.Setting = new AutoCompleteComboBoxSetting(s => _viewModel.SearchNameOrBarcode = s);
        }

        private async void ItemCombo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter || _itemLookupRunning) return;
            string term = ItemCombo.Text?.Trim();
            // Blank text leaves Enter unhandled, so the combo keeps its default behaviour for that
            // key.
            if (string.IsNullOrWhiteSpace(term)) return;

            // Set before the first await, so the combo does not also act on this Enter.
            e.Handled = true;
            _itemLookupRunning = true;
            try
            {
                bool found = await _viewModel.GetItemByBarcodeAsync(term);
                // The name lookup runs only when the barcode lookup reports no match. For example,
                // a scanned code matches on the first call, while a typed name falls through to
                // the second.
                if (!found) found = await _viewModel.GetItemByNameAsync(term);

                if (found)
                {
                    // Wait for ItemMeasureUnits to finish populating before moving focus.
                    await _viewModel.WaitForUnitsLoadAsync();
                    // A lookup can report success without leaving a selected item; in that case
                    // the dropdown opens so the user can pick one.
                    if (_viewModel.SelectedItem != null)
                        Keyboard.Focus(TxtQuantity);
                    else
                        ItemCombo.IsDropDownOpen = true;
                }
                else
                    _viewModel.NotifyItemNotFound();
            }
            finally
            {
                // Cleared in finally so that a lookup that throws cannot leave every later Enter
                // ignored.
                _itemLookupRunning = false;
            }
        }
    }
}
