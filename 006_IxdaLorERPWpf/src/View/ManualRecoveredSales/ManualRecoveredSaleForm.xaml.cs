/*
 * Code-behind for the manual recovered sale entry form, built so a line can be entered from the
 * keyboard alone. Enter in the item combo resolves the text as a barcode or name. Enter then moves
 * through quantity, price and expiry date, and Enter on the date inserts the line and sends focus
 * back to the item combo. F9 anywhere in the form steps through the selected item's measure units.
 * A new record loads via LoadAsync and then focuses the item combo; an existing one loads via
 * LoadEditAsync, with the index view model passed along as its refresh target.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.ManualRecoveredSales;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.ManualRecoveredSales
{
    public partial class ManualRecoveredSaleForm : UserControl
    {
        private readonly FormViewModel _viewModel;

        // Reentrancy guard: a fast hardware scanner can deliver the next Enter before the
        // first lookup finishes. While a lookup is in flight, further Enters are ignored.
        private bool _itemLookupRunning;

        public event EventHandler CloseRequested;

        public ManualRecoveredSaleForm()
        {
            InitializeComponent();
            _viewModel = new();
            DataContext = _viewModel;
            WireSearchSettings();
            Loaded += async (s, e) =>
            {
                await _viewModel.LoadAsync();
                FocusItemCombo();
            };
        }

        public ManualRecoveredSaleForm(Guid editId, IndexViewModel refreshTarget)
        {
            InitializeComponent();
            _viewModel = new(editId, refreshTarget);
            DataContext = _viewModel;
            WireSearchSettings();
            // Only the edit constructor forwards CloseRequested, re-raised with this control as
            // sender.
            _viewModel.CloseRequested += (s, e) => CloseRequested?.Invoke(this, EventArgs.Empty);
            Loaded += async (s, e) => await _viewModel.LoadEditAsync();
        }

        private void WireSearchSettings()
        {
            CustomerCombo.Setting = new AutoCompleteComboBoxSetting(s => _viewModel.SearchTargetAccount = s);
            ItemCombo.Setting = new AutoCompleteComboBoxSetting(s => _viewModel.SearchNameOrBarcode = s);
        }

        private async void ItemCombo_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key other than Enter, or an Enter arriving while a lookup is still running,
            // falls through untouched.
            if (e.Key != Key.Enter || _itemLookupRunning) return;
            string term = ItemCombo.Text?.Trim();
            if (string.IsNullOrWhiteSpace(term)) return;

            // Marked handled before awaiting, so the combo does not also process this Enter.
            e.Handled = true;
            _itemLookupRunning = true;
            try
            {
                bool found = await _viewModel.GetItemByBarcodeAsync(term);
                // The name lookup is tried only after the barcode lookup finds nothing.
                if (!found) found = await _viewModel.GetItemByNameAsync(term);

                if (found)
                {
                    await _viewModel.WaitForUnitsLoadAsync();

                    // If a lookup succeeded but left SelectedItem null, the dropdown opens for a
                    // manual choice instead of moving to quantity.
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
                // Reset in finally so that a thrown lookup does not block every later Enter.
                _itemLookupRunning = false;
            }
        }

        private void FocusItemCombo()
        {
            // Focus is queued at Input priority rather than set directly, so it runs after the
            // current handler returns and after higher-priority queued dispatcher work.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new System.Action(() =>
                Keyboard.Focus(ItemCombo)));
        }

        private void TxtQuantity_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            e.Handled = true;
            Keyboard.Focus(TxtPrice);
        }

        private void TxtPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            e.Handled = true;
            DateExpiry.FocusInput();
        }

        private void DateExpiry_KeyDown(object sender, KeyEventArgs e)
        {
            // A null command makes the comparison read null != true, so Enter is ignored both when
            // there is no command and when it cannot execute.
            if (e.Key != Key.Enter || _viewModel.InsertDetailCommand?.CanExecute(null) != true) return;
            e.Handled = true;
            _viewModel.InsertDetailCommand.Execute(null);
            // Return focus to ItemCombo so the next row's scan/type can flow without tabbing back.
            FocusItemCombo();
        }

        /// <summary>
        /// Handled in the preview (tunnelling) pass, so F9 is seen before the focused child control
        /// receives it.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // When CycleMeasureUnit declines, F9 continues to base handling and the child
            // controls.
            if (e.Key == Key.F9 && CycleMeasureUnit())
            {
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        private bool CycleMeasureUnit()
        {
            var units = _viewModel.ItemMeasureUnits;
            // With zero or one unit there is nothing to cycle, so false is returned and F9 is left
            // unhandled.
            if (units == null || units.Count <= 1) return false;

            var current = _viewModel.SelectedItemMeasureUnit;
            // A null selection, or one not found in the list, gives -1, so the next step selects
            // the first unit.
            int idx = current == null ? -1 : units.IndexOf(current);
            // Wraps around the list. With 3 units and the selection at index 2, (2 + 1) % 3 = 0
            // returns to the first; with no selection, (-1 + 1) % 3 = 0.
            _viewModel.SelectedItemMeasureUnit = units[(idx + 1) % units.Count];
            return true;
        }
    }
}
