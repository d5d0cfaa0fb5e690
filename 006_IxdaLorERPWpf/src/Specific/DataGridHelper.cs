/*
 * Adds an attached boolean to DataGrid. Its change callback hooks or unhooks one LostKeyboardFocus
 * handler, and that handler resets the grid's current cell once focus has really left it. Elements
 * that are not DataGrids keep the value but get no handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.Specific
{
    /// <summary>
    /// Attached <c>ClearCurrentCellSelectionOnLostFocus</c>: when true, a data grid forgets its
    /// current cell once the keyboard focus leaves it.
    /// </summary>
    public static class DataGridHelper
    {
        public static readonly DependencyProperty ClearCurrentCellSelectionOnLostFocusProperty = DependencyProperty.RegisterAttached(
            "ClearCurrentCellSelectionOnLostFocus", typeof(bool), typeof(DataGridHelper), new PropertyMetadata(false, OnChanged));

        public static bool GetClearCurrentCellSelectionOnLostFocus(DependencyObject element)
            => (bool)element.GetValue(ClearCurrentCellSelectionOnLostFocusProperty);

        public static void SetClearCurrentCellSelectionOnLostFocus(DependencyObject element, bool value)
            => element.SetValue(ClearCurrentCellSelectionOnLostFocusProperty, value);

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not DataGrid grid)
                return;
            // Removing the handler first keeps a single subscription when true is set twice.
            // Setting false only removes it.
            grid.LostKeyboardFocus -= Clear;
            if ((bool)e.NewValue)
                grid.LostKeyboardFocus += Clear;
        }

        private static void Clear(object sender, RoutedEventArgs e)
        {
            var grid = (DataGrid)sender;
            // LostKeyboardFocus bubbles up from the cells, so it also arrives when focus moves
            // between cells. The current cell is kept while focus is still inside the grid.
            if (!grid.IsKeyboardFocusWithin)
                grid.CurrentCell = new DataGridCellInfo();
        }
    }
}
