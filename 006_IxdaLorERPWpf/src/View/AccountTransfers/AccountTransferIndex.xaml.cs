/*
 * Lists account transfers and opens the selected one for editing in a workspace tab, passing the
 * tab host a callback that reloads the list.
 */
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.AccountTransfers;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.AccountTransfers
{
    /// <summary>
    /// فهرست حواله‌ها
    /// </summary>
    public partial class AccountTransferIndex : UserControl, IWindow
    {
        private readonly IndexViewModel _viewModel;
        private readonly ERPServices _services;

        public AccountTransferIndex()
        {
            InitializeComponent();
            _services = new ERPServices();
            _viewModel = new IndexViewModel(this);
            DataContext = _viewModel;
            Loaded += (s, e) => _viewModel.LoadAsync().GetAwaiter();
        }

        private void BtnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Without a selection the user gets a message and no tab is opened.
            if (_viewModel.SelectedTransfer == null)
            {
                _services.DisplayMessage(TranslationSource.Instance["SelectAccountTransferFromList"]);
                return;
            }

            // The key includes the transfer id, so a second Edit on the same transfer selects its
            // open tab instead of opening another. If there is no current tab panel, existing is
            // null and a new form is opened.
            var tabKey = $"AccountTransferForm:{_viewModel.SelectedTransfer.Id}";
            var tabZone = TabPanelViewModel.Current;
            var existing = tabZone?.WorkspaceTabs.FirstOrDefault(t => t.Key == tabKey);
            if (existing != null)
            {
                tabZone!.SelectedWorkspaceTab = existing;
                return;
            }

            OpenForm(tabKey, new AccountTransferForm(_viewModel.SelectedTransfer.Id), TranslationSource.Instance["EditAccountTransferTabTitle"]);
        }

        private void OpenForm(string key, AccountTransferForm form, string title)
        {
            // The callback passed to OpenThen starts ReloadAsync without awaiting it.
            TabHost.OpenThen(key, form, title, () => _viewModel.ReloadAsync().GetAwaiter(), true);
        }

        public List<object> GetControles() => new List<object>();

    }
}
