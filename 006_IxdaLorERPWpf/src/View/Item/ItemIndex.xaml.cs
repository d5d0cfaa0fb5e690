/*
 * Shows the item index. Its view model is created with a Connect service resolved from the
 * application service provider and loads itself when the control is loaded. Buttons pass the
 * current ItemId to the edit view, a barcode printing popup and a barcode form, open an add-item
 * tab, and show the item report in one of two modes. The report and printing windows open with
 * Show, and the barcode form opens with ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item.Report;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Wpf.Helpers.ImportJalnolix;
namespace IxdaLor.ERP.Wpf.View.Item
{
    /// <summary>
    /// Interaction logic for ItemIndex.xaml
    /// </summary>
    public partial class ItemIndex : UserControl, IWindow
    {
        readonly IndexViewModel _viewModel;

        public ItemIndex()
        {
            InitializeComponent();
            // If the provider is null or Connect is not registered, connect is null and the view
            // model receives null.
            var connect = ServiceProviderHelper.ServiceProvider?.GetService<Connect>();
            _viewModel = new IndexViewModel(this, connect);
            DataContext = _viewModel;
            Loaded += (s, e) => _ = _viewModel.LoadAsync();
        }
        void Button_Click(object sender, RoutedEventArgs e)
        {
            OpenViewHelper.OpenAppropriateEditItemView(_viewModel.ItemId, _viewModel);
        }

        void Button_Click_1(object sender, RoutedEventArgs e)
        {
            ActionTabItem action = OpenViewHelper.GetAppropriateItemView();
            // The tab is opened under the fixed key "ItemForm", with its title looked up from the
            // translation source.
            TabHost.Open("ItemForm", action.Content, TranslationSource.Instance["AddItemTabTitle"]);
        }

        private static ImageBrush GetImageBrush()
        {
            try
            {
                ImageBrush backgroundBrush = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Image/background.png", UriKind.Absolute)));
                backgroundBrush.Opacity = 1.0;
                return backgroundBrush;

            }
            catch (Exception)
            {
                return null;
            }
        }

        #region --Methods--
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // The two report buttons differ only in the second argument: 0 here and 1 in the
            // handler below.
            var report = new ItemReport(_viewModel, 0);
            report.Show();
        }
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            var report = new ItemReport(_viewModel, 1);
            report.Show();
        }
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            var barcodeFormView = new BarcodePrintingPopup(_viewModel.ItemId);
            barcodeFormView.Show();
        }
        #endregion

        public List<object> GetControles()
        {
            return new List<object>() { };
        }

        private void BtnBarcodeFormView(object sender, RoutedEventArgs e)
        {
            var barcode = new Customer.BarcodeFormView(_viewModel);
            barcode.ShowDialog();

        }
        private void Button_Click_BarcodesPopup(object sender, RoutedEventArgs e)
        {
        }
    }
}
