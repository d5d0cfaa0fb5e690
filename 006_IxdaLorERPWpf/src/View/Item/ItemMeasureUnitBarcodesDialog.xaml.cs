/*
 * Shows a window for editing the barcodes of one item measure unit. The view model is built from
 * the measure unit and item ids, loads the barcodes once the window is loaded, and saves when the
 * user asks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;

namespace IxdaLor.ERP.Wpf.View.Item
{
    /// <summary>
    /// Interaction logic for ItemMeasureUnitBarcodesDialog.xaml
    /// </summary>
    public partial class ItemMeasureUnitBarcodesDialog : Window, IWindow
    {
        private readonly ItemMeasureUnitBarcodesViewModel _viewModel;

        public ItemMeasureUnitBarcodesDialog(Guid itemMeasureUnitId, Guid itemId)
        {
            InitializeComponent();
            _viewModel = new ItemMeasureUnitBarcodesViewModel(this, itemMeasureUnitId, itemId);
            DataContext = _viewModel;
            Loaded += async (s, e) =>
            {
                await _viewModel.LoadBarcodesAsync();
            };
        }

        private async void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // If saving throws, the lines below do not run, so the window stays open without a
            // dialog result. Setting DialogResult requires the window to have been shown with
            // ShowDialog.
            await _viewModel.SaveAsync();
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        public List<object> GetControles()
        {
            return new List<object>();
        }
    }
}
