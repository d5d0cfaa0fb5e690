/*
 * Code-behind for a control where the user finds an item by name or barcode, sees its movement
 * rows, prints them and opens the source document of a movement. The constructor passes this
 * control to the view model, binds the view model as DataContext and starts loading once the
 * control is Loaded. The search box handlers set ItemSelectedRow directly from ItemRows. When the
 * view model raises OpenItemsSameBarcodeView, a modal picker shows the candidate pairs and hands
 * the chosen one back.
 */
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.ItemsSameBarcod;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.ItemMovements;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.Item
{
    public partial class ItemMovmentIndex : UserControl, IWindow
    {
        private readonly IndexViewModel _viewModel;
        private readonly ERPServices _service;
        public ItemMovmentIndex()
        {
            InitializeComponent();

            _viewModel = new IndexViewModel(this);
            _service = new ERPServices();

            DataContext = _viewModel;

            _viewModel.OpenItemsSameBarcodeView += ViewModel_OpenItemsSameBarcodeView;

            Loaded += (s, e) =>
            {
                // LoadAsync is started but not awaited, so Loaded returns while the rows may still
                // be loading.
                _viewModel.LoadAsync().GetAwaiter();
            };
        }

        private void ViewModel_OpenItemsSameBarcodeView(object? sender, ObservableCollection<Core.Shared.KeyValuePair> e)
        {
            ItemsSameBarcodView itemsSameBarcodView = new ItemsSameBarcodView(e);
            itemsSameBarcodView.OnSelectItem += Window_OnSelectItem;
            // ShowDialog blocks until the picker closes; the chosen pair reaches the view model
            // through OnSelectItem, not through a dialog result.
            itemsSameBarcodView.ShowDialog();
        }
        private async void Window_OnSelectItem(object sender, Core.Shared.KeyValuePair e)
        {
            await _viewModel.SetSelectedBarcodeItemAsync(e);
            return;
        }

        #region Controles
        /// <summary>
        /// Returns an empty list, so this view exposes no controls through IWindow.
        /// </summary>
        public List<object> GetControles()
        {
            return
            [
            ];
        }
        #endregion

        #region Event 

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            {
                if (e.Key == Key.Enter)
                {
                    // Without a search value there is nothing to match, so Enter is left
                    // unhandled.
                    if (_viewModel.ItemSeacrchValue is null)
                        return;
                    e.Handled = true;

                    // Selects the first row whose item value or any barcode equals the search text
                    // ignoring case, so "abc" matches barcode "ABC"; with no match the selection
                    // becomes null.
                    _viewModel.ItemSelectedRow = _viewModel.ItemRows.Where(i => (i.Item.Value.ToLower() == (_viewModel.ItemSeacrchValue.ToLower())) || i.Barcodes.Any(nn => i.Barcodes.Any(s => s.ToLower() == (_viewModel.ItemSeacrchValue.ToLower())))).FirstOrDefault();
                }
            }
        }
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every keystroke with an exact, case-sensitive match, so typing "ab" toward
            // "ABC" leaves the selection null until Enter retries ignoring case.
            _viewModel.ItemSelectedRow = _viewModel.ItemRows.Where(i => (i.Item.Value == _viewModel.ItemSeacrchValue) || i.Barcodes.Any(nn => i.Barcodes.Any(s => s == (_viewModel.ItemSeacrchValue)))).FirstOrDefault();

        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.ItemMovementGridRows.Count() > 0)
            {
                Report.ItemMovementReport itemMovementReport = new Report.ItemMovementReport(_viewModel);
                itemMovementReport.Show();
            }
            else
            {
                _service.DisplayMessage(Core.Resources.Messages.NoDataForPrint);
            }
        }
        #endregion

        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is DataGridRow row)
            {
                if (row.Item is ItemMovementGridRow item)
                {
                    _viewModel.ItemMovementSelectedRow = item;
                }
            }

            // Runs even when the sender is not a movement row, using the previously selected row;
            // the command is started, not awaited.
            _viewModel.OpenSourceDocumentCommand.ExecuteAsync().GetAwaiter();
        }
    }

}
