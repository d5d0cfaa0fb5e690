/*
 * Lists recovered purchases through an IndexViewModel and lets the user print or edit the selected
 * row. Both buttons show a message through ERPServices when no row is selected. Printing opens the
 * report window without blocking. Editing opens a RecoveredPurchaseForm for the row's Id in a
 * maximized, right-to-left modal window, then reruns the search after it closes so the list shows
 * the changes.
 */
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.RecoveredPurchases.Report;
using IxdaLor.ERP.Wpf.ViewModel.RecoveredPurchases;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.RecoveredPurchases
{
    /// <summary>
    /// Interaction logic for RecoveredPurchaseIndex.xaml
    /// </summary>
    public partial class RecoveredPurchaseIndex : UserControl, IWindow
    {
        private readonly IndexViewModel _viewModel;
        private readonly ERPServices _service;

        public RecoveredPurchaseIndex()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel(this);
            DataContext = _viewModel;
            _service = new ERPServices();
            Loaded += (s, e) =>
            {
                // The load is started and not awaited; the handler returns at once.
                _viewModel.LoadAsync().GetAwaiter();

            };

        }

        public List<object> GetControles()
        {
            return new List<object>();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (_viewModel.RecoveredPurchaseSelectedRow != null)
            {
                // Show does not block, so the report window stays open next to the list.
                RecoveredPurchaseReport win = new(_viewModel);
                win.Show();
            }
            else
            {
                _service.DisplayMessage(Messages.SelectRecovryPurchaseInvoic);
            }

        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.RecoveredPurchaseSelectedRow == null)
            {
                _service.DisplayMessage(Messages.SelectRecovryPurchaseInvoic);
                return;
            }


            // The null check above makes the ! operator a warning suppression only.
            IxdaLor.ERP.Wpf.View.RecoveredPurchases.RecoveredPurchaseForm RecoveredPurchaseForm = new(_viewModel.RecoveredPurchaseSelectedRow!.Id);

            var window = new Window
            {
                Title = TranslationSource.Instance["EditRecoveredPurchaseInvoiceWindowTitle"],
                Content = RecoveredPurchaseForm,
                WindowState = WindowState.Maximized,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                FlowDirection = FlowDirection.RightToLeft
            };

            // ShowDialog blocks until the edit window closes, so the search below runs after any
            // save.
            window.ShowDialog();
            // The search is started without waiting; the click handler returns while it runs.
            _viewModel.SearchCommand.ExecuteAsync().GetAwaiter();
        }
    }
}
