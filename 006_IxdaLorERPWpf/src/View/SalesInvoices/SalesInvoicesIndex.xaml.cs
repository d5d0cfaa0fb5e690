/*
 * Lists sales invoices and turns toolbar clicks into actions on the invoice selected in
 * `IndexViewModel`: a printed report, a detail window, or an edit, reissue or split form. The
 * constructor makes the view model the `DataContext` and starts loading the list whenever the
 * control is loaded. Edit, split and the clinic reissue path open workspace tabs keyed by action
 * and invoice Id. If a tab with that key is already open, it is selected rather than opened a
 * second time, and closing the tab reloads the list. Outside clinic management, reissue instead
 * shows a modal window and reloads after it closes.
 */
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxdaLor.ERP.Wpf.View.SalesInvoices
{
    public partial class SalesInvoicesIndex : UserControl
    {

        /// <summary>
        /// Used only to show messages and to get the detail window's background brush.
        /// </summary>
        private readonly ERPServices _service;
        /// <summary>
        /// Shared by every handler: it supplies the selection, the permission flags and
        /// `LoadAsync`, and it is the control's `DataContext`.
        /// </summary>
        private readonly IndexViewModel _viewModel;

        public SalesInvoicesIndex()
        {
            InitializeComponent();
            _service = new ERPServices();
            _viewModel = new IndexViewModel();
            DataContext = _viewModel;
            // The load task is discarded so the handler does not wait, and the list fills in once
            // loading finishes. `Loaded` can fire again when the control re-enters the visual
            // tree, which reloads the list.
            this.Loaded += (s, e) => { _ = _viewModel.LoadAsync(); };
        }


        /// <summary>
        /// Constructing `SalesInvoiceReport` with the whole view model and the `Invoice` kind is
        /// the only step the report takes here.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesInvoice != null)
                new SalesInvoiceReport(_viewModel, ShipDocumentKind.Invoice);
            else
                _service.DisplayMessage(Messages.SelectSalesInvoice);
        }

        private void OpenSalesInvoice_Click(object sender, RoutedEventArgs e)
        {
            // Permission is checked before selection, so a user without permission gets the
            // permission message even when nothing is selected.
            if (!_viewModel.CanReissueInvoice)
            {
                _service.DisplayMessage(TranslationSource.Instance["NoPermissionMessage"]);
                return;
            }

            if (_viewModel.SelectedSalesInvoice != null)
            {
                // Clinic management reissues in a workspace tab; every other domain goes to the
                // modal `SalesInvoicesForm2` branch below.
                if (Activity.Profile.Domain is ActivityDomain.ClinicManagement)
                {
                    // ClinicManagement must never fall back to the legacy SalesInvoicesForm2 dialog.
                    var key = $"SalesInvoicesForm:Reissue:{_viewModel.SelectedSalesInvoice.Id}";
                    // If `TabPanelViewModel.Current` is null, `existing` is null and a tab is
                    // opened anyway.
                    var existing = TabPanelViewModel.Current?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);

                    if (existing is not null)
                    {
                        // `Current` cannot be null here, because `existing` was found through it.
                        TabPanelViewModel.Current!.SelectedWorkspaceTab = existing;
                        return;
                    }

                    // Passes `false` to `CreateForEdit`, where the edit handler passes `true`.
                    TabHost.OpenThen(
                        key: key,
                        content: SalesFormFactory.CreateForEdit(_viewModel.SelectedSalesInvoice.Id, false),
                        title: TranslationSource.Instance["InsertInvoiceWindowTitle"],
                        onClosed: () => _ = _viewModel.LoadAsync());
                }
                else
                {
                    // `ShowDialog` blocks until the window closes, so the reload below runs only
                    // after the user is done.
                    new SalesInvoicesForm2(_viewModel.SelectedSalesInvoice.Id, false, _viewModel)
                    {
                        Title = TranslationSource.Instance["InsertInvoiceWindowTitle"],
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        WindowState = WindowState.Maximized,
                        Background = BackgroundHelper.GetImageBrush()
                    }.ShowDialog();
                    _ = _viewModel.LoadAsync();
                }
            }
            else
            {
                _service.DisplayMessage(Messages.SelectSalesInvoice);
            }
        }


        private void BtnView_Click(object sender, RoutedEventArgs e)
        {
            // Like the other handlers, this one requires a selected invoice before opening the
            // detail window.
            if (_viewModel.SelectedSalesInvoice == null)
            {
                _service.DisplayMessage(Messages.SelectSalesInvoice);
                return;
            }

            // Receives the selected invoice object itself, not its Id.
            new SalesInvoiceDetail(_viewModel.SelectedSalesInvoice)
            {
                // Uses the service's brush rather than this class's static `GetImageBrush`.
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Background = _service.GetImageBrush()
            }.ShowDialog();
        }

        private void EditSalesInvoice_Click(object sender, RoutedEventArgs e)
        {
            // Editing is gated by its own flag, `CanEditeInvoice`, with a different message from
            // reissue.
            if (!_viewModel.CanEditeInvoice)
            {
                _service.DisplayMessage(TranslationSource.Instance["NoPermissionToEditSalesInvoice"]);
                return;
            }

            if (_viewModel.SelectedSalesInvoice != null)
            {
                var salesInvoiceType = ERPSettingProperty.SalesInvoiceType;

                // The `SalesInvoiceFormEdit` prefix differs from the reissue key, so an edit tab
                // and a reissue tab for the same invoice can be open side by side.
                var key = $"SalesInvoiceFormEdit:{_viewModel.SelectedSalesInvoice.Id}";
                var existing = TabPanelViewModel.Current?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);
                if (existing is not null)
                {
                    TabPanelViewModel.Current!.SelectedWorkspaceTab = existing;
                    return;
                }

                var view = SalesFormFactory.CreateForEdit(_viewModel.SelectedSalesInvoice.Id, true);
                TabHost.OpenThen(
                    key: key,
                    content: view,
                    title: TranslationSource.Instance["SalesTabTitleSpaced"],
                    onClosed: () => _ = _viewModel.LoadAsync());
            }
            else
            {
                _service.DisplayMessage(Messages.SelectSalesInvoice);
            }
        }

        /// <summary>
        /// Only a selection is required here; no permission flag is checked before splitting.
        /// </summary>
        private void SplitSalesInvoice_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesInvoice == null)
            {
                _service.DisplayMessage(Messages.SelectSalesInvoice);
                return;
            }

            // Example: invoice Id 42 gives the key "SalesInvoiceSplit:42", so a second split click
            // on that invoice selects the open tab.
            var key = $"SalesInvoiceSplit:{_viewModel.SelectedSalesInvoice.Id}";
            var existing = TabPanelViewModel.Current?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);
            if (existing is not null)
            {
                TabPanelViewModel.Current!.SelectedWorkspaceTab = existing;
                return;
            }

            var tab = new SplitSalesInvoiceForm(_viewModel.SelectedSalesInvoice.Id, true);
            TabHost.OpenThen(
                key: key,
                content: tab,
                title: TranslationSource.Instance["SplitInvoiceTabTitle"],
                onClosed: () => _ = _viewModel.LoadAsync());
        }

        /// <summary>
        /// Builds a brush from the `background.png` pack resource bundled with the application.
        /// </summary>
        private static ImageBrush? GetImageBrush()
        {
            try
            {
                var resource = new Uri("pack://application:,,,/Image/background.png", UriKind.Absolute);
                var brush = new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(resource))
                {
                    Opacity = 1
                };

                return brush;
            }
            catch (System.Exception)
            {
                // Any failure while creating the bitmap or brush yields null.
                return null; // Return null if image not found
            }
        }
    }
}
