/*
 * Lists transfer vouchers through an IndexViewModel that loads once the control is loaded. From
 * the selected row it opens either a report or a detail dialog. Two separate ERPServices instances
 * are kept: one supplies the detail dialog's background, the other shows messages.
 */
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.TransferVoucher.Report;
using IxdaLor.ERP.Wpf.ViewModel.TransferVouchers;

using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.TransferVouchers
{
    public partial class TransferVoucherIndex : UserControl
    {
        private readonly ERPServices _services;
        private readonly IndexViewModel _viewModel;
        private readonly ERPServices _service;

        public TransferVoucherIndex()
        {
            InitializeComponent();
            _services = new ERPServices();
            _viewModel = new IndexViewModel();
            _service = new ERPServices();
            this.DataContext = _viewModel;

            this.Loaded += async (s, e) =>
            {
                await _viewModel.LoadAsync();

            };

        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // The report opens only when a row is selected. It receives the whole view model, not
            // just the row, and opens without blocking; with no selection, a message is shown
            // instead.
            if (_viewModel.SelectedTransferVoucher != null)
            {
                TransferVoucherReport TransferVoucherReport = new TransferVoucherReport(_viewModel);
                TransferVoucherReport.Show();
            }
            else
            {
                _service.DisplayMessage(Messages.SelectPurchaseInvoice);
            }
        }

        private void BtnView_Click(object sender, RoutedEventArgs e)
        {
            // The detail window receives the current selection and is shown modally, so this
            // handler returns only after the window closes.
            TransferVoucherDetail transferVoucherDetail = new TransferVoucherDetail(_viewModel.SelectedTransferVoucher);
            transferVoucherDetail.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            transferVoucherDetail.Background = _services.GetImageBrush();
            transferVoucherDetail.ShowDialog();
        }
    }
}
