/*
 * Shows expiration alerts from an index view model that loads itself once the control is loaded.
 * The loaded rows can go to a report window or to an Excel export. Both buttons check for rows
 * first and show the no-data message when the grid collection is empty, so neither output is built
 * from an empty set.
 */
using IxdaLor.ERP.Wpf.Helpers.Excel;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Inventory.ExpirationAlerts;
using IxdaLor.ERP.Wpf.View.Item.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Core.Resources;
namespace IxdaLor.ERP.Wpf.View.Item
{
    /// <summary>
    /// Interaction logic for ExpirationAlertIndex.xaml
    /// </summary>
    public partial class ExpirationAlertIndex : UserControl, IWindow
    {
        IndexViewModel _viewModel;
        readonly ERPServices _service;

        public ExpirationAlertIndex()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel(this);
            _service = new ERPServices();
            DataContext = _viewModel;
            // The returned task is discarded so the Loaded handler does not wait for it. Loaded
            // can fire again if the control is re-attached, which starts another load.
            Loaded += (s, e) => _ = _viewModel.LoadAsync();
        }

        public List<object> GetControles()
        {
            return new List<object>();
        }
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (_viewModel.ExpirationAlertGridRows.Count() > 0)
            {
                ExpirationAlertReport dd = new ExpirationAlertReport(_viewModel);
                dd.Show();
            }
            else
            {
                _service.DisplayMessage(Messages.NoDataForPrint);
            }
        }
        private void Button_Click_inventory(object sender, RoutedEventArgs e)
        {
            if (_viewModel.ExpirationAlertGridRows.Count() > 0)
            {
                string path = _service.ShowExcelPathDiloge();
                // A blank or whitespace path from the dialog ends the export silently, with no
                // file written and no message shown.
                if (string.IsNullOrWhiteSpace(path))
                    return;
                ExportImportExecl.CreateStokInvoicExcel(_viewModel.ExpirationAlertGridRows, path);
                _service.DisplayMessage(Messages.CreateExcel);
            }
            else
            {
                _service.DisplayMessage(Messages.NoDataForPrint);
            }
        }
    }

}
