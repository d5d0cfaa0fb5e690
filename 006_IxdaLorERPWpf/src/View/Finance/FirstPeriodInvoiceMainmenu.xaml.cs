/*
 * Shows the list of first-period purchase invoices through an IndexViewModel that loads when the
 * control appears. The selected row drives two actions. The report opens in a separate, non-modal
 * window, while editing opens a FirstPeriodInvoice for the row's Id in a maximized modal window
 * that shares this same view model. With no row selected, either action shows the
 * SelectPurchaseInvoice message instead.
 */
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices.Report;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IndexViewModel = IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos.IndexViewModel;

namespace IxdaLor.ERP.Wpf.View.Finance
{
    /// <summary>
    /// Interaction logic for FirstPeriodInvoiceMainmenu.xaml
    /// </summary>
    public partial class FirstPeriodInvoiceMainmenu : UserControl, IWindow
    {
        private IndexViewModel _viewModel;
        private ERPServices _service;
        public FirstPeriodInvoiceMainmenu()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel(this);
            DataContext = _viewModel;
            _service = new ERPServices();
            Loaded += (s, e) =>
            {
                _viewModel.LoadAsync().GetAwaiter();
            };
        }

        public List<object> GetControles()
        {
            return new List<object>();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (_viewModel.PurchaseInvoiceSelectedRow != null)
            {
                // Show() is non-modal, so the list stays usable while the report is open.
                var window = new PurchasInvoiceReport(_viewModel);
                window.Show();

            }
            else
            {
                _service.DisplayMessage(Core.Resources.Messages.SelectPurchaseInvoice);
            }

        }

        private void Button_Click_Edit(object sender, RoutedEventArgs e)
        {
            if (_viewModel.PurchaseInvoiceSelectedRow != null)
            {
                // Passing this view model lets the edit form work against the same list this
                // control shows.
                var form = new FirstPeriodInvoice(_viewModel.PurchaseInvoiceSelectedRow.Id, _viewModel);

                var win = new Window
                {
                    Title = TranslationSource.Instance["EditInvoiceTitle"],
                    Content = form,
                    Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                    Background = GetImageBrush(),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    WindowState = WindowState.Maximized
                };
                // ShowDialog blocks until the form closes its host window through its CloseFrom
                // handler, or until the user closes it.
                win.ShowDialog();
            }
            else
            {
                _service.DisplayMessage(Core.Resources.Messages.SelectPurchaseInvoice);
            }
        }

        /// <summary>
        /// Any failure while loading the packed background image returns null, so the edit window
        /// still opens, just without the image background.
        /// </summary>
        private static ImageBrush? GetImageBrush()
        {
            try
            {
                return new ImageBrush(new BitmapImage(new Uri(@"pack://application:,,,/Image/background.png", UriKind.Absolute)))
                {
                    Opacity = 1,
                };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
