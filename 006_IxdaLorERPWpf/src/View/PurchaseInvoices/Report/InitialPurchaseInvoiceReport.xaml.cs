/*
 * Shows a printable purchase invoice. Once the window has loaded, the view model fetches the
 * invoice with its detail lines, and those lines are flattened into one DataTable that is handed
 * to the local report viewer. Each row holds one detail line, and only the first row also carries
 * the invoice-level fields. GetPurchaseWithDetailsAsync and LoadReport share PurchaseInvoicedetail
 * and _purchaseInvoice, so LoadReport has to run after the table is built.
 */
using Microsoft.Reporting.WinForms;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using MahApps.Metro.Controls;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices.Report
{
    /// <summary>
    /// Interaction logic for InitialPurchaseInvoiceReport.xaml
    /// </summary>
    public partial class InitialPurchaseInvoiceReport : MetroWindow
    {
        private readonly InitialPurchaseViewModel _viewModel;
        private ERPServices _service;
        /// <summary>
        /// Set only after a load succeeds, so the data source is added to the viewer at most once.
        /// </summary>
        private bool _isReportViewerLoaded;
        ExtendOutputModel _purchaseInvoice;
        DataTable PurchaseInvoicedetail=new DataTable();    

        public InitialPurchaseInvoiceReport (InitialPurchaseViewModel viewModel )
        {
            InitializeComponent();

            _viewModel = viewModel;
            _service = new ERPServices();

           

            Loaded += (s, e) =>
            {
                // OnCompleted queues LoadReport to run once the fetch and the table build finish,
                // without blocking the Loaded handler.
                GetPurchaseWithDetailsAsync().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });
            };

        }
        public async Task GetPurchaseWithDetailsAsync()
        {
            
            // Fills the view model's PurchaseInvoice, which is then copied into _purchaseInvoice
            // for the row builder below.
            await _viewModel.GetPurchaseWithDetailsById();

            _purchaseInvoice = _viewModel.PurchaseInvoice;

            var _dssale = new ReportDatasets.PurchasInvoiceReport();
             // A fresh table is made on each call, so repeated fetches do not pile up rows. Rows
             // are filled by index, so the column order runs from ExpiryDate at index 0 to
             // Remander at index 27, and inserting or moving a column shifts every later index.
             PurchaseInvoicedetail = new DataTable();
            PurchaseInvoicedetail.Columns.Add("ExpiryDate", System.Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Quantity", System.Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Reduction", System.Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemName", System.Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("MeasureUnitName", System.Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Price", System.Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelSingelItem", System.Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelSingelReduction", System.Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Net", System.Type.GetType("System.Decimal"));

            //Fields To The Purchase Table
            PurchaseInvoicedetail.Columns.Add("Account", System.Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Number", System.Type.GetType("System.Int32"));
            PurchaseInvoicedetail.Columns.Add("Classification", System.Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Currency", System.Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Date", System.Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Inventory", System.Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("PaymentMethod", System.Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Type", System.Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Note", System.Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("PaidValue", System.Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("SupplierInvoiceDate", System.Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("SupplierInvoiceNumber", System.Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("TotelPrice", System.Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelReduction", System.Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("User", System.Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelExpenses", System.Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelNet", System.Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelReduction", System.Type.GetType("System.String"));

            PurchaseInvoicedetail.Columns.Add("Remander", System.Type.GetType("System.Decimal"));
            DataRow dataRow = PurchaseInvoicedetail.NewRow();




            // Only the first detail line gets the invoice columns 9 to 27, and later lines leave
            // them DBNull. With no detail lines the table stays empty, so no invoice values reach
            // the report either.
            bool isFirst = true;
            foreach (IxdaLor.ERP.Core.Models.PurchaseInvoicedetails.OutputModel d in _purchaseInvoice.PurchaseInvoicedetails)
            {
                if (isFirst == true)
                {
                    dataRow = PurchaseInvoicedetail.NewRow();
                    // A line without an expiry date shows the translated ReportValueNone text
                    // instead of a date.
                    dataRow[0] = d.ExpiryDate == null ? TranslationSource.Instance["ReportValueNone"] : d.ExpiryDate.Value.ToShortDateString();
                    dataRow[1] = decimal.Round(d.Quantity, 3);
                    dataRow[2] = decimal.Round(d.Reduction, 3);
                    dataRow[3] = d.ItemName;
                    dataRow[4] = d.MeasureUnitName;
                    dataRow[5] = decimal.Round(d.Price,3);
                    dataRow[6]=decimal.Round(d.Price*d.Quantity,3);
                    dataRow[7] = decimal.Round(d.TotelReduction, 3);
                    // Net per line is price times quantity, minus both reductions, plus expenses.
                    // For example, 10 × 3 − (2 + 1) + 4 = 31.
                    dataRow[8]=decimal.Round(d.Price*d.Quantity-(d.TotelReduction+d.Reduction)+d.TotalExpenses,3);
                    dataRow[9] = _purchaseInvoice.PaymentAccountName;
                    dataRow[10] = _purchaseInvoice.Number;
                    dataRow[11] = _purchaseInvoice.Classification.DisplayName();
                    dataRow[12] = _purchaseInvoice.CurrencyName;
                    dataRow[13] = _purchaseInvoice.Date.ToShortDateString();
                    dataRow[14] = _purchaseInvoice.InventoryName;
                    dataRow[15] = _purchaseInvoice.PaymentAccountName;
                    dataRow[16] =_purchaseInvoice.Type.DisplayName() ;
                    dataRow[17] = _purchaseInvoice.Note;
                    dataRow[18] =  decimal.Round( _purchaseInvoice.PaidValue, 3);
                    dataRow[19] = _purchaseInvoice.SupplierInvoiceDate.ToShortDateString();
                    dataRow[20] = _purchaseInvoice.SupplierInvoiceNumber;
                    // This is the invoice total without expenses, converted by the exchange rate;
                    // for example, (110 − 10) / 2 = 50. ExchangeRate must be nonzero, or the
                    // decimal division throws.
                    dataRow[21] = decimal.Round((( _purchaseInvoice.TotelPrice-_purchaseInvoice.TotelExpenses)/_purchaseInvoice.ExchangeRate),3);
                    dataRow[22] = decimal.Round( _purchaseInvoice.TotelReduction, 3);
                    dataRow[23] = _purchaseInvoice.UserName;
                    dataRow[24] = decimal.Round( _purchaseInvoice.TotelExpenses, 3);
                    // Total price plus expenses; for example, 110 + 10 = 120.
                    dataRow[25] = decimal.Round( _purchaseInvoice.TotelPrice+ _purchaseInvoice.TotelExpenses, 3);
                    dataRow[26] = decimal.Round( _purchaseInvoice.TotelReduction, 3);
                    // Remaining amount is the total price minus what was paid; for example, 110 −
                    // 60 = 50.
                    dataRow[27] = decimal.Round(_purchaseInvoice.TotelPrice-_purchaseInvoice.PaidValue, 3);




                    PurchaseInvoicedetail.Rows.Add(dataRow);
                    isFirst = false;
                }
                else
                {
                    dataRow = PurchaseInvoicedetail.NewRow();
                    // Later lines fill only the nine detail columns and leave the invoice columns
                    // empty.
                    dataRow[0] = d.ExpiryDate == null ? TranslationSource.Instance["ReportValueNone"] : d.ExpiryDate.Value.ToShortDateString();
                    dataRow[1] = decimal.Round(d.Quantity, 3);
                    dataRow[2] = decimal.Round(d.Reduction, 3);
                    dataRow[3] = d.ItemName;
                    dataRow[4] = d.MeasureUnitName;
                    dataRow[5] = decimal.Round(d.Price, 3);
                    dataRow[6] = d.Price*d.Quantity;
                    dataRow[7] = decimal.Round(d.TotelReduction, 3);
                    dataRow[8] = decimal.Round(d.Price * d.Quantity-(d.TotelReduction+d.Reduction)+d.TotalExpenses, 3);


                    PurchaseInvoicedetail.Rows.Add(dataRow);
                }


            }
        }

        private void LoadReport()
        {
            try
            {
                if (!_isReportViewerLoaded)
                {
                    // ReportsHelper resolves the report definition by name, and the data source
                    // Name below has to match the dataset name the report expects.
                    this.ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath("PurchasInvoiceReport");
                    //Passing data into the report source 

                    ReportDataSource ReportSource = new
                    ReportDataSource()
                    {
                        Name = "PurchasInvoiceReport",
                        Value = PurchaseInvoicedetail 
                    };

                    this.ReportViewer.LocalReport.DataSources.Add(ReportSource);
                    // RefreshReport renders the report with the data source just added.
                    this.ReportViewer.RefreshReport();

                    _isReportViewerLoaded = true;
                }
            }

            catch (Exception ex)
            {
                // Setup failures are logged rather than shown. The flag stays false after a
                // failure, so a later call would try the load again.
                _service.LogError("InitialPurchaseInvoiceReport / LoadReport", null, ex);
            }
        }
    }
}
