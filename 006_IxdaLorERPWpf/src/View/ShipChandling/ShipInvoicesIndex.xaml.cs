/*
 * A WPF control that lists ship invoices through its view model, loads them when the control is
 * shown, and sends the selected invoice to a report, a detail dialog, a split tab, or reissue and
 * edit forms. Each click handler first checks that an invoice is selected, and the reissue and
 * edit handlers also check a permission flag on the view model; a failed check shows a message
 * instead of acting. For the airport activity domain, reissue and edit open keyed workspace tabs,
 * and an open tab with the same key is reused. Other domains open modal windows. When a form
 * closes, the list is reloaded.
 */
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.SalesInvoices;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.ShipChandling;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxdaLor.ERP.Wpf.View.ShipChandling
{
    public partial class ShipInvoicesIndex : UserControl
    {
        /// <summary>
        /// Shared by the handlers to show messages and, for the detail dialog, to supply the
        /// background brush.
        /// </summary>
        private readonly ERPServices _service;
        /// <summary>
        /// Serves as DataContext and holds the selection, the permission flags and the invoice list
        /// that every handler reads.
        /// </summary>
        private readonly ShipInvoicesIndexViewModel _viewModel;
        public ShipInvoicesIndex()
        {
            InitializeComponent();
            _service = new ERPServices();
            _viewModel = new ShipInvoicesIndexViewModel();

            DataContext = _viewModel;
            // The load waits for Loaded rather than running in the constructor, and it runs again
            // each time WPF raises Loaded for this control.
            Loaded += async (s, e) =>
            {
                await _viewModel.LoadAsync();
            };
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The report gets the whole view model plus its ShipDocument, not only the selected
            // invoice.
            if (_viewModel.SelectedSalesInvoice != null)
                new SalesInvoiceReport(_viewModel, _viewModel.ShipDocument);

            else
                _service.DisplayMessage(Messages.SelectSalesInvoice);
        }
        private async void OpenSalesInvoice_Click(object sender, RoutedEventArgs e)
        {
            // The permission check runs before the selection check, so a user without permission
            // sees the permission message even when nothing is selected.
            if (!_viewModel.CanReissueInvoice)
            {
                _service.DisplayMessage(TranslationSource.Instance["NoPermissionMessage"]);
                return;
            }
            if (_viewModel.SelectedSalesInvoice == null)
            {
                _service.DisplayMessage(Messages.SelectSalesInvoice);
                return;
            }
            if (IxdaLorApp.Activity.Profile.Domain == ActivityDomain.DXBAirport)
            {

                // The key holds the invoice id, so each invoice gets its own reissue tab, for
                // example id 42 gives "SalesInvoicesForm:Reissue:42". It differs from the edit
                // key, so the reissue and edit tabs for one invoice are kept apart.
                var reissueKey = $"SalesInvoicesForm:Reissue:{_viewModel.SelectedSalesInvoice.Id}";

                var tabs = TabPanelViewModel.Current;
                // If there is no current tab panel, ws stays null and a new tab is opened.
                var ws = tabs?.WorkspaceTabs.FirstOrDefault(t => t.Key == reissueKey);
                if (ws != null)
                {
                    tabs.SelectedWorkspaceTab = ws;
                    return;
                }

                // The form is built with false here, while edit and split pass true. The list
                // reloads when the tab closes.
                TabHost.OpenThen(
     key: reissueKey,
     content: SalesFormFactory.CreateForEdit(_viewModel.SelectedSalesInvoice.Id, false),
     title: TranslationSource.Instance["InsertInvoiceWindowTitle"],
     onClosed: async () => await _viewModel.LoadAsync(),
     replace: true
 );
                return;
            }

            // ShowDialog blocks until the form closes, so the reload below sees any changes made
            // in it.
            new SalesInvoicesForm2(_viewModel.SelectedSalesInvoice.Id, false, _viewModel)
            {
                Title = TranslationSource.Instance["InsertInvoiceWindowTitle"],
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowState = WindowState.Maximized,
                Background = IxdaLor.ERP.Wpf.Helpers.Background.BackgroundHelper.GetImageBrush()
            }.ShowDialog();

            await _viewModel.LoadAsync();
        }

        private void BtnView_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesInvoice == null)
            {
                _service.DisplayMessage(Messages.SelectSalesInvoice);
                return;
            }

            new SalesInvoiceDetail(_viewModel.SelectedSalesInvoice)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Background = _service.GetImageBrush()
            }.ShowDialog();
        }
        private void SplitShipInvoice_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesInvoice == null)
            {
                _service.DisplayMessage(Messages.SelectSalesInvoice);
                return;
            }

            // Split opens a tab in every domain. Its key and title differ from the edit tab,
            // although both use the same factory call.
            var key = $"ShipInvoiceSplit:{_viewModel.SelectedSalesInvoice.Id}";
            var tabs = TabPanelViewModel.Current;

            var ws = tabs?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);
            if (ws != null) { tabs.SelectedWorkspaceTab = ws; return; }

            TabHost.OpenThen(
                key: key,
                content: SalesFormFactory.CreateForEdit(_viewModel.SelectedSalesInvoice.Id, true),
                title: TranslationSource.Instance["SplitInvoiceTabTitle"],
                onClosed: () => { _ = _viewModel.LoadAsync(); },
                replace: true
            );
        }
        private async void EditSalesInvoice_Click(object sender, RoutedEventArgs e)
        {
            // As with reissue, the permission is checked before the selection.
            if (!_viewModel.CanEditeInvoice)
            {
                _service.DisplayMessage(TranslationSource.Instance["NoPermissionToEditSalesInvoice"]);
               return;
            }

            if (_viewModel.SelectedSalesInvoice == null)
            {
                _service.DisplayMessage(Messages.SelectSalesInvoice);
                return;
            }
            if (IxdaLorApp.Activity.Profile.Domain == ActivityDomain.DXBAirport)
            {
                var editKey = $"SalesInvoicesForm:Edit:{_viewModel.SelectedSalesInvoice.Id}";
                // ✅ افتح تبويب بدل الشاشة
                var tabs = TabPanelViewModel.Current;
                var ws = tabs?.WorkspaceTabs.FirstOrDefault(t => t.Key == editKey);
                if (ws != null) { tabs.SelectedWorkspaceTab = ws; return; }

                TabHost.OpenThen(
    key: editKey,
    content: SalesFormFactory.CreateForEdit(_viewModel.SelectedSalesInvoice.Id, true),
    title: TranslationSource.Instance["SalesTabTitleSpaced"],
    onClosed: async () => await _viewModel.LoadAsync(),
    replace: true
);
                return;
            }

            // Outside the airport domain, the edit form is hosted in a plain Window built here,
            // with its background from the local GetImageBrush.
            var window = new Window
            {
                Title = TranslationSource.Instance["SalesTabTitleSpaced"],
                Content = SalesFormFactory.CreateForEdit(_viewModel.SelectedSalesInvoice.Id, true),
                Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                Background = GetImageBrush(),
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowState = WindowState.Maximized
            };

            window.ShowDialog();

            await _viewModel.LoadAsync();
        }

        /// <summary>
        /// Loads the packed background image. Any exception returns null, which leaves the window
        /// with no background brush.
        /// </summary>
        private static ImageBrush GetImageBrush()
        {
            try
            {
                return new ImageBrush
                {
                    ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Image/background.png")),
                    Opacity = 1
                };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
