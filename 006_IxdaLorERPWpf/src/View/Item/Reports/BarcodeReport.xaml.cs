/*
 * Builds a table of barcode images and shows it in an embedded local report viewer, either for one
 * item described by a BarcodeViewModel or for each row of a purchase invoice list. The
 * IsLableBarcode setting picks one of two paths when the window is built. One path is a
 * five-column sheet filled by GetListAsync and shown by LoadReport. The other is a one-column
 * label strip filled by GetLabelListAsync and shown by LoadLableReport with a small custom paper
 * size. Both run from Loaded, and the builder must finish first because the loader binds the
 * shared items field.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Wpf.Helpers.Barcode;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Item;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using IxdaLorApp = IxdaLor.ERP.Wpf.IxdaLorApp;
using Windows = System.Windows;
using System.Drawing.Imaging;
using IxdaLor.ERP.Wpf.Reports;
using Microsoft.Reporting.WinForms;
using System.Data;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using System.Threading.Tasks;
using System.Linq;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Drawing.Printing;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using IxdaLor.ERP.Core.Shared;
using MahApps.Metro.Controls;
using System;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel;

namespace IxdaLor.ERP.Wpf.View.Item.Reports
{
    /// <summary>
    /// Interaction logic for BarcodeReport.xaml
    /// </summary>
    public partial class BarcodeReport : MetroWindow
    {
        /// <summary>
        /// Set once a report has been bound; the load methods check it so the data source is added
        /// and the report refreshed only on the first call.
        /// </summary>
        public bool IsReportViewerLoaded { get; set; }
        private readonly ERPServices _services;
        private readonly BarcodeViewModel _viewModel;
        private List<PurchaseInvoiceDetailsRow> _viewModelPrchaseDetails;
        /// <summary>
        /// Table handed to the report; each list builder replaces it with a new table, so a loader
        /// must run after a builder has filled it.
        /// </summary>
        private DataTable items = new DataTable();
        /// <summary>
        /// Expanded copies of the invoice rows, one per unit of quantity; it is only appended to,
        /// so building the list twice in the same window would repeat every barcode.
        /// </summary>
        private List<BarcodeReportModel> barcodes = new List<BarcodeReportModel>();
        /// <summary>
        /// Single-item mode: barcode, price, display flags, quantity and start position all come
        /// from the view model, which also becomes the data context.
        /// </summary>
        public BarcodeReport(BarcodeViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;
            _services = new ERPServices();
           
            // The setting is read only here, so changing it later does not switch an open window
            // between sheet and label layouts.
            if (ERPSettingProperty.IsLableBarcode == true) 
            { 
                // An exception from building or binding is logged and not rethrown, so the window
                // stays open.
                Loaded += async (s, e) => { try { await GetLabelListAsync(); LoadLableReport(); } catch (Exception ex) { _services.LogError("BarcodeReport / GetLabelListAsync ", null, ex); } };
            }
            else
            {
                Loaded += async (s, e) => { try { await GetListAsync(); LoadReport(); } catch (Exception ex) { _services.LogError("BarcodeReport / GetListAsync ", null, ex); } };
            }
        }
        /// <summary>
        /// Invoice mode: each detail row with a non-blank barcode contributes as many copies as its
        /// quantity; the list itself is used as the data context.
        /// </summary>
        public BarcodeReport(List<PurchaseInvoiceDetailsRow> prchaseDetails)
        {
            InitializeComponent();
            _viewModelPrchaseDetails = prchaseDetails;
            DataContext = _viewModelPrchaseDetails;
            _services = new ERPServices();
            if (ERPSettingProperty.IsLableBarcode == true)
            {
                Loaded += async (s, e) => { try { await GetLabelListAsync(prchaseDetails); LoadLableReport(); } catch (Exception ex) { _services.LogError("BarcodeReport / GetLabelListAsync ", null, ex); } };
            }
            else
            {
                Loaded += async (s, e) => { try { await GetListAsync(prchaseDetails); LoadReport(); } catch (Exception ex) { _services.LogError("BarcodeReport / GetListAsync ", null, ex); } };
            }
        }

        /// <summary>
        /// Encodes the image as JPEG into memory and returns the bytes, because every report table
        /// column is typed as a byte array.
        /// </summary>
        public byte[] ImageToByteArray(System.Drawing.Image imageIn)
        {
            using (var ms = new MemoryStream())
            {
                imageIn.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Lays out copies of one barcode on a five-column sheet, leaving empty cells before the
        /// chosen start row and start column.
        /// </summary>
        public async Task GetListAsync()
        {
            var item = new BarcodeReportModel()
            {
                TextBarcode = _viewModel.SelectedBarcode.Barcode,
                TextName = _viewModel.ItemName,

                Textprice = _viewModel.SelectedBarcode.Price,
                TextMarketName = ERPSettingProperty.CompanyName,

                IsName = _viewModel.IsName,
                IsPrice = _viewModel.IsPrice,
                IsMarketName = _viewModel.IsMarketName
            };
            // One image is generated here and its bytes are reused for every copy.
            var barcode = Barcode.Code128V2(item);
            var dataSEt = new ItemDataSet();
            items = new DataTable();
            items.Columns.Add("c1", Type.GetType("System.Byte[]"));
            items.Columns.Add("c2", Type.GetType("System.Byte[]"));
            items.Columns.Add("c3", Type.GetType("System.Byte[]"));
            items.Columns.Add("c4", Type.GetType("System.Byte[]"));
            items.Columns.Add("c5", Type.GetType("System.Byte[]"));

            DataRow dr = items.NewRow();
            var imageBarcodeTemp= ImageToByteArray(barcode);

            var columns = _viewModel.ColumnStart; //ستون الشروع
            // Count of whole rows to leave empty above the start row.
            var rows = _viewModel.RowStart - 1;// سطر الشروع
            var startCol = columns;
            var blankCellCount = 0;
            var cellIndex = 0;
            var mod = columns % 5; //باقي عدد الاغمدة على 5
            // Example: ColumnStart 3, RowStart 2 gives rows 1 and blankCellCount 8; the loop adds two rows
            // and one is removed below, leaving one blank row, then filling starts at the third
            // column.
            blankCellCount = columns + 5 * rows;//عدد الاغمدة الفارغة
            int j = 1;
            // Adds an empty row every fifth step and once more on the last step. Example:
            // ColumnStart 1 and RowStart 1 give blankCellCount 1, so only the last-step row is
            // added, it is removed below, and filling starts in the first cell of the first row.
            for (int i = 1; i <= blankCellCount; i++)
            {
                if (j == 5 || i == blankCellCount)
                {
                    items.Rows.Add(dr);
                    dr = items.NewRow();
                    j = 0;
                    dr[j] = null;
                }
                j = j + 1;

            }
            // For a start column from 1 to 5 the loop above adds one more row than the rows to
            // skip, so one is dropped here.
            items.Rows.RemoveAt(0);
            // The first data row is the fresh row created by the last blank add, so its cells
            // before the start column stay empty.
            cellIndex = startCol - 1;
            // Example: start column 3 and Quntity 4 fill cells 3 to 5 and add that row when
            // cellIndex reaches 5, then put the fourth copy in cell 1 of a new row, added at the
            // last copy; Quntity 0 adds no data rows.
            for (int i = 0; i < _viewModel.Quntity; i++)
            {
                dr[cellIndex] = imageBarcodeTemp;
                cellIndex = cellIndex + 1;

                if (cellIndex == 5 || (cellIndex > 0 && i >= _viewModel.Quntity - 1))
                {
                    items.Rows.Add(dr);
                    dr = items.NewRow();
                    cellIndex = 0;
                }

            }
            dataSEt.Tables.Add(items);
            await Task.CompletedTask;
        }
        /// <summary>
        /// Label variant for one item: the label image sits in the first column of its own row,
        /// once per copy, with the other four columns left empty.
        /// </summary>
        public async Task GetLabelListAsync()
        {
            var item = new BarcodeReportModel()
            {
                TextBarcode = _viewModel.SelectedBarcode.Barcode,
                TextName = _viewModel.ItemName,

                Textprice = _viewModel.SelectedBarcode.Price,
                TextMarketName = ERPSettingProperty.CompanyName,

                IsName = _viewModel.IsName,
                IsPrice = _viewModel.IsPrice,
                IsMarketName = _viewModel.IsMarketName
            };
            var barcode = Barcode.Code128VLable(item);
            var dataSEt = new ItemDataSet();
            items = new DataTable();
            items.Columns.Add("c1", Type.GetType("System.Byte[]"));
            items.Columns.Add("c2", Type.GetType("System.Byte[]"));
            items.Columns.Add("c3", Type.GetType("System.Byte[]"));
            items.Columns.Add("c4", Type.GetType("System.Byte[]"));
            items.Columns.Add("c5", Type.GetType("System.Byte[]"));

            DataRow dr = items.NewRow();
            var imageBarcodeTemp = ImageToByteArray(barcode);
            for (int i = 0; i < _viewModel.Quntity; i++)
            {
                dr[0] = imageBarcodeTemp;
                items.Rows.Add(dr);
                dr = items.NewRow();

            }
            dataSEt.Tables.Add(items);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Sheet layout for invoice rows: expands the rows into one model per copy, then packs a
        /// separately generated image for each into rows of five cells.
        /// </summary>
        public async Task GetListAsync(List<PurchaseInvoiceDetailsRow> prchaseDetails)
        {
            var dataSEt = new ItemDataSet();
            items = new DataTable();

            // ToList forces the lazy Select to run GetBarcodesInOneList for every row; what
            // matters is that it appends to the barcodes field, which the loop below reads.
            var test = prchaseDetails.Select(b => GetBarcodesInOneList(b)).ToList();

            items.Columns.Add("c1", Type.GetType("System.Byte[]"));
            items.Columns.Add("c2", Type.GetType("System.Byte[]"));
            items.Columns.Add("c3", Type.GetType("System.Byte[]"));
            items.Columns.Add("c4", Type.GetType("System.Byte[]"));
            items.Columns.Add("c5", Type.GetType("System.Byte[]"));
            int i = 0;
            int j = 0;
            DataRow dr = items.NewRow();
            foreach (var item in barcodes)
            {
                i = i + 1;
                // An image is generated for each copy, even when consecutive copies share a
                // barcode.
                var barcode = Barcode.Code128V2(item);
                var image = ImageToByteArray(barcode);

                dr[j] = image;
                j = j + 1;

                // Closes a row at five cells or at the last barcode. Example: 7 barcodes give one
                // full row and a second row with two images and three empty cells; no barcodes add
                // no row.
                if (j == 5 || i == barcodes.Count && j > 0)
                {
                    items.Rows.Add(dr);
                    dr = items.NewRow();
                    j = 0;
                }
            }

            dataSEt.Tables.Add(items);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Label layout for invoice rows: a one-column table where each detail with a non-blank
        /// barcode gets one label image repeated Quantity times, one image per row.
        /// </summary>
        public async Task GetLabelListAsync(List<PurchaseInvoiceDetailsRow> prchaseDetails)
        {
            var dataSEt = new ItemDataSet();
            items = new DataTable();
            items.Columns.Add("c1", Type.GetType("System.Byte[]"));


            foreach (var item in prchaseDetails)
            {
                if(!string.IsNullOrWhiteSpace(item.Barcode)) {
                    // The price is rounded to three decimal places before becoming text; the name
                    // is always shown, while price and company name follow the global settings.
                    BarcodeReportModel barcodeReportModelTemp = new BarcodeReportModel()
                    {
                        TextBarcode = item.Barcode,
                        TextName = item.ItemName,

                        Textprice = decimal.Round(item.MeasureUnitSalsePrice, 3).ToString(),
                        TextMarketName = ERPSettingProperty.CompanyName,

                        IsName = true,
                        IsPrice = ERPSettingProperty.PrudactPrice,
                        IsMarketName = ERPSettingProperty.MarketName
                    };

                    DataRow dr = items.NewRow();
                    
                        var barcode = Barcode.Code128VLable(barcodeReportModelTemp);

                        var image = ImageToByteArray(barcode);
                        // A Quantity of zero or less adds no rows for that detail.
                        for (int i = 0; i < item.Quantity; i++)
                        {
                            dr[0] = image;
                            items.Rows.Add(dr);

                            dr = items.NewRow();
                        }
                    }
                
            }

            dataSEt.Tables.Add(items);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Appends one model per unit of the row's quantity to the shared barcodes field and
        /// returns that same field, so the result grows with every call rather than holding only
        /// this row.
        /// </summary>
        private List<BarcodeReportModel> GetBarcodesInOneList(PurchaseInvoiceDetailsRow item)
        {
            for (int i = 1; i <= item.Quantity; i++)
            {
                if(!string.IsNullOrWhiteSpace(item.Barcode)) {
                    barcodes.Add(new BarcodeReportModel()
                    {
                        TextBarcode = item.Barcode,
                        TextName = item.ItemName,

                        Textprice = decimal.Round(item.MeasureUnitSalsePrice, 3).ToString(),

                        TextMarketName = ERPSettingProperty.CompanyName,

                        IsName = true,
                        IsPrice = ERPSettingProperty.PrudactPrice,
                        IsMarketName = ERPSettingProperty.MarketName
                    });
                }
            }
         
            return barcodes;
        }

        /// <summary>
        /// Points the viewer at the sheet report definition and binds items under the name
        /// BarcodeReport, which must match the dataset name the report definition uses.
        /// </summary>
        private void LoadReport()
        {
            try
            {
                if (!IsReportViewerLoaded)
                {
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("BarcodeReport");
                    var rundeservice = new ReportDataSource() { Name = "BarcodeReport", Value = items };

                    ReportViewer.LocalReport.DataSources.Add(rundeservice);
                    ReportViewer.RefreshReport();
                    IsReportViewerLoaded = true;
                }
            }
            catch (Exception WinrarEx)
            {
                _services.LogError("BarcodeReport / LoadReport ", null, WinrarEx);
            }
        }
        /// <summary>
        /// Binds under the same data source name as the sheet report, then sets a custom paper of
        /// 155 by 95 hundredths of an inch while keeping the report's own orientation and margins.
        /// </summary>
        private void LoadLableReport()
        {
            try
            {
                if (!IsReportViewerLoaded)
                {
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("BarcodeLableReport");
                    var rundeservice = new ReportDataSource() { Name = "BarcodeReport", Value = items };


                    ReportViewer.LocalReport.DataSources.Add(rundeservice);
                    PageSettings pageSettings = new PageSettings();
                    pageSettings.PaperSize = new System.Drawing.Printing.PaperSize("Custom", 155, 95);
                    pageSettings.Landscape = ReportViewer.LocalReport.GetDefaultPageSettings().IsLandscape;
                    pageSettings.Margins = ReportViewer.LocalReport.GetDefaultPageSettings().Margins;
                    ReportViewer.SetPageSettings(pageSettings);
                    ReportViewer.RefreshReport();
                    IsReportViewerLoaded = true;
                }
            }
            catch (Exception WinrarEx)
            {
                _services.LogError("BarcodeReport / LoadReport ", null, WinrarEx);
            }
        }

    }

}
