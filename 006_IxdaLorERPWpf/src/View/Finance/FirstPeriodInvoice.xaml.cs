/*
 * Runs the first-period purchase invoice form, bound to a FormViewModel that is built with a
 * Connect taken from the service provider. The parameterless constructor starts a new invoice when
 * the control loads. The id constructor loads an existing invoice for editing and closes its host
 * window when the view model raises CloseFrom. Long operations disable the control and start the
 * Loading() animation, which keeps running until _isLoadComplete is set by EndLoading or by an
 * import handler. Key and button handlers open the quantity and price dialogs, find items by
 * barcode or name, import from other systems and export the detail rows to Excel.
 */
using DotNetKit.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.Excel;
using IxdaLor.ERP.Wpf.Helpers.ImportJalnolix;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.ItemsSameBarcod;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FormViewModel = IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos.FormViewModel;
using IndexViewModel = IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos.IndexViewModel;

namespace IxdaLor.ERP.Wpf.View.Finance
{
    /// <summary>
    /// Interaction logic for FirstPeriodInvoice.xaml
    /// </summary>
    public partial class FirstPeriodInvoice : UserControl, IWindow
    {
        /// <summary>
        /// The same instance is passed straight to QuantityInvoiceForm and PriceInvoiceForm, so
        /// their edits act on this form's state.
        /// </summary>
        private FormViewModel _viewModel;
        private readonly ERPServices _service;
        /// <summary>
        /// This is evaluated on every read, so each animation frame uses the current translation of
        /// the wait text.
        /// </summary>
        private static string message => TranslationSource.Instance["PleaseWaitLabel"];
        /// <summary>
        /// Stop signal for the Loading() loop. Whoever ends an operation sets it to true, and the
        /// loop sets it back to false when it exits so the next operation starts clean.
        /// </summary>
        private bool _isLoadComplete;
        public Guid Id { get; }

        public IndexViewModel ViewModel { get; }

        /// <summary>
        /// New-invoice constructor. It creates its own IndexViewModel and subscribes to Loading and
        /// EndLoading, so work started by the view model also shows the wait label.
        /// </summary>
        public FirstPeriodInvoice()
        {
            InitializeComponent();
            var connect = ServiceProviderHelper.ServiceProvider.GetRequiredService<Connect>();
            _viewModel = new FormViewModel(this, new IndexViewModel(this), connect);
            DataContext = _viewModel;
            Loaded += (s, e) =>
            {
                _viewModel.LoadAsync().GetAwaiter();
            };
            _viewModel.OpenItemsSameBarcodeView += _viewModel_OpenItemsSameBarcodeView;
            _viewModel.Loading += Loading;
            _viewModel.EndLoading += EndLoading;
            _service = new ERPServices();
        }

        /// <summary>
        /// Edit constructor. It reuses the caller's IndexViewModel and loads the invoice with this
        /// id once the control has loaded.
        /// </summary>
        public FirstPeriodInvoice(Guid id, IndexViewModel viewModel)
        {
            InitializeComponent();
            var connect = ServiceProviderHelper.ServiceProvider.GetRequiredService<Connect>();
            _viewModel = new FormViewModel(this, viewModel, connect);
            DataContext = _viewModel;
            Loaded += (s, e) =>
            {
                _viewModel.GetEditExtendPurchaseWithDetailsById(id).GetAwaiter();
            };
            _viewModel.CloseFrom += FramePopulatedHander;
            _viewModel.OpenItemsSameBarcodeView += _viewModel_OpenItemsSameBarcodeView;
            _service = new ERPServices();
        }

        /// <summary>
        /// Window.GetWindow only finds a window if the control is hosted in one, as the main menu's
        /// edit action does.
        /// </summary>
        private void FramePopulatedHander(object sender, EventArgs e)
        {
            var window = Window.GetWindow(this);
            window.Close();
        }

        /// <summary>
        /// Shows the items that share a barcode in a modal dialog. The chosen entry comes back
        /// through Window_OnSelectItem into SetSelectedItem.
        /// </summary>
        private void _viewModel_OpenItemsSameBarcodeView(object sender, ObservableCollection<KeyValuePair> e)
        {
            var itemsSameBarcodView = new ItemsSameBarcodView(e);
            itemsSameBarcodView.OnSelectItem += Window_OnSelectItem;
            itemsSameBarcodView.ShowDialog();
        }

