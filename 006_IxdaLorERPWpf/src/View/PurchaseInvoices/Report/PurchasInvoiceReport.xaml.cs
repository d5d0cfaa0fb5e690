/*
 * Flattens one purchase invoice, taken from any of five sources, into a DataTable and binds it to
 * a Microsoft Reporting (RDLC) local report in this window. Each constructor stores its source and
 * hooks the window's Loaded event. That handler runs the matching builder, which replaces the
 * shared PurchaseInvoicedetail table, then calls LoadReport or LoadReport_A5 from the builder's
 * continuation. LoadReport renders the report in the viewer, while LoadReport_A5 passes it to
 * ReportsHelper.Print. ERPSettingProperty.PaperA4 decides which loader runs, except for the
 * extended output model, which always uses LoadReport, and a flag stops the report from being set
 * up twice.
 */
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using MahApps.Metro.Controls;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Threading.Tasks;
using System.Windows;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices.Report
{
    public partial class PurchasInvoiceReport : MetroWindow
    {
        /// <summary>
        /// Source for GetGridListAsync. Only the FormViewModel constructor sets it, so it is null
        /// when the window was built any other way.
        /// </summary>
        private readonly FormViewModel _viewModel;
        /// <summary>
        /// Source for GetpurchaseFirstProductoAsync. Only the matching constructor sets it.
        /// </summary>
        private readonly IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos.FormViewModel _viewModelPurchaseFirst;
        /// <summary>
        /// Source for GetpurchaseInvoiceByIdAsync, read through its PurchaseInvoiceSelectedRow and
        /// PurchaseInvoiceDetailGridRows.
        /// </summary>
        private readonly IndexViewModel _indexViewModel;
        /// <summary>
        /// Source for GetpurchaseFirstProductoIndexAsync. It stays null unless that constructor was
        /// used.
        /// </summary>
        private readonly IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos.IndexViewModel _indexFirstProductolModel;
        /// <summary>
        /// Only the last step of a successful LoadReport or LoadReport_A5 sets this to true, so
        /// later Loaded events skip the whole setup. After a failure it stays false, and the next
        /// Loaded event tries again.
        /// </summary>
        private Boolean _isReportViewerLoaded = false;
        /// <summary>
        /// Source for GetextendOutputModelAsync. Some of its money totals are multiplied by its
        /// ExchangeRate as they are copied.
        /// </summary>
        private IxdaLor.ERP.Core.Models.PurchaseInvoices.ExtendOutputModel _extendPurshaseOutputModel;
        /// <summary>
        /// Used in this class only to log exceptions caught by the two report loaders.
        /// </summary>
        private ERPServices _service;

        /// <summary>
        /// ReportNameFor reads this when a loader runs, which is after Loaded. A caller can
        /// therefore still change it between constructing the window and showing it.
        /// </summary>
        public bool PrintInEnglish { get; set; } = Localization.AppLanguage.IsEnglish;

        /// <summary>
        /// Shared by the builders and the loaders: each builder replaces it with a new table, and
        /// the loader then binds whatever table it holds. Its 28 columns are filled by position, so
        /// column order must match the indexes used in the builders, and the names must match the
        /// fields the report definition reads.
        /// </summary>
        DataTable PurchaseInvoicedetail = new DataTable();

        /// <summary>
        /// Builds the report from the values currently held by the purchase-invoice form view
        /// model, not from a stored record.
        /// </summary>
        public PurchasInvoiceReport(FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _service = new ERPServices();
            // The paper setting is read once, here at construction. Changing it later does not
            // affect a window that already exists.
            if (ERPSettingProperty.PaperA4)
            {
                // Work starts on Loaded rather than in the constructor, so the ReportViewer
                // created by InitializeComponent belongs to a loaded window when the report is set
                // up.
                this.Loaded += (s, e) =>
                {
                    // The builder finishes its work synchronously, so this continuation runs once
                    // the table is complete. OnCompleted does not check whether the task faulted,
                    // so the loader still runs if building threw, and it binds whatever the table
                    // held at that point.
                    GetGridListAsync().GetAwaiter().OnCompleted(() =>
                    {
                        LoadReport();
                    });
                };
            }
            else
            {
                // Same flow as the A4 branch, but it ends in LoadReport_A5, which prints instead
                // of showing the report in the viewer.
                this.Loaded += (s, e) =>
                {
                    GetGridListAsync().GetAwaiter().OnCompleted(() =>
                    {
                        LoadReport_A5();
                    });
                };
            }
        }
        /// <summary>
        /// Same wiring as the form constructor, but the table comes from the first-products form
        /// view model through GetpurchaseFirstProductoAsync.
        /// </summary>
        public PurchasInvoiceReport(IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos.FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModelPurchaseFirst = viewModel;
            _service = new ERPServices();
            if (ERPSettingProperty.PaperA4)
            {
                this.Loaded += (s, e) =>
                {
                    GetpurchaseFirstProductoAsync().GetAwaiter().OnCompleted(() =>
                    {
                        LoadReport();
                    });
                };
            }
            else
            {
                this.Loaded += (s, e) =>
                {
                    GetpurchaseFirstProductoAsync().GetAwaiter().OnCompleted(() =>
                    {
                        LoadReport_A5();
                    });
                };
            }
        }
        /// <summary>
        /// Used for an invoice picked in the purchase-invoice list. Header values come from the
        /// selected row, and lines come from the detail grid rows.
        /// </summary>
        public PurchasInvoiceReport(IndexViewModel indexViewModel)
        {
            InitializeComponent();
            _indexViewModel = indexViewModel;
            _service = new ERPServices();
            if (ERPSettingProperty.PaperA4)
            {
                this.Loaded += (s, e) =>
                {
                    GetpurchaseInvoiceByIdAsync().GetAwaiter().OnCompleted(() =>
                    {
                        LoadReport();
                    });
                };
            }
            else
            {
                this.Loaded += (s, e) =>
                {
                    GetpurchaseInvoiceByIdAsync().GetAwaiter().OnCompleted(() =>
                    {
                        LoadReport_A5();
                    });
                };
            }
        }
        /// <summary>
        /// Same wiring for an invoice picked in the first-products list, using
        /// GetpurchaseFirstProductoIndexAsync.
        /// </summary>
        public PurchasInvoiceReport(IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos.IndexViewModel indexFirstProductoViewModel)
        {
            InitializeComponent();
            _indexFirstProductolModel = indexFirstProductoViewModel;
            _service = new ERPServices();
            if (ERPSettingProperty.PaperA4)
            {
                this.Loaded += (s, e) =>
                {
                    GetpurchaseFirstProductoIndexAsync().GetAwaiter().OnCompleted(() =>
                    {
                        LoadReport();
                    });
                };
            }
            else
            {
                this.Loaded += (s, e) =>
                {
                    GetpurchaseFirstProductoIndexAsync().GetAwaiter().OnCompleted(() =>
                    {
                        LoadReport_A5();
                    });
                };
            }
        }

        /// <summary>
        /// Unlike the other constructors, this one ignores ERPSettingProperty.PaperA4 and always
        /// shows the report in the viewer through LoadReport.
        /// </summary>
        public PurchasInvoiceReport(ExtendOutputModel extendPurshaseOutputModel)
        {
            InitializeComponent();

            _extendPurshaseOutputModel = extendPurshaseOutputModel;
            _service = new ERPServices();

            // Only one handler is attached, so there is no A5 print path for this source.
            this.Loaded += (s, e) =>
            {
                GetextendOutputModelAsync().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });
            };
        }
        /// <summary>
        /// Builds the report table from _viewModel, which must be non-null, so it only works on a
        /// window created with the FormViewModel constructor. The only await is on an already
        /// finished task, so all the work is done before the task is returned. Each call starts
        /// from a new table, so calling it twice keeps only the second result.
        /// </summary>
        public async Task GetGridListAsync()
        {
            var ds = new ReportDatasets.PurchasInvoiceReport();
            // The table is replaced rather than cleared, so a table already handed to the viewer
            // is not changed in place.
            PurchaseInvoicedetail = new DataTable();

            // Type.GetType with a full system type name returns the same Type as typeof, for
            // example "System.Decimal" gives typeof(decimal). These column types are what the
            // report sees, and assigning a value that cannot convert to a column's type throws.
            PurchaseInvoicedetail.Columns.Add("ExpiryDate", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Quantity", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Reduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemName", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("MeasureUnitName", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Price", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelSingelItem", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelSingelReduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Net", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Account", Type.GetType("System.String"));
            // Number is the one Int32 column, so the invoice number must convert to int.
            PurchaseInvoicedetail.Columns.Add("Number", Type.GetType("System.Int32"));
            PurchaseInvoicedetail.Columns.Add("Classification", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Currency", Type.GetType("System.String"));
            // Dates are stored as text that is already formatted, so the report prints them as
            // they are rather than formatting them itself.
            PurchaseInvoicedetail.Columns.Add("Date", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Inventory", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("PaymentMethod", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Type", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Note", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("PaidValue", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("SupplierInvoiceDate", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("SupplierInvoiceNumber", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("TotelPrice", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelReduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("User", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelExpenses", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelNet", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelReduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Remander", Type.GetType("System.Decimal"));
            DataRow PurchaseInvoicedetailRows = PurchaseInvoicedetail.NewRow();

            // Invoice-wide values are written only on the first detail row, and every later row
            // leaves columns 9 to 27 as DBNull. With no detail rows the table has its columns but
            // no rows, so the header values are missing as well.
            bool isFirst = true;
            foreach (var item in _viewModel.PurchaseInvoiceDetailsRows)
            {
                // Both branches create a new row. They differ only in whether columns 9 to 27 are
                // filled.
                if (isFirst)
                {
                    PurchaseInvoicedetailRows = PurchaseInvoicedetail.NewRow();
                    // ExpiryDateString is taken as the form already formats it. The other builders
                    // format a nullable date themselves.
                    PurchaseInvoicedetailRows[0] = item.ExpiryDateString;
                    // Math.Round to three places rounds halves to the even digit, so an exact
                    // midpoint such as 2.0005 becomes 2.000 while 2.0015 becomes 2.002.
                    PurchaseInvoicedetailRows[1] = Math.Round(item.Quantity, 3);
                    PurchaseInvoicedetailRows[2] = Math.Round(item.Reduction, 3);
                    PurchaseInvoicedetailRows[3] = item.ItemName;
                    PurchaseInvoicedetailRows[4] = item.MeasureUnitName;
                    PurchaseInvoicedetailRows[5] = Math.Round(item.Price, 3);
                    // The line total is the form's TotallItemPrice as it stands, whereas the other
                    // builders recompute Price times Quantity.
                    PurchaseInvoicedetailRows[6] = Math.Round(item.TotallItemPrice, 3);
                    PurchaseInvoicedetailRows[7] = Math.Round(item.PriceLiby, 3);
                    PurchaseInvoicedetailRows[8] = Math.Round(item.TotallItemPriceLiby, 3);
                    // The header values are read through selected rows such as AcountSelectedRow,
                    // CurrencieSelectedRow, InventorySelectedRow and PaymentMethodSelectedRow.
                    // Each must be set on the form, or this assignment throws before the first row
                    // is added.
                    PurchaseInvoicedetailRows[9] = _viewModel.AcountSelectedRow.Value;
                    PurchaseInvoicedetailRows[10] = _viewModel.Number;
                    // Enum values pass through DisplayName so the report shows their display text
                    // rather than the raw enum name.
                    PurchaseInvoicedetailRows[11] = _viewModel.Classification.DisplayName();
                    PurchaseInvoicedetailRows[12] = _viewModel.CurrencieSelectedRow.Name;
                    // ToShortDateString uses the current culture, so the printed date follows the
                    // application's culture settings.
                    PurchaseInvoicedetailRows[13] = _viewModel.Date.ToShortDateString();
                    PurchaseInvoicedetailRows[14] = _viewModel.InventorySelectedRow.Value;
                    PurchaseInvoicedetailRows[15] = _viewModel.PaymentMethodSelectedRow.Name;
                    PurchaseInvoicedetailRows[16] = _viewModel.Type.DisplayName();
                    PurchaseInvoicedetailRows[17] = _viewModel.Note;
                    PurchaseInvoicedetailRows[18] = Math.Round(_viewModel.PaidValue, 3);
                    PurchaseInvoicedetailRows[19] = _viewModel.SupplierInvoiceDate;
                    PurchaseInvoicedetailRows[20] = _viewModel.SupplierInvoiceNumber;
                    PurchaseInvoicedetailRows[21] = Math.Round(_viewModel.TotelPurchasePrice, 3);
                    // Columns 22 and 26 both take TotelPurchaseReduction, and column 25 takes
                    // TotalPurchaseNetLiby.
                    PurchaseInvoicedetailRows[22] = Math.Round(_viewModel.TotelPurchaseReduction, 3);
                    // The user name comes from the form's current user, which is the person
                    // printing, not a value stored with the invoice.
                    PurchaseInvoicedetailRows[23] = _viewModel._currentUser.Name;
                    PurchaseInvoicedetailRows[24] = Math.Round(_viewModel.TotelPurchaseExpenses, 3);
                    PurchaseInvoicedetailRows[25] = Math.Round(_viewModel.TotalPurchaseNetLiby, 3);
                    PurchaseInvoicedetailRows[26] = Math.Round(_viewModel.TotelPurchaseReduction, 3);
                    // The remaining balance is net minus paid. For example, a net of 500 with
                    // 120.5 paid gives 379.5, and paying more than the net gives a negative value.
                    PurchaseInvoicedetailRows[27] = Math.Round(_viewModel.TotalPurchaseNetLiby - _viewModel.PaidValue, 3);
                    PurchaseInvoicedetail.Rows.Add(PurchaseInvoicedetailRows);
                    isFirst = false;
                }
                else
                {
                    // Later rows carry only the nine per-line columns, 0 to 8.
                    PurchaseInvoicedetailRows = PurchaseInvoicedetail.NewRow();
                    PurchaseInvoicedetailRows[0] = item.ExpiryDateString;
                    PurchaseInvoicedetailRows[1] = Math.Round(item.Quantity, 3);
                    PurchaseInvoicedetailRows[2] = Math.Round(item.Reduction, 3);
                    PurchaseInvoicedetailRows[3] = item.ItemName;
                    PurchaseInvoicedetailRows[4] = item.MeasureUnitName;
                    PurchaseInvoicedetailRows[5] = Math.Round(item.Price, 3);
                    PurchaseInvoicedetailRows[6] = Math.Round(item.TotallItemPrice, 3);
                    PurchaseInvoicedetailRows[7] = Math.Round(item.PriceLiby, 3);
                    PurchaseInvoicedetailRows[8] = Math.Round(item.TotallItemPriceLiby, 3);
                    PurchaseInvoicedetail.Rows.Add(PurchaseInvoicedetailRows);
                }
            }
            ds.Tables.Add(PurchaseInvoicedetail);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Builds the table from the invoice selected in the list view model. _indexViewModel and
        /// its PurchaseInvoiceSelectedRow must both be set, and the lines come from
        /// PurchaseInvoiceDetailGridRows, one table row per grid row.
        /// </summary>
        public async Task GetpurchaseInvoiceByIdAsync()
        {
            var ds = new ReportDatasets.PurchasInvoiceReport();

            PurchaseInvoicedetail = new DataTable();

            PurchaseInvoicedetail.Columns.Add("ExpiryDate", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Quantity", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Reduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemName", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("MeasureUnitName", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Price", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelSingelItem", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelSingelReduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Net", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Account", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Number", Type.GetType("System.Int32"));
            PurchaseInvoicedetail.Columns.Add("Classification", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Currency", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Date", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Inventory", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("PaymentMethod", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Type", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Note", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("PaidValue", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("SupplierInvoiceDate", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("SupplierInvoiceNumber", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("TotelPrice", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelReduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("User", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelExpenses", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelNet", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelReduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Remander", Type.GetType("System.Decimal"));
            DataRow PurchaseInvoicedetailRows = PurchaseInvoicedetail.NewRow();

            bool isFirst = true;
            // Iterates the detail grid as it currently stands, so the lines printed are those
            // loaded for the selected invoice when the window loads.
            foreach (var item in _indexViewModel.PurchaseInvoiceDetailGridRows)
            {
                if (isFirst)
                {
                    PurchaseInvoicedetailRows = PurchaseInvoicedetail.NewRow();
                    // A null expiry date is shown as the localized "NoneLabel" text, looked up in
                    // TranslationSource when the table is built, so it follows the current
                    // language.
                    PurchaseInvoicedetailRows[0] = item.ExpiryDate == null ? IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["NoneLabel"] : item.ExpiryDate.Value.ToShortDateString();
                    PurchaseInvoicedetailRows[1] = Math.Round(item.Quantity, 3);
                    PurchaseInvoicedetailRows[2] = Math.Round(item.Reduction, 3);
                    PurchaseInvoicedetailRows[3] = item.ItemName;
                    PurchaseInvoicedetailRows[4] = item.MeasureUnitName;
                    PurchaseInvoicedetailRows[5] = Math.Round(item.Price, 3);
                    // The line total is recomputed here. For example, a price of 12.3456 times a
                    // quantity of 3 is 37.0368, which is stored as 37.037.
                    PurchaseInvoicedetailRows[6] = Math.Round(item.Price * item.Quantity, 3);
                    PurchaseInvoicedetailRows[7] = Math.Round(item.PriceLiby, 3);
                    PurchaseInvoicedetailRows[8] = Math.Round(item.TotallItemPriceLiby, 3);
                    PurchaseInvoicedetailRows[9] = _indexViewModel.PurchaseInvoiceSelectedRow.AccountName;
                    PurchaseInvoicedetailRows[10] = _indexViewModel.PurchaseInvoiceSelectedRow.Number;
                    // Classification is copied as the selected row holds it, while Type in column
                    // 16 goes through DisplayName.
                    PurchaseInvoicedetailRows[11] = _indexViewModel.PurchaseInvoiceSelectedRow.Classification;
                    PurchaseInvoicedetailRows[12] = _indexViewModel.PurchaseInvoiceSelectedRow.CurrencyName;
                    PurchaseInvoicedetailRows[13] = _indexViewModel.PurchaseInvoiceSelectedRow.Date.ToShortDateString();
                    PurchaseInvoicedetailRows[14] = _indexViewModel.PurchaseInvoiceSelectedRow.InventoryName;
                    PurchaseInvoicedetailRows[15] = _indexViewModel.PurchaseInvoiceSelectedRow.PaymentAccountName;
                    PurchaseInvoicedetailRows[16] = _indexViewModel.PurchaseInvoiceSelectedRow.Type.DisplayName();
                    PurchaseInvoicedetailRows[17] = _indexViewModel.PurchaseInvoiceSelectedRow.Note;
                    PurchaseInvoicedetailRows[18] = Math.Round(_indexViewModel.PurchaseInvoiceSelectedRow.PaidValue, 3);
                    PurchaseInvoicedetailRows[19] = _indexViewModel.PurchaseInvoiceSelectedRow.SupplierInvoiceDate;
                    PurchaseInvoicedetailRows[20] = _indexViewModel.PurchaseInvoiceSelectedRow.SupplierInvoiceNumber;
                    // TotelLiby fills both column 21 and column 25, and column 27 subtracts
                    // PaidValue from it.
                    PurchaseInvoicedetailRows[21] = Math.Round(_indexViewModel.PurchaseInvoiceSelectedRow.TotelLiby, 3);
                    PurchaseInvoicedetailRows[22] = Math.Round(_indexViewModel.PurchaseInvoiceSelectedRow.TotelReduction, 3);
                    PurchaseInvoicedetailRows[23] = _indexViewModel.PurchaseInvoiceSelectedRow.UserName;
                    PurchaseInvoicedetailRows[24] = Math.Round(_indexViewModel.PurchaseInvoiceSelectedRow.TotelExpenses, 3);
                    PurchaseInvoicedetailRows[25] = Math.Round(_indexViewModel.PurchaseInvoiceSelectedRow.TotelLiby, 3);
                    PurchaseInvoicedetailRows[26] = Math.Round(_indexViewModel.PurchaseInvoiceSelectedRow.TotelReduction, 3);
                    // For example, a TotelLiby of 1000 with a PaidValue of 250 gives a remaining
                    // balance of 750.
                    PurchaseInvoicedetailRows[27] = Math.Round(_indexViewModel.PurchaseInvoiceSelectedRow.TotelLiby - _indexViewModel.PurchaseInvoiceSelectedRow.PaidValue, 3);
                    PurchaseInvoicedetail.Rows.Add(PurchaseInvoicedetailRows);
                    isFirst = false;
                }
                else
                {
                    PurchaseInvoicedetailRows = PurchaseInvoicedetail.NewRow();
                    PurchaseInvoicedetailRows[0] = item.ExpiryDate == null ? IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["NoneLabel"] : item.ExpiryDate.Value.ToShortDateString();
                    PurchaseInvoicedetailRows[1] = Math.Round(item.Quantity, 3);
                    PurchaseInvoicedetailRows[2] = Math.Round(item.Reduction, 3);
                    PurchaseInvoicedetailRows[3] = item.ItemName;
                    PurchaseInvoicedetailRows[4] = item.MeasureUnitName;
                    PurchaseInvoicedetailRows[5] = Math.Round(item.Price, 3);
                    PurchaseInvoicedetailRows[6] = Math.Round(item.Price * item.Quantity, 3);
                    PurchaseInvoicedetailRows[7] = Math.Round(item.PriceLiby, 3);
                    PurchaseInvoicedetailRows[8] = Math.Round(item.TotallItemPriceLiby, 3);
                    PurchaseInvoicedetail.Rows.Add(PurchaseInvoicedetailRows);
                }
            }
            ds.Tables.Add(PurchaseInvoicedetail);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Builds the table from the first-products form view model, filling fewer columns than the
        /// invoice builders. Columns 2, 11, 12, 14, 15, 16, 19, 20, 22, 24, 26 and 27 are never
        /// assigned and stay DBNull on every row, so the report has no values there.
        /// </summary>
        public async Task GetpurchaseFirstProductoAsync()
        {
            var ds = new ReportDatasets.PurchasInvoiceReport();

            PurchaseInvoicedetail = new DataTable();

            PurchaseInvoicedetail.Columns.Add("ExpiryDate", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Quantity", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Reduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemName", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("MeasureUnitName", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Price", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelSingelItem", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelSingelReduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Net", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Account", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Number", Type.GetType("System.Int32"));
            PurchaseInvoicedetail.Columns.Add("Classification", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Currency", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Date", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Inventory", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("PaymentMethod", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Type", Type.GetType("System.String"));

            PurchaseInvoicedetail.Columns.Add("Note", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("PaidValue", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("SupplierInvoiceDate", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("SupplierInvoiceNumber", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("TotelPrice", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelReduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("User", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelExpenses", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelNet", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelReduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Remander", Type.GetType("System.Decimal"));
            DataRow PurchaseInvoicedetailRows = PurchaseInvoicedetail.NewRow();

            bool isFirst = true;
            // Lines come from the first-products form's PurchaseInvoiceDetailsRows.
            foreach (var item in _viewModelPurchaseFirst.PurchaseInvoiceDetailsRows)
            {
                if (isFirst)
                {
                    // The same first-row rule applies as in the other builders: header values go
                    // on this row only.
                    PurchaseInvoicedetailRows = PurchaseInvoicedetail.NewRow();
                    PurchaseInvoicedetailRows[0] = item.ExpiryDate == null ? IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["NoneLabel"] : item.ExpiryDate.Value.ToShortDateString();
                    PurchaseInvoicedetailRows[1] = Math.Round(item.Quantity, 3);
                    PurchaseInvoicedetailRows[3] = item.ItemName;
                    PurchaseInvoicedetailRows[4] = item.MeasureUnitName;
                    // Price in column 5 and column 7 both come from PriceLiby, and the line total
                    // in column 6 is PriceLiby times Quantity.
                    PurchaseInvoicedetailRows[5] = Math.Round(item.PriceLiby, 3);
                    PurchaseInvoicedetailRows[6] = Math.Round(item.PriceLiby * item.Quantity, 3);
                    PurchaseInvoicedetailRows[7] = Math.Round(item.PriceLiby, 3);
                    PurchaseInvoicedetailRows[8] = Math.Round(item.TotallItemPriceLiby, 3);
                    PurchaseInvoicedetailRows[9] = _viewModelPurchaseFirst.AcountSelectedRow.Value;
                    PurchaseInvoicedetailRows[10] = _viewModelPurchaseFirst.Number;
                    PurchaseInvoicedetailRows[13] = _viewModelPurchaseFirst.Date.ToShortDateString();
                    PurchaseInvoicedetailRows[17] = _viewModelPurchaseFirst.Note;
                    PurchaseInvoicedetailRows[18] = Math.Round(_viewModelPurchaseFirst.PaidValue, 3);
                    PurchaseInvoicedetailRows[21] = Math.Round(_viewModelPurchaseFirst.TotelPurchasePrice, 3);
                    PurchaseInvoicedetailRows[23] = _viewModelPurchaseFirst._currentUser.Name;
                    // TotelPurchasePrice fills both column 21 and column 25.
                    PurchaseInvoicedetailRows[25] = Math.Round(_viewModelPurchaseFirst.TotelPurchasePrice, 3);
                    PurchaseInvoicedetail.Rows.Add(PurchaseInvoicedetailRows);
                    isFirst = false;
                }
                else
                {
                    PurchaseInvoicedetailRows = PurchaseInvoicedetail.NewRow();
                    PurchaseInvoicedetailRows[0] = item.ExpiryDate == null ? IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["NoneLabel"] : item.ExpiryDate.Value.ToShortDateString();
                    PurchaseInvoicedetailRows[1] = Math.Round(item.Quantity, 3);
                    PurchaseInvoicedetailRows[3] = item.ItemName;
                    PurchaseInvoicedetailRows[4] = item.MeasureUnitName;
                    PurchaseInvoicedetailRows[5] = Math.Round(item.PriceLiby, 3);
                    PurchaseInvoicedetailRows[6] = Math.Round(item.PriceLiby * item.Quantity, 3);
                    PurchaseInvoicedetailRows[7] = Math.Round(item.PriceLiby, 3);
                    PurchaseInvoicedetailRows[8] = Math.Round(item.TotallItemPriceLiby, 3);
                    PurchaseInvoicedetail.Rows.Add(PurchaseInvoicedetailRows);
                }
            }
            ds.Tables.Add(PurchaseInvoicedetail);
            await Task.CompletedTask;
        }
        /// <summary>
        /// Variant for the first-products list: lines come from PurchaseInvoiceDetailGridRows and
        /// header values from PurchaseInvoiceSelectedRow. It leaves the same twelve columns DBNull
        /// as GetpurchaseFirstProductoAsync.
        /// </summary>
        public async Task GetpurchaseFirstProductoIndexAsync()
        {
            var ds = new ReportDatasets.PurchasInvoiceReport();

            PurchaseInvoicedetail = new DataTable();

            PurchaseInvoicedetail.Columns.Add("ExpiryDate", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Quantity", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Reduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemName", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("MeasureUnitName", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Price", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelSingelItem", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelSingelReduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Net", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Account", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Number", Type.GetType("System.Int32"));
            PurchaseInvoicedetail.Columns.Add("Classification", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Currency", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Date", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Inventory", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("PaymentMethod", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Type", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Note", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("PaidValue", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("SupplierInvoiceDate", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("SupplierInvoiceNumber", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("TotelPrice", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelReduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("User", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelExpenses", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelNet", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelReduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Remander", Type.GetType("System.Decimal"));
            DataRow PurchaseInvoicedetailRows = PurchaseInvoicedetail.NewRow();

            bool isFirst = true;
            foreach (var item in _indexFirstProductolModel.PurchaseInvoiceDetailGridRows)
            {
                if (isFirst)
                {
                    PurchaseInvoicedetailRows = PurchaseInvoicedetail.NewRow();
                    PurchaseInvoicedetailRows[0] = item.ExpiryDate == null ? IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["NoneLabel"] : item.ExpiryDate.Value.ToShortDateString();
                    PurchaseInvoicedetailRows[1] = Math.Round(item.Quantity, 3);
                    PurchaseInvoicedetailRows[3] = item.ItemName;
                    PurchaseInvoicedetailRows[4] = item.MeasureUnitName;
                    PurchaseInvoicedetailRows[5] = Math.Round(item.PriceLiby, 3);
                    PurchaseInvoicedetailRows[6] = Math.Round(item.PriceLiby * item.Quantity, 3);
                    PurchaseInvoicedetailRows[7] = Math.Round(item.PriceLiby, 3);
                    PurchaseInvoicedetailRows[8] = Math.Round(item.TotallItemPriceLiby, 3);
                    // Header values come from the selected list row, except the user name, which
                    // comes from the view model's _currentUser.
                    PurchaseInvoicedetailRows[9] = _indexFirstProductolModel.PurchaseInvoiceSelectedRow.AccountName;
                    PurchaseInvoicedetailRows[10] = _indexFirstProductolModel.PurchaseInvoiceSelectedRow.Number;
                    PurchaseInvoicedetailRows[13] = _indexFirstProductolModel.PurchaseInvoiceSelectedRow.Date.ToShortDateString();
                    PurchaseInvoicedetailRows[17] = _indexFirstProductolModel.PurchaseInvoiceSelectedRow.Note;
                    PurchaseInvoicedetailRows[18] = Math.Round(_indexFirstProductolModel.PurchaseInvoiceSelectedRow.PaidValue, 3);
                    PurchaseInvoicedetailRows[21] = Math.Round(_indexFirstProductolModel.PurchaseInvoiceSelectedRow.TotelLiby, 3);
                    PurchaseInvoicedetailRows[23] = _indexFirstProductolModel._currentUser.Name;
                    // Column 25 takes Totel while column 21 takes TotelLiby, so the two columns
                    // can hold different values for this source.
                    PurchaseInvoicedetailRows[25] = Math.Round(_indexFirstProductolModel.PurchaseInvoiceSelectedRow.Totel, 3);
                    PurchaseInvoicedetail.Rows.Add(PurchaseInvoicedetailRows);
                    isFirst = false;
                }
                else
                {
                    PurchaseInvoicedetailRows = PurchaseInvoicedetail.NewRow();
                    PurchaseInvoicedetailRows[0] = item.ExpiryDate == null ? IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["NoneLabel"] : item.ExpiryDate.Value.ToShortDateString();
                    PurchaseInvoicedetailRows[1] = Math.Round(item.Quantity, 3);
                    PurchaseInvoicedetailRows[3] = item.ItemName;
                    PurchaseInvoicedetailRows[4] = item.MeasureUnitName;
                    PurchaseInvoicedetailRows[5] = Math.Round(item.PriceLiby, 3);
                    PurchaseInvoicedetailRows[6] = Math.Round(item.PriceLiby * item.Quantity, 3);
                    PurchaseInvoicedetailRows[7] = Math.Round(item.PriceLiby, 3);
                    PurchaseInvoicedetailRows[8] = Math.Round(item.TotallItemPriceLiby, 3);
                    PurchaseInvoicedetail.Rows.Add(PurchaseInvoicedetailRows);
                }
            }
            ds.Tables.Add(PurchaseInvoicedetail);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Builds the table from a stored output model. PaidValue, TotelPrice and the remaining
        /// balance are multiplied by ExchangeRate before rounding. TotelReduction, TotelExpenses
        /// and all per-line values are copied without conversion.
        /// </summary>
        public async Task GetextendOutputModelAsync()
        {
            var ds = new ReportDatasets.PurchasInvoiceReport();

            PurchaseInvoicedetail = new DataTable();

            PurchaseInvoicedetail.Columns.Add("ExpiryDate", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Quantity", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Reduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemName", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("MeasureUnitName", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Price", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelSingelItem", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelSingelReduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Net", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Account", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Number", Type.GetType("System.Int32"));
            PurchaseInvoicedetail.Columns.Add("Classification", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Currency", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Date", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Inventory", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("PaymentMethod", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("Type", Type.GetType("System.String"));

            PurchaseInvoicedetail.Columns.Add("Note", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("PaidValue", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("SupplierInvoiceDate", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("SupplierInvoiceNumber", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("TotelPrice", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("TotelReduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("User", Type.GetType("System.String"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelExpenses", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelNet", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("ItemTotelReduction", Type.GetType("System.Decimal"));
            PurchaseInvoicedetail.Columns.Add("Remander", Type.GetType("System.Decimal"));
            DataRow PurchaseInvoicedetailRows = PurchaseInvoicedetail.NewRow();

            bool isFirst = true;
            // Lines come from the model's PurchaseInvoicedetails, one table row each.
            foreach (var item in _extendPurshaseOutputModel.PurchaseInvoicedetails)
            {
                if (isFirst)
                {
                    PurchaseInvoicedetailRows = PurchaseInvoicedetail.NewRow();
                    PurchaseInvoicedetailRows[0] = item.ExpiryDate == null ? IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["NoneLabel"] : item.ExpiryDate.Value.ToShortDateString();
                    PurchaseInvoicedetailRows[1] = Math.Round(item.Quantity, 3);
                    PurchaseInvoicedetailRows[2] = Math.Round(item.Reduction, 3);
                    PurchaseInvoicedetailRows[3] = item.ItemName;
                    PurchaseInvoicedetailRows[4] = item.MeasureUnitName;
                    PurchaseInvoicedetailRows[5] = Math.Round(item.Price, 3);
                    PurchaseInvoicedetailRows[6] = Math.Round(item.Price * item.Quantity, 3);
                    PurchaseInvoicedetailRows[7] = Math.Round(item.PriceLiby, 3);
                    PurchaseInvoicedetailRows[8] = Math.Round(item.TotallItemPriceLiby, 3);
                    PurchaseInvoicedetailRows[9] = _extendPurshaseOutputModel.TargetAccountName;
                    PurchaseInvoicedetailRows[10] = _extendPurshaseOutputModel.Number;
                    PurchaseInvoicedetailRows[11] = _extendPurshaseOutputModel.Classification.DisplayName();
                    PurchaseInvoicedetailRows[12] = _extendPurshaseOutputModel.CurrencyName;
                    PurchaseInvoicedetailRows[13] = _extendPurshaseOutputModel.Date.ToShortDateString();
                    PurchaseInvoicedetailRows[14] = _extendPurshaseOutputModel.InventoryName;
                    PurchaseInvoicedetailRows[15] = _extendPurshaseOutputModel.PaymentAccountName;
                    PurchaseInvoicedetailRows[16] = _extendPurshaseOutputModel.Type.DisplayName();
                    PurchaseInvoicedetailRows[17] = _extendPurshaseOutputModel.Note;
                    // For example, a PaidValue of 40 at an ExchangeRate of 2.5 is written as 100.
                    PurchaseInvoicedetailRows[18] = Math.Round(_extendPurshaseOutputModel.PaidValue * _extendPurshaseOutputModel.ExchangeRate, 3);
                    // On this model the supplier invoice date is formatted here, whereas the other
                    // builders copy it as held.
                    PurchaseInvoicedetailRows[19] = _extendPurshaseOutputModel.SupplierInvoiceDate.ToShortDateString();
                    PurchaseInvoicedetailRows[20] = _extendPurshaseOutputModel.SupplierInvoiceNumber;
                    PurchaseInvoicedetailRows[21] = Math.Round(_extendPurshaseOutputModel.TotelPrice * _extendPurshaseOutputModel.ExchangeRate, 3);
                    // TotelReduction here, and TotelExpenses in column 24, are not multiplied by
                    // ExchangeRate.
                    PurchaseInvoicedetailRows[22] = Math.Round(_extendPurshaseOutputModel.TotelReduction, 3);
                    PurchaseInvoicedetailRows[23] = _extendPurshaseOutputModel.UserName;
                    PurchaseInvoicedetailRows[24] = Math.Round(_extendPurshaseOutputModel.TotelExpenses, 3);
                    PurchaseInvoicedetailRows[25] = Math.Round(_extendPurshaseOutputModel.TotelPrice * _extendPurshaseOutputModel.ExchangeRate, 3);
                    PurchaseInvoicedetailRows[26] = Math.Round(_extendPurshaseOutputModel.TotelReduction, 3);
                    // The subtraction happens before the conversion. A TotelPrice of 100,
                    // PaidValue of 40 and ExchangeRate of 2.5 give (100 - 40) × 2.5 = 150,
                    // matching columns 21 and 25 at 250 and column 18 at 100.
                    PurchaseInvoicedetailRows[27] = Math.Round(((_extendPurshaseOutputModel.TotelPrice - _extendPurshaseOutputModel.PaidValue) * _extendPurshaseOutputModel.ExchangeRate), 3);
                    PurchaseInvoicedetail.Rows.Add(PurchaseInvoicedetailRows);
                    isFirst = false;
                }
                else
                {
                    PurchaseInvoicedetailRows = PurchaseInvoicedetail.NewRow();
                    PurchaseInvoicedetailRows[0] = item.ExpiryDate == null ? IxdaLor.ERP.Wpf.Localization.TranslationSource.Instance["NoneLabel"] : item.ExpiryDate.Value.ToShortDateString();
                    PurchaseInvoicedetailRows[1] = Math.Round(item.Quantity, 3);
                    PurchaseInvoicedetailRows[2] = Math.Round(item.Reduction, 3);
                    PurchaseInvoicedetailRows[3] = item.ItemName;
                    PurchaseInvoicedetailRows[4] = item.MeasureUnitName;
                    PurchaseInvoicedetailRows[5] = Math.Round(item.Price, 3);
                    PurchaseInvoicedetailRows[6] = Math.Round(item.Price * item.Quantity, 3);
                    PurchaseInvoicedetailRows[7] = Math.Round(item.PriceLiby, 3);
                    PurchaseInvoicedetailRows[8] = Math.Round(item.TotallItemPriceLiby, 3);
                    PurchaseInvoicedetail.Rows.Add(PurchaseInvoicedetailRows);
                }
            }
            ds.Tables.Add(PurchaseInvoicedetail);
            await Task.CompletedTask;
        }
        /// <summary>
        /// Selects the English layout by appending "En". For example, "PurchasInvoiceReportA5"
        /// becomes "PurchasInvoiceReportA5En", and otherwise the base name is used.
        /// ReportsHelper.GetReportPath turns that name into the path, so an English layout must
        /// exist under that name whenever PrintInEnglish is true.
        /// </summary>
        private string ReportNameFor(string arabicReportName) => PrintInEnglish ? arabicReportName + "En" : arabicReportName;
        /// <summary>
        /// Shows the report in the viewer. It must run after a builder has filled
        /// PurchaseInvoicedetail, which the Loaded handlers ensure by calling it from the builder's
        /// continuation.
        /// </summary>
        private void LoadReport()
        {
            try
            {
                // Without this guard, a second Loaded event would add a second data source to
                // LocalReport.DataSources.
                if (!_isReportViewerLoaded)
                {
                    // The report path is set before SetParameters, because the parameters are
                    // checked against the definition loaded from that path.
                    this.ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath(ReportNameFor("PurchasInvoiceReport"));
                    // The name must match the dataset name inside the report definition, since the
                    // local report binds data by that name. Both the A4 and A5 layouts use the
                    // same name.
                    var reportDataSource = new ReportDataSource()
                    {
                        Name = "PurchasInvoiceReport",
                        Value = PurchaseInvoicedetail
                    };
                    // Tracing the two flags: SecondPurchaseInvoiceView sets param to 1, then the
                    // second test fails and the else resets both, ending at 0 and 0.
                    // FourdPurchaseInvoiceView ends at 1 and 1, and every other view type ends at
                    // 0 and 0.
                    int param = 0;
                    int param1 = 0;
                    // The setting is stored as a byte, so the enum values are cast to byte for the
                    // comparison.
                    if (((ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView) || (ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FourdPurchaseInvoiceView)))
                        param = 1;
                    if ((ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FourdPurchaseInvoiceView))
                        param1 = 1;
                    else
                    {
                        param = 0; param1 = 0;
                    }
                    var parameters = new List<ReportParameter>();
                    // The values are passed as the strings "0" and "1". The report definition must
                    // declare parameters named column_visible and column_visible1, or
                    // SetParameters throws and the catch below logs the exception.
                    ReportParameter parameter = new ReportParameter("column_visible", param.ToString());
                    ReportParameter parameter1 = new ReportParameter("column_visible1", param1.ToString());

                    parameters.Add(parameter);
                    parameters.Add(parameter1);
                    // Both parameters go in one SetParameters call on the local report.
                    this.ReportViewer.LocalReport.SetParameters(parameters);

                    // The data source is added after the parameters and before RefreshReport, so
                    // rendering sees both.
                    this.ReportViewer.LocalReport.DataSources.Add(reportDataSource);
                    this.ReportViewer.RefreshReport();
                    // Set last, so an exception anywhere above leaves it false.
                    _isReportViewerLoaded = true;
                }

            }
            catch (Exception ex)
            {
                // The exception is logged under this label and not rethrown, so the window stays
                // open without a rendered report.
                _service.LogError("PurchasInvoiceReport / LoadReport", null, ex);
            }
        }

        /// <summary>
        /// The A5 path sets the report up the same way as LoadReport, using the A5 layout name.
        /// Instead of refreshing the viewer, it hands the local report to ReportsHelper.Print.
        /// </summary>
        private void LoadReport_A5()
        {
            try
            {
                if (!_isReportViewerLoaded)
                {
                    // Layout name is PurchasInvoiceReportA5, or PurchasInvoiceReportA5En when
                    // printing in English.
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath(ReportNameFor("PurchasInvoiceReportA5"));
                    var reportDataSource = new ReportDataSource()
                    {
                        Name = "PurchasInvoiceReport",
                        Value = PurchaseInvoicedetail
                    };
                    int param = 0;
                    int param1 = 0;
                    // Same flag logic as LoadReport, with the same outcome for each view type.
                    if (((ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView) || (ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FourdPurchaseInvoiceView)))
                        param = 1;
                    if ((ERPSettingProperty.PurchaseInvoiceViewType == (byte)Core.Models.Enums.PurchaseInvoiceViewType.FourdPurchaseInvoiceView))
                        param1 = 1;
                    else
                    {
                        param = 0; param1 = 0;
                    }
                    var parameters = new List<ReportParameter>();
                    ReportParameter parameter = new ReportParameter("column_visible", param.ToString());
                    ReportParameter parameter1 = new ReportParameter("column_visible1", param1.ToString());
                    parameters.Add(parameter);
                    parameters.Add(parameter1);
                    ReportViewer.LocalReport.SetParameters(parameters);
                    ReportViewer.LocalReport.DataSources.Add(reportDataSource);
                    // Paper size, orientation and margins are copied from the report's own default
                    // page settings, so the printout follows the layout defined in the A5 report
                    // file.
                    PageSettings PS = new PageSettings();
                    PS.PaperSize = ReportViewer.LocalReport.GetDefaultPageSettings().PaperSize;
                    PS.Landscape = ReportViewer.LocalReport.GetDefaultPageSettings().IsLandscape;
                    PS.Margins = ReportViewer.LocalReport.GetDefaultPageSettings().Margins;
                    // RefreshReport is not called on this path, so the report is printed without
                    // being rendered in the viewer first.
                    ReportsHelper.Print(ReportViewer.LocalReport, PS, 1);
                    _isReportViewerLoaded = true;
                }

            }
            catch (Exception ex)
            {
                // Logged under its own label, so errors from the A4 and A5 paths can be told apart
                // in the log.
                _service.LogError("PurchasInvoiceReport / LoadReport_A5", null, ex);
            }
        }
    }
}
