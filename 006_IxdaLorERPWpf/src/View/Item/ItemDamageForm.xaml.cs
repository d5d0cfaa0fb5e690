/*
 * Handles item damage entry in the same way as the inventory movement form. A view model
 * item-added event opens a modal quantity dialog for the selected damage detail row after a short
 * pause, and the row is removed from the detail grid unless the dialog is confirmed. F1 and
 * double-click reopen the dialog for the current selection, and one flag keeps it from opening
 * twice.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemDamages;

namespace IxdaLor.ERP.Wpf.View.Item
{
    /// <summary>
    /// Interaction logic for ItemDamageForm.xaml
    /// </summary>
    public partial class ItemDamageForm : UserControl, IWindow
    {
        private readonly FormViewModel _viewModel;
        private bool _isQuantityDialogOpen;

        public ItemDamageForm()
        {
            InitializeComponent();
            _viewModel = new FormViewModel(this);
            DataContext = _viewModel;
            _viewModel.OnItemAdded += ViewModel_OnItemAdded;
            Loaded += (s, e) => _ = _viewModel.LoadAsync();
        }

        private async void ViewModel_OnItemAdded(object sender, EventArgs e)
        {
            var addedRow = _viewModel.ItemDamageDetailSelectedRow;
            if (addedRow is null)
                return;

            await Task.Delay(300);
            if (!IsLoaded || !ShowQuantityDialog())
                _viewModel.ItemDamageDetailGridRows.Remove(addedRow);
        }

        private void BrightItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // There is no selection check here because ShowQuantityDialog itself returns false
            // without opening anything when no row is selected.
            ShowQuantityDialog();
        }

        private bool ShowQuantityDialog()
        {
            if (_isQuantityDialogOpen || _viewModel.ItemDamageDetailSelectedRow is null)
                return false;

            _isQuantityDialogOpen = true;
            try
            {
                var dialog = new QuantityItemDamageForm(_viewModel);
                // Only an explicit true result counts as confirmation. Closing the dialog any
                // other way gives false or null, and on the item-added path that removes the row.
                return dialog.ShowDialog() == true;
            }
            finally
            {
                _isQuantityDialogOpen = false;
            }
        }

        public List<object> GetControles()
        {
            return new List<object>();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.F1 && _viewModel.ItemDamageDetailSelectedRow != null)
            {
                e.Handled = true;
                ShowQuantityDialog();
            }

            base.OnPreviewKeyDown(e);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