        private void Window_OnSelectItem(object sender, KeyValuePair e)
        {
            _viewModel.SetSelectedItem(e);
        }
        public List<object> GetControles()
        {
            return new List<object>();
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // F1 and F2 work only with a selected invoice row. F1 marks the key as handled and F2
            // does not. The base call runs in every case.
            if (e.Key == Key.F1 && _viewModel.PurchaseInvoiceSelectedRow != null)
            {
                e.Handled = true;
                var quantityInvoiceForm = new QuantityInvoiceForm(_viewModel);
                quantityInvoiceForm.ShowDialog();
            }
            else if (e.Key == Key.F2 &&
                    _viewModel.PurchaseInvoiceSelectedRow != null)
            {
                var priceInvoiceForm = new PriceInvoiceForm(_viewModel);
                priceInvoiceForm.ShowDialog();
            }
            base.OnPreviewKeyDown(e);

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var quantityInvoiceForm = new QuantityInvoiceForm(_viewModel);
            quantityInvoiceForm.ShowDialog();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            var priceInvoiceForm = new PriceInvoiceForm(_viewModel);
            priceInvoiceForm.ShowDialog();
        }
        private async void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && _viewModel.ItemSeacrchValue != null)
            {
                e.Handled = true;
                // Matching ignores case on both any barcode and the item's Value, and the first
                // match wins. For example, "ab12" matches barcode "AB12". If nothing matches,
                // FirstOrDefault returns null and the selection is cleared.
                _viewModel.ItemSelectedRow = _viewModel.ItemRows.Where(i => i.Barcodes.Any(nn => nn.ToLower() == _viewModel.ItemSeacrchValue.ToLower()) || (i.Item.Value.ToLower() == _viewModel.ItemSeacrchValue.ToLower()))
                    .FirstOrDefault();
                return;

            }
        }


        private async void CmbProduct_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && !string.IsNullOrWhiteSpace(_viewModel.ItemBarcode))
            {
                e.Handled = true;
                await _viewModel.GetItemByBarCodeAsync();
                // If a barcode is still present after the lookup and the combo box is visible, its
                // text is selected and focused, so the next entry overwrites it.
                if (!string.IsNullOrWhiteSpace(_viewModel.ItemBarcode) && _viewModel.CmbBarcodeVisibility)
                {
                    CmbProduct.SelectAll();
                    CmbProduct.Focus();
                }
                return;
            }

        }



        /// <summary>
        /// Cycles the prefix "", ".", "..", "..." in front of the wait message, one step every 250
        /// ms. The flag is checked before each frame, so the loop stops within about 250 ms of
        /// being signalled, or after 10000 frames (about 2500 s) at most.
        /// </summary>
        public async void Loading()
        {
            var str = "";
            for (int i = 0; i < 10000; i++)
            {
                if (_isLoadComplete)
                    break;
                switch (str)
                {
                    case "":
                        str = ".";
                        break;
                    case ".":
                        str = "..";
                        break;
                    case "..":
                        str = "...";
                        break;
                    case "...":
                        str = "";
                        break;

                }
                LblWait.Content = $"{str}{message}";
                await Task.Delay(250);
            }
            // The flag is reset here, and the label is hidden, only after the loop has seen the
            // signal.
            _isLoadComplete = false;
            LblWait.Visibility = Visibility.Hidden;

        }
        /// <summary>
        /// Handler for the view model's Loading event: it disables input and starts the animation.
        /// </summary>
        private void Loading(object sender, EventArgs e)
        {
            IsEnabled = false;
            this.LblWait.Visibility = Visibility.Visible;
            Loading();
        }
        /// <summary>
        /// This does not hide the label itself. The running loop hides it on its next check.
        /// </summary>
        private void EndLoading(object sender, EventArgs e)
        {
            _isLoadComplete = true;
            IsEnabled = true;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Loading() is an async void method, so the call returns at its first await and the
        /// animation runs while the import is awaited. This handler passes false, and the next one
        /// passes true.
        /// </summary>
        private async void Button_Click_4(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            this.LblWait.Visibility = Visibility.Visible;
            Loading();
            await _viewModel.ImportJalnolixSystemAsync(false);
            _isLoadComplete = true;
            IsEnabled = true;
        }

        private async void Button_Click_OldVsrsion(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            this.LblWait.Visibility = Visibility.Visible;
            Loading();
            await _viewModel.ImportJalnolixSystemAsync(true);
            _isLoadComplete = true;
            IsEnabled = true;
        }

        /// <summary>
        /// Exports only when detail rows exist. An empty or cancelled path from the dialog ends the
        /// handler without a message.
        /// </summary>
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            if (_viewModel.PurchaseInvoiceDetailsRows.Count() > 0)
            {
                var path = _service.ShowExcelPathDiloge();
                if (string.IsNullOrWhiteSpace(path))
                {
                    return;
                }
                ExportImportExecl.CreatePurchaseInvoiceDetailsRowsExcel(_viewModel.PurchaseInvoiceDetailsRows, path);
                _service.DisplayMessage(Messages.CreateExcel);
            }
            else
            {
                _service.DisplayMessage(Messages.NoDataForPrint);
            }
        }

        /// <summary>
        /// سماح باضافة فاتورة ادخال بحسب ملف  اكسل
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Button_Click_6(object sender, RoutedEventArgs e)
        {
            // The Excel import is offered only when the invoice already has detail rows. Otherwise
            // the NoDataForPrint message is shown.
            if (_viewModel.PurchaseInvoiceDetailsRows.Count() > 0)
            {
                await _viewModel.ImportInvoiceWithItemCommand.ExecuteAsync();

            }
            else
            {
                _service.DisplayMessage(Messages.NoDataForPrint);
            }
        }

        private async void Button_Click_ShwehdiSoft(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            LblWait.Visibility = Visibility.Visible;
            Loading();

            await _viewModel.ImportShwehdiSoftSystemAsync();

            _isLoadComplete = true;
            IsEnabled = true;
        }
        private async void Button_Click_TraderSystem(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            LblWait.Visibility = Visibility.Visible;
            Loading();

            // The finally block stops the animation and re-enables the control even if the import
            // throws.
            try
            {
                await _viewModel.ImportTraderSystemSystemAsync();

            }
            finally
            {
                _isLoadComplete = true;
                IsEnabled = true;
            }
        }
    }
}
