/*
 * Shows a list of key-value items in a grid as a pick dialog, with the first item preselected and
 * keyboard focus put on the first cell when the window loads. Enter or a row double-click sends
 * the grid's current item through OnSelectItem and closes the window, while Escape closes it
 * without raising the event. The grid's selection unit switches between Cell, needed to focus a
 * single cell at load, and FullRow, set on activation and before a choice is read.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Models = IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Core.Models;

namespace IxdaLor.ERP.Wpf.View.ItemsSameBarcod
{
    /// <summary>
    /// Interaction logic for ItemsSameBarcodView.xaml
    /// </summary>
    public partial class ItemsSameBarcodView : Window
    {

  
        private readonly ItemsSameBarcodeViewModel _viewModel;
        /// <summary>
        /// Starts with an empty handler so raising it never fails when nobody has subscribed.
        /// </summary>
        public event EventHandler<KeyValuePair> OnSelectItem = (a, b) => { };

        public ItemsSameBarcodView(ObservableCollection<KeyValuePair> items)
        {
            InitializeComponent();
            _viewModel = new ItemsSameBarcodeViewModel();
            DataContext = _viewModel;
            _viewModel.Items = items;
            // FirstOrDefault leaves SelectedItem at its default when the list is empty.
            _viewModel.SelectedItem = _viewModel.Items.FirstOrDefault();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ItemsGrid.Focus();
            // SelectCellByIndex rejects any other selection unit, so Cell must be set before the
            // call.
            ItemsGrid.SelectionUnit = DataGridSelectionUnit.Cell;

            SelectCellByIndex(ItemsGrid, 0, 0);
        }
        /// <summary>
        /// Checks the unit and both indexes, then clears the selection and selects and focuses one
        /// cell. A row not yet generated is scrolled into view and looked up again; if the row or
        /// cell still cannot be found, nothing is selected.
        /// </summary>
        public static void SelectCellByIndex(DataGrid dataGrid, int rowIndex, int columnIndex)
        {
            if (!dataGrid.SelectionUnit.Equals(DataGridSelectionUnit.Cell))
            {
                throw new ArgumentException("The SelectionUnit of the DataGrid must be set to Cell.");
            }

            if (rowIndex < 0 || rowIndex > (dataGrid.Items.Count - 1))
            {
                throw new ArgumentException(string.Format("{0} is an invalid row index.", rowIndex));
            }

            if (columnIndex < 0 || columnIndex > (dataGrid.Columns.Count - 1))
            {
                throw new ArgumentException(string.Format("{0} is an invalid column index.", columnIndex));
            }

            dataGrid.SelectedCells.Clear();

            object item = dataGrid.Items[rowIndex];
            DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            if (row == null)
            {
                dataGrid.ScrollIntoView(item);
                row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            }
            if (row != null)
            {
                DataGridCell cell = GetCell(dataGrid, row, columnIndex);
                if (cell != null)
                {
                    var selectedCell = new DataGridCellInfo(cell);
                    dataGrid.SelectedCells.Add(selectedCell);
                    cell.Focus();
                }
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree: each child is checked, then its own subtree,
        /// before the next sibling; returns the first match or null.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                    return (T)child;
                else
                {
                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
        /// <summary>
        /// Finds the cell through the row's cells presenter; a missing presenter forces
        /// ApplyTemplate and a retry, and a cell that is not yet generated is scrolled into view
        /// before a second lookup.
        /// </summary>
        public static DataGridCell GetCell(DataGrid dataGrid, DataGridRow rowContainer, int column)
        {
            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                if (presenter == null)
                {
                    rowContainer.ApplyTemplate();
                    presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                }
                if (presenter != null)
                {
                    DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    if (cell == null)
                    {
                        dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                        cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    }
                    return cell;
                }
            }
            return null;
        }

        /// <summary>
        /// Full-row counterpart of SelectCellByIndex: sets the selected item and, if its row is not
        /// generated yet, scrolls it into view, without moving focus.
        /// </summary>
        public static void SelectRowByIndex(DataGrid dataGrid, int rowIndex)
        {
            if (!dataGrid.SelectionUnit.Equals(DataGridSelectionUnit.FullRow))
            {
                throw new ArgumentException("The SelectionUnit of the DataGrid must be set to FullRow.");
            }

            if (rowIndex < 0 || rowIndex > (dataGrid.Items.Count - 1))
            {
                throw new ArgumentException(string.Format("{0} is an invalid row index.", rowIndex));
            }

            object item = dataGrid.Items[rowIndex];
            dataGrid.SelectedItem = item;
            DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            if (row == null)
            {
                dataGrid.ScrollIntoView(item);
                row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            }
        }


        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RaiseSelecteItemEvent();
        }


        /// <summary>
        /// Reads the current item rather than the selection, so the row under the keyboard cursor
        /// or the double-clicked row is sent; with no current item it returns without raising or
        /// closing.
        /// </summary>
        private void RaiseSelecteItemEvent()
        {
            ItemsGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
            _viewModel.SelectedItem = (KeyValuePair)ItemsGrid.CurrentItem;
            if (_viewModel.SelectedItem == null)
                return;
            OnSelectItem(this, _viewModel.SelectedItem);
            Close();

        }

        private void ItemsGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var element = e.OriginalSource as UIElement;
            if (e.Key == Key.Escape && element != null)
            {
                e.Handled = true;
                Close();
            }
            if (e.Key == Key.Enter && element != null)
            {
                // Marked handled in the preview phase so the grid's own Enter handling, which
                // moves to the next row, does not change the current item before it is read.
                e.Handled = true;
                ItemsGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
                _viewModel.SelectedItem = (KeyValuePair)ItemsGrid.CurrentItem;
                RaiseSelecteItemEvent();
            }
        }


        /// <summary>
        /// Each activation returns the grid to full-row selection after the cell-level focusing
        /// done on load.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            ItemsGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
        }
    }
}
