/*
 * Lists customers and routes the user's actions on the selected one. The view model gets this
 * control and the Connect service taken from the app's service provider, and it loads once the
 * control is shown. Add and Edit open CustomerForm in a workspace tab whose closing re-runs the
 * search, while View opens a modal detail window. Edit and View both require a selected customer
 * and show the SelectCustomer message otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.ImportJalnolix;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Customer;

namespace IxdaLor.ERP.Wpf.View.Customer
{
    /// <summary>
    /// Interaction logic for CustomerIndex.xaml
    /// </summary>
    public partial class CustomerIndex : UserControl, IWindow
    {
        private readonly IndexViewModel _viewModel;
        private readonly ERPServices _service;

        public CustomerIndex()
        {
            InitializeComponent();
            _service = new ERPServices();
            // GetRequiredService throws if Connect is not registered, so this control cannot be
            // built without it.
            var connectService = ServiceProviderHelper.ServiceProvider.GetRequiredService<Connect>();
            _viewModel = new IndexViewModel(this, connectService);
            DataContext = _viewModel;
            Loaded += async (s, e) => _viewModel.LoadAsync();
        }

        public List<object> GetControles()
        {
            return [];
        }

        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            OpenForm("CustomerForm", new CustomerForm(), TranslationSource.Instance["AddCustomerTitle"]);
        }

        private void BtnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedCustomer is null)
            {
                _service.DisplayMessage(Messages.SelectCustomer);
                return;
            }

            // The key includes the customer id, so through this button each customer gets at most
            // one edit tab. A second click on the same row finds the first tab below and selects
            // it instead of opening another.
            var tabKey = $"CustomerFormEdit:{_viewModel.SelectedCustomer.Id}";

            // لو في تب مفتوحة لهالعميل اعمل Focus مباشرة
            var vm = ViewModel.TabPanelViewModel.Current;
            // vm is null when there is no current tab panel. The lookup then yields null and a new
            // tab is opened.
            var existing = vm?.WorkspaceTabs.FirstOrDefault(t => t.Key == tabKey);
            if (existing != null)
            {
                vm!.SelectedWorkspaceTab = existing;
                return;
            }

            OpenForm(tabKey, new CustomerForm(_viewModel.SelectedCustomer.Id), TranslationSource.Instance["EditCustomerTitle"]);
        }

        private void OpenForm(string key, CustomerForm form, string title)
        {
            // The onClosed callback re-runs the search, so the grid picks up anything saved in the
            // form.
            TabHost.OpenThen(key, form, title, onClosed: delegate
            {
                _viewModel.SearchCommand.ExecuteAsync();
            });
        }

        private void BtnView_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedCustomer is null)
            {
                _service.DisplayMessage(Messages.SelectCustomer);
                return;
            }

            // ShowDialog keeps this handler waiting until the detail window is closed.
            var display = new CustomerDetail(_viewModel.SelectedCustomer)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Background = _service.GetImageBrush()
            };
            display.ShowDialog();

        }
    }
}
