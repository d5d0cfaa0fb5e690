/*
 * Dialog for picking a replacement product through the shared import view model. Pressing Enter
 * with an item selected runs the view model's replace command, and the view model's
 * SuccessReplaceItem event then closes the window. When the window loads, it asks the product
 * combo box to move focus onward, and closing the window clears that box's text.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices
{
    /// <summary>
    /// Interaction logic for ReplaceBoxForm.xaml
    /// </summary>
    public partial class ReplaceBoxForm : Window, IxdaLorApp.IWindow
    {

        private ViewModel.PurchaseInvoices.FormImportViewModel _viewModel;
        private IxdaLorApp.ERPServices _service;
        public ReplaceBoxForm(IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices.FormImportViewModel viewModel)
        {
            InitializeComponent();

            _viewModel = viewModel;
            _service = new IxdaLorApp.ERPServices();
            DataContext = _viewModel;
            // Subscribing here means that every successful replace reported by the view model
            // closes this dialog.
            _viewModel.SuccessReplaceItem += _viewModel_SuccessAddItemList;

            Loaded += (s, e) =>
            {
                FoucsOnItemTxt();

            };
        }

        private async void _viewModel_SuccessAddItemList()
        {
            // GetWindow on a Window returns that same window, so this closes the dialog itself.
            Window.GetWindow(this).Close();

            await Task.CompletedTask;
        }

        private void FoucsOnItemTxt()
        {
            // Wrapped lets the Next move go back to the start of the tab order when the combo box
            // is the last element.
            var tRequest = new TraversalRequest(FocusNavigationDirection.Next);
            tRequest.Wrapped = true;
            CmbProductName.MoveFocus(tRequest);
        }
        public List<object> GetControles()
        {
            return new List<object>();
        }

        private async void Window_Closing_1(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CmbProductName.Text = "";
            await Task.CompletedTask;

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override async void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Enter does nothing until ItemSelectedRo holds an item, so the replace command never
            // runs without a selection.
            if (e.Key == Key.Enter && _viewModel.ItemSelectedRo != null)
            {
                await _viewModel.ReplaceCommand.ExecuteAsync();
            }
        }

    }
}
