/*
 * Edits the items of the fast menu selected in the shared IndexViewModel and loads its data after
 * opening. It keeps ItemSelectedRow in step with the search box by matching item name or barcode.
 * On Enter in the product box it looks up the barcode and, when a row was found, adds it to the
 * list. Closing through the button empties the view model's Items first.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.FastMenus;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.FastMenus
{
    /// <summary>
    /// Interaction logic for FastMenuForm.xaml
    /// </summary>
    public partial class FastMenuForm : Window, IWindow
    {
        IndexViewModel _viewModel;

        private ERPServices _service;
        public FastMenuForm(IndexViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _service = new ERPServices();
            this.DataContext = _viewModel;
            this.Loaded += async (s, e) =>
            {
                await _viewModel.LoadAsync();
            };
        }
        public List<object> GetControles() => [];

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter matches ignoring case, unlike TextChanged below, which selects only on an
            // exact-case match. When nothing matches, ItemSelectedRow becomes null.
            if (e.Key == Key.Enter && _viewModel.ItemSeacrchValue != null)
            {
                e.Handled = true;
                _viewModel.ItemSelectedRow = _viewModel.ItemRows.Where(i => i.Item.Value.ToLower() == _viewModel.ItemSeacrchValue.ToLower() || i.Barcodes.Any(nn => i.Barcodes.Any(s => s.ToLower() == _viewModel.ItemSeacrchValue.ToLower()))).FirstOrDefault();
            }
        }
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            _viewModel.ItemSelectedRow = _viewModel.ItemRows.Where(i => i.Item.Value == _viewModel.ItemSeacrchValue || i.Barcodes.Any(nn => i.Barcodes.Any(s => s == _viewModel.ItemSeacrchValue))).FirstOrDefault();
        }

        /// <summary>
        /// After the lookup the text is selected and focus returned, so the next scan replaces it.
        /// The add runs only while a barcode is still set, the barcode combo is visible and a row
        /// is selected.
        /// </summary>
        private async void CmbProduct_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && !string.IsNullOrWhiteSpace(_viewModel.ItemBarcode))
            {
                e.Handled = true;
                await _viewModel.GetItemByBarCodeAsync();
                if (!string.IsNullOrWhiteSpace(_viewModel.ItemBarcode) && _viewModel.CmbBarcodeVisibility)
                {
                    CmbProduct.SelectAll();
                    CmbProduct.Focus();
                    if (_viewModel.ItemSelectedRow != null)
                    {
                        await _viewModel.AddItemToListCommand.ExecuteAsync();
                    }
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Items.Clear();
            this.Close();
        }

        private void CmbProduct_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
