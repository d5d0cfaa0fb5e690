/*
 * Builds an inventory movement. Each time the view model reports an added item, a modal quantity
 * dialog opens for the selected detail row, and that row is removed again unless the dialog is
 * confirmed. F1 and double-click reopen the same dialog for the current selection. One flag shared
 * by all three entry points lets only one dialog be open at a time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.InventoryMovements;

namespace IxdaLor.ERP.Wpf.View.Item
{
    /// <summary>
    /// Interaction logic for InventoryMovmentForm.xaml
    /// </summary>
    public partial class InventoryMovmentForm : UserControl, IWindow
    {
        private readonly FormViewModel _viewModel;
        /// <summary>
        /// Set while the quantity dialog is showing. ShowDialog runs a nested message loop, so F1,
        /// a double-click or another item-added event can re-enter this code while the dialog is
        /// still up.
        /// </summary>
        private bool _isQuantityDialogOpen;

        public InventoryMovmentForm()
        {
            InitializeComponent();
            _viewModel = new FormViewModel(this);
            DataContext = _viewModel;
            _viewModel.OnItemAdded += ViewModel_OnItemAdded;
            Loaded += (s, e) => _ = _viewModel.LoadAsync();
        }

        private async void ViewModel_OnItemAdded(object sender, EventArgs e)
        {
            var addedRow = _viewModel.ToInventoryMovementDetailSelected;
            if (addedRow is null)
                return;

            // After the pause, the row is removed if the control is no longer loaded or the dialog
            // returns false, which also happens when another dialog is already open. The dialog
            // works on whatever row is selected at that moment, while removal targets the row
            // captured before the delay.
            await Task.Delay(300);
            if (!IsLoaded || !ShowQuantityDialog())
                _viewModel.ToInventoryMovementDetailRows.Remove(addedRow);
        }

        private bool ShowQuantityDialog()
        {
            if (_isQuantityDialogOpen || _viewModel.ToInventoryMovementDetailSelected is null)
                return false;

            _isQuantityDialogOpen = true;
            try
            {
                var dialog = new QuantityInventoryMovementForm(_viewModel);
                return dialog.ShowDialog() == true;
            }
            finally
            {
                // Runs even if creating or showing the dialog throws, so one failed open does not
                // block every later attempt.
                _isQuantityDialogOpen = false;
            }
        }

        public List<object> GetControles()
        {
            return new List<object>();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.F1 && _viewModel.ToInventoryMovementDetailSelected != null)
            {
                e.Handled = true;
                ShowQuantityDialog();
            }

            base.OnPreviewKeyDown(e);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void BrightItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_viewModel.ToInventoryMovementDetailSelected != null)
                ShowQuantityDialog();
        }
    }
}
