/*
 * Code-behind for the voucher list: it binds a new IndexViewModel, starts its load on Loaded
 * without awaiting, and can preselect a voucher type. Its buttons act on the view model's
 * SelectedVoucher: a non-modal report window, a modal detail dialog, or an edit tab keyed by
 * voucher id. If no voucher is selected, the report and edit buttons show a message instead.
 */
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Voucher.Report;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.Vouchers;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Voucher
{
    /// <summary>
    /// Interaction logic for VoucherIndex.xaml
    /// </summary>
    public partial class VoucherIndex : UserControl
    {
        /// <summary>
        /// Used only for the detail dialog's background brush; _service below is used for messages.
        /// </summary>
        private readonly ERPServices _services;
        private readonly IndexViewModel _viewModel;
        private readonly ERPServices _service;

        public VoucherIndex()
        {
            InitializeComponent();
            _services = new ERPServices();
            _viewModel = new IndexViewModel();
            _service = new ERPServices();

            DataContext = _viewModel;
            Loaded += (s, e) =>
            {
                _viewModel.LoadAsync().GetAwaiter();
            };
        }

        /// <summary>
        /// Sets SelectedType after the base constructor runs but before Loaded fires, so the load
        /// started on Loaded already sees the type.
        /// </summary>
        public VoucherIndex(VoucherType type) : this()
        {
            _viewModel.SelectedType = type;
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedVoucher != null)
            {
                // Receives the whole view model, not only the selected voucher, and opens without
                // blocking this view.
                var window = new VoucherReport(_viewModel);
                window.Show();
            }
            else
            {
                _service.DisplayMessage(Messages.SelectVoucher);
            }
        }

        private void BtnView_Click(object sender, RoutedEventArgs e)
        {
            // Modal and centered over its owner.
            var window = new VoucherDetail(_viewModel.SelectedVoucher)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Background = _services.GetImageBrush()
            };
            window.ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedVoucher != null)
            {
                // For example, voucher 7 gives "VoucherEdit:7"; an existing edit tab for that
                // voucher is focused instead of opening a second one.
                var tabKey = $"VoucherEdit:{_viewModel.SelectedVoucher.Id}";
                var vm = TabPanelViewModel.Current;
                var existingTab = vm?.WorkspaceTabs.FirstOrDefault(t => t.Key == tabKey);
                if (existingTab != null)
                {
                    vm.SelectedWorkspaceTab = existingTab;
                    return;
                }

                // Opens a VoucherForm for the voucher's id and type, with the voucher's StrType as
                // the tab title.
                TabHost.Open(tabKey, new VoucherForm(_viewModel.SelectedVoucher.Id, _viewModel.SelectedVoucher.Type), _viewModel.SelectedVoucher.StrType, true);
            }
            else
            {
                _service.DisplayMessage(Messages.SelectVoucher);
            }
        }
    }
}
