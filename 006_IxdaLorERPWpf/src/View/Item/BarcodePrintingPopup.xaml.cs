/*
 * Lets the user choose a starting cell on a barcode label sheet and then opens a barcode report.
 * The constructor builds a BarcodeViewModel from this window and the item id and binds it as the
 * DataContext. Loading the barcode data starts only once the window has loaded. The print button
 * checks the chosen start cell, hands the same view model to the report, and then clears the view
 * model.
 */
using IxdaLor.ERP.Wpf.View.Item.Reports;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.Item

{
    public partial class BarcodePrintingPopup : Window, IxdaLorApp.IWindow
    {

        private readonly BarcodeViewModel _viewModel;
        Guid Id;
        private BarcodeReport _itemsReport;
        private ERPServices _services;
        public BarcodePrintingPopup(Guid id)
        {
            InitializeComponent();
            Id = id;
            _viewModel = new BarcodeViewModel(this, Id);
            _services = new ERPServices();

            // ربط الواجهة بالخصائص
            this.DataContext = _viewModel;


            // The load is started from the Loaded event rather than the constructor, and the
            // handler does not wait for it to finish.
            Loaded += (s, e) => _viewModel.LoadBarcodeAsync();
        }

        public List<object> GetControles()
        {
            var controles = new List<object>();

            // لا يوجد عناصر تحكم القابلة للغة في هذه النافذة
            // إضافة الاسم فقط
            controles.Add(this.Name);

            return controles;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The start column must be 1 to 5. A value of 0 or 6, for example, shows a message and
            // no report is created.
            if (_viewModel.ColumnStart < 1 || _viewModel.ColumnStart > 5)
            {
                _services.DisplayMessage(TranslationSource.Instance["BarcodeColumnRangeMessage"]);
                return;
            }
            // The start row must be 1 to 13, and it is checked in the same way as the column.
            if (_viewModel.RowStart < 1 || _viewModel.RowStart > 13)
            {
                _services.DisplayMessage(TranslationSource.Instance["BarcodeRowRangeMessage"]);
                return;
            }
            // The report gets the view model itself, so it reads the validated start cell; Clear
            // runs only after Show has been called.
            _itemsReport = new BarcodeReport(_viewModel);
            _itemsReport.Show();
            _viewModel.Clear();
        }

    }

}
