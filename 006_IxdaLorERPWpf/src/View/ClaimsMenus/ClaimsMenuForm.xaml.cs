/*
 * Modal entry window for adding claims through the shared claims view model. After the view model
 * loads, it focuses the search-number box. Enter there with a nonzero number asks the view model
 * to look up a supplier, and Enter in the second numeric box adds the entry and saves once more
 * than one claim is listed. The window closes on its Close button or when the view model raises
 * CloseFrom.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ClaimsMenus;

namespace IxdaLor.ERP.Wpf.View.ClaimsMenus
{
    public partial class ClaimsMenuForm : Window, IWindow
    {
        private readonly IndexViewModel _viewModel;
        public ClaimsMenuForm(IndexViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;
            this.DataContext = _viewModel;
            Loaded += ClaimsMenuForm_Loaded;
            _viewModel.CloseFrom += CloseFrameHander;

        }

        private async void ClaimsMenuForm_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus and selection move to the search box only after LoadAsync has completed, so
            // the box is selected with whatever the load left in it.
            await _viewModel.LoadAsync();
            TxtSearchNumber.Focus();
            TxtSearchNumber.SelectAll();

        }

        #region Interface implementation
        public List<object> GetControles() => new()
        {

        };

        #endregion Interface implementation

        #region View Logic
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void NumericTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // A SearchNumber of zero counts as empty and starts no lookup.
            if (e.Key == Key.Enter && _viewModel.SearchNumber != 0)
            {
                await _viewModel.GetSupplierAsync();
            }
        }

        private void CloseFrameHander(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Enter adds the current entry, and once the list holds more than one claim it also saves;
        /// both commands are awaited, so Count is read after the add has finished.
        /// </summary>
        private async void NumericTextBox_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                await _viewModel.AddItemToListCommand.ExecuteAsync();
                if (_viewModel.Claims.Count > 1)
                {
                    await _viewModel.SaveCommand.ExecuteAsync();
                }
            }
            base.OnPreviewKeyDown(e);
        }
        #endregion View Logic

    }
}
