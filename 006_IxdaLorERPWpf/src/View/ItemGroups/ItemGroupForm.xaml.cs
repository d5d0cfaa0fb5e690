/*
 * A modal window for an item group that shares its index screen's view model. Everything the user
 * types or scans changes that shared model directly. The barcode box looks up an item and can add
 * it to the list. The item search box selects a matching row. Closing through the button clears
 * the shared item list.
 */
using DotNetKit.Windows.Controls;
using MahApps.Metro.Controls;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemGroups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.ItemGroups
{
    /// <summary>
    /// Interaction logic for ItemGroupForm.xaml
    /// </summary>
    public partial class ItemGroupForm : Window, IWindow
    {
        #region Properties

        private readonly IndexViewModel _viewModel;
        private readonly ERPServices _service;

        #endregion Properties

        #region Constructor

        public ItemGroupForm(IndexViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _service = new ERPServices();
            DataContext = _viewModel;
            // Loads again on the shared view model each time the window opens.
            Loaded += async (s, e) => await _viewModel.LoadAsync();
        }

        #endregion Constructor

        #region Methods
        public List<object> GetControles()
        {
            return new List<object>();

        }

        /// <summary>
        /// On Enter, selects the first row whose item value or any barcode equals the search text
        /// with case ignored; Handled keeps the key from bubbling further.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && _viewModel.ItemSeacrchValue != null)
            {
                e.Handled = true;
                _viewModel.ItemSelectedRow = _viewModel.ItemRows.Where(i => i.Item.Value.ToLower() == _viewModel.ItemSeacrchValue.ToLower() || i.Barcodes.Any(nn => i.Barcodes.Any(s => s.ToLower() == _viewModel.ItemSeacrchValue.ToLower()))).FirstOrDefault();
            }
        }

        /// <summary>
        /// An exact, case-sensitive match as the text changes; no match sets the selection to null.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            _viewModel.ItemSelectedRow = _viewModel.ItemRows.Where(i => i.Item.Value == _viewModel.ItemSeacrchValue || i.Barcodes.Any(nn => i.Barcodes.Any(s => s == _viewModel.ItemSeacrchValue))).FirstOrDefault();
        }

        /// <summary>
        /// Looks up the scanned barcode first. The combo box is then reselected for the next scan,
        /// but only if a barcode remains and the barcode combo is visible. If a row was found, the
        /// item is added to the list.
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

        /// <summary>
        /// The item list is emptied before closing, so the shared view model keeps no items from
        /// this session.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Items.Clear();
            Close();
        }
        #endregion Methods
    }
}
