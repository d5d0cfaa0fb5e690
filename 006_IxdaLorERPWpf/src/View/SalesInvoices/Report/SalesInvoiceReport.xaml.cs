/*
 * Turns one sales invoice into an RDLC report that is either shown in the window's ReportViewer or
 * sent straight to a printer. Each constructor stores one invoice source (an entry form, a touch
 * form, a list selection or a loaded invoice model). It then runs a fill method that flattens that
 * source into the shared salesInvoiceDetail table, and chains a load method onto that task so the
 * table is complete before the report binds it. Load methods take the template name from
 * ReportNameFor and the parameters from BuildReportParameters, where ship sources add ship fields
 * and uncertified invoices get a proforma title. The _isReportViewerLoaded flag lets each load act
 * only once.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using Microsoft.Reporting.WinForms;
using MahApps.Metro.Controls;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Wpf.Helpers.Barcode;
using IxdaLor.ERP.Wpf.ViewModel.ShipChandling;

namespace IxdaLor.ERP.Wpf.View.SalesInvoices.Report;

/// <summary>
/// Interaction logic for SalesInvoiceReport.xaml
/// </summary>
public partial class SalesInvoiceReport : MetroWindow
{
    /// <summary>
    /// Invoice being edited in the standard sales form; only the first constructor sets it. Each
    /// constructor sets just one of the source fields, and the fill methods and
    /// IsUncertifiedInvoice test them in a fixed order, so the first non-null source decides what
    /// is printed.
    /// </summary>
    private readonly ViewModel.SalesInvoices.FormViewModel? _viewModel;
    /// <summary>
    /// List screen whose SelectedSalesInvoice and SalesDetailRows supply the data. A
    /// ShipInvoicesIndexViewModel here also turns on the ship template and the ship parameters.
    /// </summary>
    private readonly ViewModel.SalesInvoices.IndexViewModel? _indexViewModel;
    /// <summary>
    /// Set once a load method has bound the report. Every load method checks it first, so a
    /// repeated call, such as a second Loaded event, neither adds a second data source nor prints
    /// again.
    /// </summary>
    bool _isReportViewerLoaded;
    /// <summary>
    /// Second-form source. When it is a ShipSalesFormViewModel, the ship template and the ship,
    /// port, bank and currency fields come from it. It is the only source that also fills the
    /// PreviousBalance and NextBalance columns.
    /// </summary>
    ViewModel.SalesInvoices.SecondFormViewModel? _secondFormViewModel;
    /// <summary>
    /// Touch-screen form source. On the XPrinter path its rows are still written at full width,
    /// without truncation.
    /// </summary>
    ViewModel.TouchSalesInvoice.FormViewModel? _touchSalesViewModel;
    /// <summary>
    /// Loaded invoice model. GetSalesInvoiceByNumberAsync reads its rows and header from here, and
    /// ApplyShipDocumentParameters reads its ship fields when no ship view model is set.
    /// </summary>
    Core.Models.SalesInvoice.ExtendOutputModel? _extendOutputModel;
    /// <summary>
    /// Touch-screen second-form source; it fills the table exactly like the touch form.
    /// </summary>
    ViewModel.TouchSalesInvoice.SecondFormViewModel? _secondFormViewModelBox;
    /// <summary>
    /// Used only to log exceptions caught by the load methods and the warehouse-copy method.
    /// </summary>
    IxdaLorApp.ERPServices _service;

    /// <summary>True when the report is printed in English.</summary>
    public bool PrintInEnglish { get; set; } = AppLanguage.IsEnglish;

    /// <summary>
    /// Document type to stamp on ship prints (Invoice / Offer / Receipt).
    /// Defaults to Invoice so non-ship flows remain untouched.
    /// </summary>
    public ShipDocumentKind ShipDocument { get; set; } = ShipDocumentKind.Invoice;
    /// <summary>
    /// Rows handed to the report. Each fill method replaces this with a new table, and the load
    /// methods bind whatever instance it holds at that moment, so a fill must finish before its
    /// load runs. The initial table has no columns.
    /// </summary>
    DataTable salesInvoiceDetail = new DataTable();
    /// <summary>
    /// Standard form. With the PaperSalesXP setting, the roll-printer path fills a table with
    /// 18-character names and values cut to two decimals, then prints the XPrinter template.
    /// Otherwise it fills full values and prints the A5 template at its page size. UseShipTemplate
    /// stays false for this source.
    /// </summary>
    public SalesInvoiceReport(ViewModel.SalesInvoices.FormViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        _service = new ERPServices();

        if (ERPSettingProperty.PaperSalesXP)
        {
            // The load step is attached as a continuation of the fill task, so it reads
            // salesInvoiceDetail only after the fill has ended.
            GetGridListXprenterAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReportXprenter();
            });
        }
        else
        {
            // The non-XP route pairs the full-value fill with the A5 print.
            GetGridListAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReportXprenter_A5();
            });
        }
    }
    /// <summary>
    /// Second form. A ShipSalesFormViewModel switches on the ship template and always takes the A5
    /// route, whatever PaperSalesXP says. ShipDocument chooses the Invoice, Offer or Receipt title
    /// and whether prices are shown.
    /// </summary>
    public SalesInvoiceReport(ViewModel.SalesInvoices.SecondFormViewModel secondFormViewModel, ShipDocumentKind shipDocument = ShipDocumentKind.Invoice)
    {

        InitializeComponent();

        _secondFormViewModel = secondFormViewModel;
        ShipDocument = shipDocument;
        // Must be set before the load step, because ReportNameFor reads it to choose the template
        // path before BuildReportParameters runs.
        UseShipTemplate = secondFormViewModel is Wpf.ViewModel.ShipChandling.ShipSalesFormViewModel;
        _service = new ERPServices();

        // Ship prints use the full-value fill and the A5 load, where ReportNameFor maps
        // SalesInvoiceReportA5 to ShipSalesInvoiceReport.
        if (UseShipTemplate)
        {
            GetGridListAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReportXprenter_A5();
            });
        }
        else if (ERPSettingProperty.PaperSalesXP)
        {
            GetGridListXprenterAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReportXprenter();
            });
        }
        else
        {
            // Non-ship second forms without PaperSalesXP print the plain A5 template.
            GetGridListAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReportXprenter_A5();
            });
        }
    }
    /// <summary>
    /// Touch-screen second form: the same paper choice as the standard form, with no ship handling.
    /// Only a selected company profile changes the company fields.
    /// </summary>
    public SalesInvoiceReport(ViewModel.TouchSalesInvoice.SecondFormViewModel secondFormViewModel)
    {
        InitializeComponent();

        _secondFormViewModelBox = secondFormViewModel;
        _service = new ERPServices();

        if (ERPSettingProperty.PaperSalesXP)
        {
            GetGridListXprenterAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReportXprenter();
            });
        }
        else
        {
            GetGridListAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReportXprenter_A5();
            });
        }
    }
    /// <summary>
    /// Touch-screen form: the same paper choice. Under PaperSalesXP, the XPrinter fill writes this
    /// source's rows without the 18-character and two-decimal cuts it applies to the standard and
    /// second forms.
    /// </summary>
    public SalesInvoiceReport(ViewModel.TouchSalesInvoice.FormViewModel touchSalesViewModel)
    {
        InitializeComponent();

        _touchSalesViewModel = touchSalesViewModel;
        _service = new ERPServices();

        if (ERPSettingProperty.PaperSalesXP)
        {
            GetGridListXprenterAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReportXprenter();
            });
        }
        else
        {
            // Full values and the A5 print when the roll-printer setting is off.
            GetGridListAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReportXprenter_A5();
            });
        }
    }
    /// <summary>
    /// List selection. All three branches fill through GetSalesInvoiceByIdAsync with full values
    /// and differ only in the load. A ShipInvoicesIndexViewModel takes the A5 route regardless of
    /// PaperSalesXP. SelectedSalesInvoice must be set, because the fill reads it without a null
    /// check.
    /// </summary>
    public SalesInvoiceReport(ViewModel.SalesInvoices.IndexViewModel indexViewModel, ShipDocumentKind shipDocument = ShipDocumentKind.Invoice)
    {
        InitializeComponent();
        _indexViewModel = indexViewModel;
        ShipDocument = shipDocument;
        // The type test is on the view model, not on the invoice. ShipInvoicesIndexViewModel is
        // the only list type that selects the ship template.
        UseShipTemplate = indexViewModel is ViewModel.ShipChandling.ShipInvoicesIndexViewModel;

        _service = new ERPServices();

        if (UseShipTemplate)
        {
            // The ship branch and the non-XP branch run the same fill and the same load; only the
            // template name differs, through UseShipTemplate.
            GetSalesInvoiceByIdAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReportXprenter_A5();
            });
        }
        else if (ERPSettingProperty.PaperSalesXP)
        {
            // Under PaperSalesXP the list prints the XPrinter template, but from full-width,
            // untruncated rows.
            GetSalesInvoiceByIdAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReportXprenter();
            });
        }
        else
        {
            GetSalesInvoiceByIdAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReportXprenter_A5();
            });
        }

    }
    /// <summary>
    /// Loaded invoice model. Both branches show the report in the viewer and never print. Under
    /// PaperSalesXP, the fill and LoadReport wait for the window's Loaded event and use the
    /// SalesInvoiceReport template; otherwise they start at once and use the A5 template.
    /// </summary>
    public SalesInvoiceReport(Core.Models.SalesInvoice.ExtendOutputModel extendOutputModel)
    {
        InitializeComponent();

        _extendOutputModel = extendOutputModel;
        _service = new ERPServices();

        if (ERPSettingProperty.PaperSalesXP)
        {
            // Each Loaded event refills the table, but _isReportViewerLoaded stops later
            // LoadReport calls from rebinding, so the viewer keeps the first table.
            Loaded += (s, e) =>
            {
                GetSalesInvoiceByNumberAsync().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });
            };
        }
        else
        {
            // Starts straight away, without waiting for Loaded, and displays the A5 template.
            GetSalesInvoiceByNumberAsync().GetAwaiter().OnCompleted(() =>
            {
                LoadReport_A5();
            });
        }
    }

    /// <summary>
    /// Third-form / previous-invoices ship print. Adds model-driven ship claims
    /// (ship, port, bank ref, currency, exchange rate).
    /// </summary>
    public SalesInvoiceReport(Core.Models.SalesInvoice.ExtendOutputModel extendOutputModel, bool printInEnglish)
    {
        InitializeComponent();

        _extendOutputModel = extendOutputModel;
        // Overrides the AppLanguage default before any load runs, since both ReportNameFor and
        // BuildReportParameters read it.
        PrintInEnglish = printInEnglish;
        UseShipTemplate = true;
        _service = new ERPServices();

        // Ship fields for this path come from the _extendOutputModel branch of
        // ApplyShipDocumentParameters.
        GetSalesInvoiceByNumberAsync().GetAwaiter().OnCompleted(() =>
        {
            LoadReport();
        });
    }

    /// <summary>
    /// Encodes the image as JPEG into memory and returns the bytes. The fill methods use it to
    /// store the Code128 barcode of the invoice number in the byte[] barcode column.
    /// </summary>
    public byte[] ImageToByteArray(Image imageIn)
    {
        using var ms = new MemoryStream();
        imageIn.Save(ms, ImageFormat.Jpeg);
        return ms.ToArray();
    }

    /// <summary>
    /// Snapshot of all report parameters, shared by every print path.
    /// </summary>
    private InvoiceReportParameters BuildReportParameters()
    {
        // Starts from defaults seeded with the configured company image; every later step only
        // overwrites fields. Each call builds a fresh object, so PrintWarehouseCopy can change its
        // copy without affecting the main print.
        var p = InvoiceReportParameters.Default(ERPSettingProperty.CompanyImage);
        // The language code follows PrintInEnglish, the same flag ReportNameFor uses for the En
        // suffix, so the template and its texts agree.
        p.Lang = PrintInEnglish ? "en" : "ar";

        // Uncertified invoices print with the proforma title.
        if (IsUncertifiedInvoice())
        {
            // English prints use a fixed English title; Arabic prints take it from the resource
            // titles.
            p.DocumentTitle = PrintInEnglish ? "PROFORMA INVOICE" : Core.Resources.Titles.ProformaInvoice;
        }

        // Must run before ApplyShipDocumentKind, because it can set UseShipTemplate, which that
        // method reads to decide whether to act at all.
        ApplyShipDocumentParameters(p);
        ApplyShipDocumentKind(p);

        return p;
    }

    /// <summary>
    /// Sets the ship flag and document title for ship prints only. Example: ShipDocument = Receipt
    /// on a certified invoice gives IsShipDocument true, ShowPrices false and the title RECEIPT.
    /// Offer gives OFFER with prices shown, and any other kind gives INVOICE.
    /// </summary>
    private void ApplyShipDocumentKind(InvoiceReportParameters parameters)
    {
        if (!UseShipTemplate) return;

        parameters.IsShipDocument = true;
        // Only receipts hide prices; offers and invoices keep them.
        parameters.ShowPrices = ShipDocument != ShipDocumentKind.Receipt;

        // Keep the proforma title regardless of ship-document kind.
        if (IsUncertifiedInvoice()) return;

        // Reached only for certified invoices. An uncertified ship receipt still hides prices but
        // keeps the proforma title set in BuildReportParameters.
        parameters.DocumentTitle = ShipDocument switch
        {
            ShipDocumentKind.Offer   => "OFFER",
            ShipDocumentKind.Receipt => "RECEIPT",
            _                        => "INVOICE"
        };
    }

    /// <summary>
    /// Fills the ship fields of the parameter bag from the active source, then
    /// applies the selected company profile.
    /// </summary>
    private void ApplyShipDocumentParameters(InvoiceReportParameters parameters)
    {
        // Sources are tried in a fixed order, and only the first match applies. Each ship branch
        // also sets UseShipTemplate, which ApplyShipDocumentKind relies on. Every branch ends by
        // applying the company profile, so profile values win over the company defaults.
        if (_secondFormViewModel is Wpf.ViewModel.ShipChandling.ShipSalesFormViewModel ship)
        {
            UseShipTemplate = true;
            parameters.ShipName          = ship.SelectedShip?.Name ?? string.Empty;
            parameters.ShipOwner         = ship.SelectedShip?.OwnerName ?? string.Empty;
            // English prints prefer the port's English name, then its plain name, then empty;
            // Arabic prints use the plain name or empty. Example: if EnglishName is null and Name
            // is set, both languages print Name.
            parameters.PortName          = PrintInEnglish ? ship.SelectedPort?.EnglishName ?? ship.SelectedPort?.Name ?? string.Empty : ship.SelectedPort?.Name ?? string.Empty;
            // The bank reference entered on the form wins; otherwise the selected ship's reference
            // number is used. With neither, the field is empty.
            parameters.BankReference     = ship.ShipBankReference ?? ship.SelectedShip?.ReferenceNumber ?? string.Empty;
            parameters.CurrencyCode      = ship.SelectedForeignCurrency?.Name ?? string.Empty;
            // A missing exchange rate prints as 0.
            parameters.ExchangeRate      = ship.ShipExchangeRate ?? 0m;
            ApplyCompanyProfileParameters(parameters);
        }
        else if (_indexViewModel is Wpf.ViewModel.ShipChandling.ShipInvoicesIndexViewModel && _indexViewModel.SelectedSalesInvoice != null)
        {
            // The list branch needs a selected invoice and fills only ship, port and currency.
            // Owner, bank reference and exchange rate keep the values from
            // InvoiceReportParameters.Default.
            UseShipTemplate              = true;
            parameters.ShipName          = _indexViewModel.SelectedSalesInvoice.ShipName ?? string.Empty;
            parameters.PortName          = _indexViewModel.SelectedSalesInvoice.PortName ?? string.Empty;
            parameters.CurrencyCode      = _indexViewModel.SelectedSalesInvoice.CurrencyName ?? string.Empty;
            ApplyCompanyProfileParameters(parameters);
        }
        else if (_extendOutputModel is not null)
        {
            // This branch does not set UseShipTemplate. With the single-argument model constructor
            // the flag stays false, so the ship fields are filled but the ship title, price rule
            // and template routing are not applied.
            parameters.ShipName          = _extendOutputModel.ShipName ?? string.Empty;
            parameters.ShipOwner         = _extendOutputModel.ShipOwnerName ?? string.Empty;
            // The bank reference falls back from the invoice's own reference to the ship's
            // reference number, then to empty.
            parameters.BankReference     = _extendOutputModel.BankReference ?? _extendOutputModel.ShipReferenceNumber ?? string.Empty;
            parameters.PortName          = PrintInEnglish ? _extendOutputModel.PortEnglishName ?? _extendOutputModel.PortName ?? string.Empty : _extendOutputModel.PortName ?? string.Empty;
            parameters.CurrencyCode      = _extendOutputModel.CurrencyName ?? string.Empty;
            parameters.ExchangeRate      = _extendOutputModel.ExchangeRate ?? 0m;
            ApplyCompanyProfileParameters(parameters);
        }
        else
        {
            // Non-ship sources still get the selected company profile.
            ApplyCompanyProfileParameters(parameters);
        }
    }

    /// <summary>
    /// Overwrites the company name, note, bank account and logo from SelectedCompanyProfile; with
    /// no profile the defaults stay. English prints fall back to the Arabic name and note when the
    /// English ones are null.
    /// </summary>
    private void ApplyCompanyProfileParameters(InvoiceReportParameters parameters)
    {
        if (SelectedCompanyProfile is null) return;

        parameters.CompanyName = PrintInEnglish ? SelectedCompanyProfile.EnglishName ?? SelectedCompanyProfile.Name : SelectedCompanyProfile.Name;
        parameters.CompanyNote = PrintInEnglish ? SelectedCompanyProfile.EnglishNote ?? SelectedCompanyProfile.Note ?? string.Empty : SelectedCompanyProfile.Note ?? string.Empty;
        parameters.BankAccount = SelectedCompanyProfile.BankAccount ?? string.Empty;
        // A blank or whitespace logo path keeps the default image path instead of clearing it.
        if (!string.IsNullOrWhiteSpace(SelectedCompanyProfile.LogoPath))
        {
            parameters.ImagePath = SelectedCompanyProfile.LogoPath;
        }
    }

    /// <summary>
    /// Read when the parameters are built inside the load step, so it must be assigned before that
    /// step runs.
    /// </summary>
    public Core.Models.CompanyProfiles.OutputModel? SelectedCompanyProfile { get; set; }
    /// <summary>
    /// Chooses the ship template in ReportNameFor and enables ApplyShipDocumentKind. The ship-aware
    /// constructors set it, and for ship view models ApplyShipDocumentParameters sets it again.
    /// </summary>
    public bool UseShipTemplate { get; set; }

    /// <summary>
    /// True when the invoice is uncertified, so the print carries the proforma
    /// title instead of the regular one.
    /// </summary>
    private bool IsUncertifiedInvoice()
    {
        // Sources are checked in a fixed order: list selection, loaded model, then the four form
        // view models, and the first one present decides. With no source the invoice counts as
        // certified and keeps the normal title.
        if (_indexViewModel?.SelectedSalesInvoice is { } idx) return !idx.IsCertified;
        if (_extendOutputModel is not null) return !_extendOutputModel.IsCertified;
        if (_viewModel is not null) return !_viewModel.Certified;
        if (_secondFormViewModel is not null) return !_secondFormViewModel.Certified;
        if (_touchSalesViewModel is not null) return !_touchSalesViewModel.Certified;
        if (_secondFormViewModelBox is not null) return !_secondFormViewModelBox.Certified;
        return false;
    }

    /// <summary>
    /// Picks the report file. Under UseShipTemplate the three standard sales-invoice
    /// templates are routed to ShipSalesInvoiceReport; other names pass through
    /// unchanged. English prints append "En".
    /// </summary>
    private string ReportNameFor(string arabicReportName)
    {
        // Only these three names are rerouted. Example: with UseShipTemplate and PrintInEnglish
        // both true, SalesInvoiceReportA5 becomes ShipSalesInvoiceReportEn, while
        // SalesInvoiceWarehouseReport becomes SalesInvoiceWarehouseReportEn. With both flags
        // false, every name passes through unchanged.
        bool isStandardSalesInvoice =
            arabicReportName == "SalesInvoiceReport" ||
            arabicReportName == "SalesInvoiceReportA5" ||
            arabicReportName == "SalesInvoiceReportXPrinter";

        var baseName = UseShipTemplate && isStandardSalesInvoice ? "ShipSalesInvoiceReport" : arabicReportName;
        return PrintInEnglish ? baseName + "En" : baseName;
    }

    /// <summary>
    /// Fills the table from whichever form view model is set, with full-width names and unrounded
    /// values. The 25 columns are added in a fixed order and the rows below write them by index, so
    /// inserting or moving a column shifts every index after it.
    /// </summary>
    public async Task GetGridListAsync()
    {
        var report = new ReportDatasets.SalesInvoiceReport();

        // A new table each call, so a refill never appends to the instance a report may already
        // hold.
        salesInvoiceDetail = new DataTable();
        salesInvoiceDetail.Columns.Add("ItemName", typeof(String));
        salesInvoiceDetail.Columns.Add("MeasureUnitName", typeof(String));
        salesInvoiceDetail.Columns.Add("Quantity", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Price", typeof(decimal));
        salesInvoiceDetail.Columns.Add("TotalPrice", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Reduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("NetValueWithoutInvoiceReduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Number", typeof(int));
        salesInvoiceDetail.Columns.Add("SelectedTypeName", typeof(String));
        salesInvoiceDetail.Columns.Add("Date", typeof(String));
        salesInvoiceDetail.Columns.Add("Note", typeof(String));
        salesInvoiceDetail.Columns.Add("SelectedTargetAccountName", typeof(String));
        salesInvoiceDetail.Columns.Add("InvoiceReduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("TotalValue", typeof(decimal));
        salesInvoiceDetail.Columns.Add("TotalReduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("NetValue", typeof(decimal));
        salesInvoiceDetail.Columns.Add("PaidValue", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Remainder", typeof(decimal));
        salesInvoiceDetail.Columns.Add("UserName", typeof(String));
        salesInvoiceDetail.Columns.Add("PaymentAccountName", typeof(String));
        // Holds the JPEG bytes of the barcode image, not text.
        salesInvoiceDetail.Columns.Add("barcode", typeof(byte[]));
        salesInvoiceDetail.Columns.Add("CompanyName", typeof(String));
        salesInvoiceDetail.Columns.Add("CompanyNote", typeof(String));
        // The balances are typed as strings, and only the second-form branch fills them; other
        // sources leave both as DBNull.
        salesInvoiceDetail.Columns.Add("PreviousBalance", typeof(String));
        salesInvoiceDetail.Columns.Add("NextBalance", typeof(String));
        // Placeholder only; every row that is actually added is created inside the loops.
        DataRow dtrow = salesInvoiceDetail.NewRow();

        // Header fields go only into the first detail row. Later rows carry just the seven line
        // columns and leave columns 7 onward as DBNull. With no detail rows the table stays empty
        // and no header is written at all.
        var isFirst = true;

        if (_viewModel is not null)
        {
            // The foreach casts each item to InputDetailGridRow, so an item of another type throws
            // InvalidCastException.
            foreach (ViewModel.SalesInvoices.SalesInvoiceDetail.InputDetailGridRow r in _viewModel.SalesDetailRows)
            {

                if (isFirst)
                {
                    dtrow = salesInvoiceDetail.NewRow();

                    // Columns 0 to 6 are the line fields; column 6 takes the line net before the
                    // invoice-level reduction.
                    dtrow[0] = r.ItemName;
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    dtrow[3] = r.Price;
                    dtrow[4] = r.TotalPrice;
                    dtrow[5] = r.Reduction;
                    dtrow[6] = r.NetValueWithoutInvoiceReduction;
                    dtrow[7] = _viewModel.Number;
                    dtrow[8] = _viewModel.SelectedType.DisplayName();
                    dtrow[9] = _viewModel.Date.ToShortDateString();
                    dtrow[10] = _viewModel.Note;
                    // The null-forgiving operator only silences the compiler; an unset target
                    // account throws NullReferenceException here and ends the fill.
                    dtrow[11] = _viewModel.SelectedTargetAccount!.Name;
                    dtrow[12] = _viewModel.InvoiceReduction;
                    dtrow[13] = _viewModel.TotalValue;
                    dtrow[14] = _viewModel.TotalReduction;
                    dtrow[15] = _viewModel.NetValue;
                    dtrow[16] = _viewModel.PaidValue;
                    // Remainder is the net value minus the paid amount. Example: NetValue 150 and
                    // PaidValue 100 give 50; an overpayment gives a negative remainder.
                    dtrow[17] = _viewModel.NetValue - _viewModel.PaidValue;
                    dtrow[18] = _viewModel._currentUser.Name;
                    dtrow[19] = _viewModel.PaymentAccountName;
                    // Code128 barcode of the invoice number, turned into bytes for the barcode
                    // column.
                    dtrow[20] = ImageToByteArray(Barcode.Code128(_viewModel.Number.ToString(), "b"));
                    // Company name and note come from settings here; a selected company profile
                    // reaches the report only through the parameters.
                    dtrow[21] = ERPSettingProperty.CompanyName;
                    dtrow[22] = ERPSettingProperty.CompanyNote;
                    salesInvoiceDetail.Rows.Add(dtrow);
                    isFirst = false;
                }
                else
                {
                    dtrow = salesInvoiceDetail.NewRow();
                    dtrow[0] = r.ItemName;
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    dtrow[3] = r.Price;
                    dtrow[4] = r.TotalPrice;
                    dtrow[5] = r.Reduction;
                    dtrow[6] = r.NetValueWithoutInvoiceReduction;
                    salesInvoiceDetail.Rows.Add(dtrow);
                }
            }
        }

        else if (_secondFormViewModel is not null)
        {
            // Same layout as the standard form branch, plus the two balance columns.
            foreach (ViewModel.SalesInvoices.SalesInvoiceDetail.InputDetailGridRow r in _secondFormViewModel.SalesDetailRows)
            {

                if (isFirst)
                {
                    dtrow = salesInvoiceDetail.NewRow();

                    dtrow[0] = r.ItemName;
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    dtrow[3] = r.Price;
                    dtrow[4] = r.TotalPrice;
                    dtrow[5] = r.Reduction;
                    dtrow[6] = r.NetValueWithoutInvoiceReduction;
                    dtrow[7] = _secondFormViewModel.Number;
                    dtrow[8] = _secondFormViewModel.SelectedType.DisplayName();
                    dtrow[9] = _secondFormViewModel.Date.ToShortDateString();
                    dtrow[10] = _secondFormViewModel.Note;
                    dtrow[11] = _secondFormViewModel.SelectedTargetAccount!.Name;
                    dtrow[12] = _secondFormViewModel.InvoiceReduction;
                    dtrow[13] = _secondFormViewModel.TotalValue;
                    dtrow[14] = _secondFormViewModel.TotalReduction;
                    dtrow[15] = _secondFormViewModel.NetValue;
                    dtrow[16] = _secondFormViewModel.PaidValue;
                    dtrow[17] = _secondFormViewModel.NetValue - _secondFormViewModel.PaidValue;
                    dtrow[18] = _secondFormViewModel._currentUser.Name;
                    dtrow[19] = _secondFormViewModel.PaymentAccountName;
                    dtrow[20] = ImageToByteArray(Barcode.Code128(_secondFormViewModel.Number.ToString(), "b"));
                    dtrow[21] = ERPSettingProperty.CompanyName;
                    dtrow[22] = ERPSettingProperty.CompanyNote;
                    // Columns 23 and 24 exist only in the two 25-column grid-list tables; the
                    // by-number and by-id tables stop at 22.
                    dtrow[23] = _secondFormViewModel.PreviousBalance;
                    dtrow[24] = _secondFormViewModel.NextBalance;
                    salesInvoiceDetail.Rows.Add(dtrow);
                    isFirst = false;
                }
                else
                {
                    dtrow = salesInvoiceDetail.NewRow();
                    dtrow[0] = r.ItemName;
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    dtrow[3] = r.Price;
                    dtrow[4] = r.TotalPrice;
                    dtrow[5] = r.Reduction;
                    dtrow[6] = r.NetValueWithoutInvoiceReduction;
                    salesInvoiceDetail.Rows.Add(dtrow);
                }
            }
        }
        else if (_touchSalesViewModel is not null)
        {
            // Touch-form rows use the same detail row type as the standard forms.
            foreach (ViewModel.SalesInvoices.SalesInvoiceDetail.InputDetailGridRow r in _touchSalesViewModel.SalesDetailRows)
            {

                if (isFirst)
                {
                    dtrow = salesInvoiceDetail.NewRow();

                    dtrow[0] = r.ItemName;
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    dtrow[3] = r.Price;
                    dtrow[4] = r.TotalPrice;
                    dtrow[5] = r.Reduction;
                    dtrow[6] = r.NetValueWithoutInvoiceReduction;
                    dtrow[7] = _touchSalesViewModel.Number;
                    dtrow[8] = _touchSalesViewModel.SelectedType.DisplayName();
                    dtrow[9] = _touchSalesViewModel.Date.ToShortDateString();
                    dtrow[10] = _touchSalesViewModel.Note;
                    dtrow[11] = _touchSalesViewModel.SelectedTargetAccount!.Name;
                    dtrow[12] = _touchSalesViewModel.InvoiceReduction;
                    dtrow[13] = _touchSalesViewModel.TotalValue;
                    dtrow[14] = _touchSalesViewModel.TotalReduction;
                    dtrow[15] = _touchSalesViewModel.NetValue;
                    dtrow[16] = _touchSalesViewModel.PaidValue;
                    dtrow[17] = _touchSalesViewModel.NetValue - _touchSalesViewModel.PaidValue;
                    dtrow[18] = _touchSalesViewModel._currentUser.Name;
                    dtrow[19] = _touchSalesViewModel.PaymentAccountName;
                    dtrow[20] = ImageToByteArray(Barcode.Code128(_touchSalesViewModel.Number.ToString(), "b"));
                    dtrow[21] = ERPSettingProperty.CompanyName;
                    dtrow[22] = ERPSettingProperty.CompanyNote;
                    salesInvoiceDetail.Rows.Add(dtrow);
                    isFirst = false;
                }
                else
                {
                    dtrow = salesInvoiceDetail.NewRow();
                    dtrow[0] = r.ItemName;
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    dtrow[3] = r.Price;
                    dtrow[4] = r.TotalPrice;
                    dtrow[5] = r.Reduction;
                    dtrow[6] = r.NetValueWithoutInvoiceReduction;
                    salesInvoiceDetail.Rows.Add(dtrow);
                }
            }
        }
        else if (_secondFormViewModelBox is not null)
        {
            // Writes the same fields as the touch-form branch, from the touch second form.
            foreach (ViewModel.SalesInvoices.SalesInvoiceDetail.InputDetailGridRow r in _secondFormViewModelBox.SalesDetailRows)
            {

                if (isFirst)
                {
                    dtrow = salesInvoiceDetail.NewRow();

                    dtrow[0] = r.ItemName;
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    dtrow[3] = r.Price;
                    dtrow[4] = r.TotalPrice;
                    dtrow[5] = r.Reduction;
                    dtrow[6] = r.NetValueWithoutInvoiceReduction;
                    dtrow[7] = _secondFormViewModelBox.Number;
                    dtrow[8] = _secondFormViewModelBox.SelectedType.DisplayName();
                    dtrow[9] = _secondFormViewModelBox.Date.ToShortDateString();
                    dtrow[10] = _secondFormViewModelBox.Note;
                    dtrow[11] = _secondFormViewModelBox.SelectedTargetAccount!.Name;
                    dtrow[12] = _secondFormViewModelBox.InvoiceReduction;
                    dtrow[13] = _secondFormViewModelBox.TotalValue;
                    dtrow[14] = _secondFormViewModelBox.TotalReduction;
                    dtrow[15] = _secondFormViewModelBox.NetValue;
                    dtrow[16] = _secondFormViewModelBox.PaidValue;
                    dtrow[17] = _secondFormViewModelBox.NetValue - _secondFormViewModelBox.PaidValue;
                    dtrow[18] = _secondFormViewModelBox._currentUser.Name;
                    dtrow[19] = _secondFormViewModelBox.PaymentAccountName;
                    dtrow[20] = ImageToByteArray(Barcode.Code128(_secondFormViewModelBox.Number.ToString(), "b"));
                    dtrow[21] = ERPSettingProperty.CompanyName;
                    dtrow[22] = ERPSettingProperty.CompanyNote;
                    salesInvoiceDetail.Rows.Add(dtrow);
                    isFirst = false;
                }
                else
                {
                    dtrow = salesInvoiceDetail.NewRow();
                    dtrow[0] = r.ItemName;
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    dtrow[3] = r.Price;
                    dtrow[4] = r.TotalPrice;
                    dtrow[5] = r.Reduction;
                    dtrow[6] = r.NetValueWithoutInvoiceReduction;
                    salesInvoiceDetail.Rows.Add(dtrow);
                }
            }
        }
        // Adding the table to a DataSet makes that set its owner; the load methods still reach it
        // through salesInvoiceDetail.
        report.Tables.Add(salesInvoiceDetail);
        // Nothing here waits on I/O, so the body runs to completion and the returned task is
        // already finished when a constructor attaches its load step.
        await Task.CompletedTask;
    }
    /// <summary>
    /// Roll-printer version of GetGridListAsync with the same 25-column layout. For the standard
    /// and second forms it cuts item names to 18 characters and money values to two decimals;
    /// touch-form rows are written unchanged.
    /// </summary>
    public async Task GetGridListXprenterAsync()
    {
        var report = new ReportDatasets.SalesInvoiceReport();

        salesInvoiceDetail = new DataTable();
        salesInvoiceDetail.Columns.Add("ItemName", typeof(String));
        salesInvoiceDetail.Columns.Add("MeasureUnitName", typeof(String));
        salesInvoiceDetail.Columns.Add("Quantity", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Price", typeof(decimal));
        salesInvoiceDetail.Columns.Add("TotalPrice", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Reduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("NetValueWithoutInvoiceReduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Number", typeof(int));
        salesInvoiceDetail.Columns.Add("SelectedTypeName", typeof(String));
        salesInvoiceDetail.Columns.Add("Date", typeof(String));
        salesInvoiceDetail.Columns.Add("Note", typeof(String));
        salesInvoiceDetail.Columns.Add("SelectedTargetAccountName", typeof(String));
        salesInvoiceDetail.Columns.Add("InvoiceReduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("TotalValue", typeof(decimal));
        salesInvoiceDetail.Columns.Add("TotalReduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("NetValue", typeof(decimal));
        salesInvoiceDetail.Columns.Add("PaidValue", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Remainder", typeof(decimal));
        salesInvoiceDetail.Columns.Add("UserName", typeof(String));
        salesInvoiceDetail.Columns.Add("PaymentAccountName", typeof(String));
        salesInvoiceDetail.Columns.Add("barcode", typeof(byte[]));
        salesInvoiceDetail.Columns.Add("CompanyName", typeof(String));
        salesInvoiceDetail.Columns.Add("CompanyNote", typeof(String));
        salesInvoiceDetail.Columns.Add("PreviousBalance", typeof(String));
        salesInvoiceDetail.Columns.Add("NextBalance", typeof(String));
        DataRow dtrow = salesInvoiceDetail.NewRow();

        var isFirst = true;

        if (_viewModel is not null)
        {
            foreach (ViewModel.SalesInvoices.SalesInvoiceDetail.InputDetailGridRow r in _viewModel.SalesDetailRows)
            {

                if (isFirst)
                {
                    dtrow = salesInvoiceDetail.NewRow();

                    // Names longer than 18 characters are cut. Example: a 25-character name keeps
                    // its first 18, and a 10-character name is unchanged. A null ItemName throws
                    // here.
                    dtrow[0] = r.ItemName.Substring(0, Math.Min(r.ItemName.Length, 18));
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    // Cuts to two decimals toward zero without rounding. Example: 12.349 × 100 =
                    // 1234.9, truncated to 1234, divided by 100 gives 12.34; -12.349 gives -12.34.
                    dtrow[3] = Math.Truncate(r.Price * 100) / 100;
                    dtrow[4] = Math.Truncate(r.TotalPrice * 100) / 100;
                    dtrow[5] = Math.Truncate(r.Reduction * 100) / 100;
                    dtrow[6] = Math.Truncate(r.NetValueWithoutInvoiceReduction * 100) / 100;
                    dtrow[7] = _viewModel.Number;
                    dtrow[8] = _viewModel.SelectedType.DisplayName();
                    dtrow[9] = _viewModel.Date.ToShortDateString();
                    dtrow[10] = _viewModel.Note;
                    dtrow[11] = _viewModel.SelectedTargetAccount!.Name;
                    dtrow[12] = Math.Truncate(_viewModel.InvoiceReduction * 100) / 100;
                    dtrow[13] = Math.Truncate(_viewModel.TotalValue * 100) / 100;
                    dtrow[14] = Math.Truncate(_viewModel.TotalReduction * 100) / 100;
                    dtrow[15] = Math.Truncate(_viewModel.NetValue * 100) / 100;
                    dtrow[16] = Math.Truncate(_viewModel.PaidValue * 100) / 100;
                    // The remainder is truncated after the subtraction, not built from the
                    // truncated values. Example: NetValue 10.005 and PaidValue 5.001 give 5.004,
                    // printed as 5.00.
                    dtrow[17] = Math.Truncate((_viewModel.NetValue - _viewModel.PaidValue) * 100) / 100;
                    dtrow[18] = _viewModel._currentUser.Name;
                    dtrow[19] = _viewModel.PaymentAccountName;
                    dtrow[20] = ImageToByteArray(Barcode.Code128(_viewModel.Number.ToString(), "b"));
                    dtrow[21] = ERPSettingProperty.CompanyName;
                    dtrow[22] = ERPSettingProperty.CompanyNote;
                    salesInvoiceDetail.Rows.Add(dtrow);
                    isFirst = false;
                }
                else
                {
                    dtrow = salesInvoiceDetail.NewRow();
                    dtrow[0] = r.ItemName.Substring(0, Math.Min(r.ItemName.Length, 18));
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    dtrow[3] = Math.Truncate(r.Price * 100) / 100;
                    dtrow[4] = Math.Truncate(r.TotalPrice * 100) / 100;
                    dtrow[5] = Math.Truncate(r.Reduction * 100) / 100;
                    dtrow[6] = Math.Truncate(r.NetValueWithoutInvoiceReduction * 100) / 100;
                    salesInvoiceDetail.Rows.Add(dtrow);
                }
            }
        }

        else if (_secondFormViewModel is not null)
        {
            // The second form gets the same cuts as the standard form, plus the balance columns.
            foreach (ViewModel.SalesInvoices.SalesInvoiceDetail.InputDetailGridRow r in _secondFormViewModel.SalesDetailRows)
            {

                if (isFirst)
                {
                    dtrow = salesInvoiceDetail.NewRow();

                    dtrow[0] = r.ItemName.Substring(0, Math.Min(r.ItemName.Length, 18));
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    dtrow[3] = Math.Truncate(r.Price * 100) / 100;
                    dtrow[4] = Math.Truncate(r.TotalPrice * 100) / 100;
                    dtrow[5] = Math.Truncate(r.Reduction * 100) / 100;
                    dtrow[6] = Math.Truncate(r.NetValueWithoutInvoiceReduction * 100) / 100;
                    dtrow[7] = _secondFormViewModel.Number;
                    dtrow[8] = _secondFormViewModel.SelectedType.DisplayName();
                    dtrow[9] = _secondFormViewModel.Date.ToShortDateString();
                    dtrow[10] = _secondFormViewModel.Note;
                    dtrow[11] = _secondFormViewModel.SelectedTargetAccount!.Name;
                    dtrow[12] = Math.Truncate(_secondFormViewModel.InvoiceReduction * 100) / 100;
                    dtrow[13] = Math.Truncate(_secondFormViewModel.TotalValue * 100) / 100;
                    dtrow[14] = Math.Truncate(_secondFormViewModel.TotalReduction * 100) / 100;
                    dtrow[15] = Math.Truncate(_secondFormViewModel.NetValue * 100) / 100;
                    dtrow[16] = Math.Truncate(_secondFormViewModel.PaidValue * 100) / 100;
                    dtrow[17] = Math.Truncate((_secondFormViewModel.NetValue - _secondFormViewModel.PaidValue) * 100) / 100;
                    dtrow[18] = _secondFormViewModel._currentUser.Name;
                    dtrow[19] = _secondFormViewModel.PaymentAccountName;
                    dtrow[20] = ImageToByteArray(Barcode.Code128(_secondFormViewModel.Number.ToString(), "b"));
                    dtrow[21] = ERPSettingProperty.CompanyName;
                    dtrow[22] = ERPSettingProperty.CompanyNote;
                    dtrow[23] = _secondFormViewModel.PreviousBalance;
                    dtrow[24] = _secondFormViewModel.NextBalance;
                    salesInvoiceDetail.Rows.Add(dtrow);
                    isFirst = false;
                }
                else
                {
                    dtrow = salesInvoiceDetail.NewRow();
                    dtrow[0] = r.ItemName.Substring(0, Math.Min(r.ItemName.Length, 18));
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    dtrow[3] = Math.Truncate(r.Price * 100) / 100;
                    dtrow[4] = Math.Truncate(r.TotalPrice * 100) / 100;
                    dtrow[5] = Math.Truncate(r.Reduction * 100) / 100;
                    dtrow[6] = Math.Truncate(r.NetValueWithoutInvoiceReduction * 100) / 100;
                    salesInvoiceDetail.Rows.Add(dtrow);
                }
            }
        }
        else if (_touchSalesViewModel is not null)
        {
            // Touch-form rows here keep full names and unrounded values, unlike the branches
            // above.
            foreach (ViewModel.SalesInvoices.SalesInvoiceDetail.InputDetailGridRow r in _touchSalesViewModel.SalesDetailRows)
            {

                if (isFirst)
                {
                    dtrow = salesInvoiceDetail.NewRow();

                    dtrow[0] = r.ItemName;
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    dtrow[3] = r.Price;
                    dtrow[4] = r.TotalPrice;
                    dtrow[5] = r.Reduction;
                    dtrow[6] = r.NetValueWithoutInvoiceReduction;
                    dtrow[7] = _touchSalesViewModel.Number;
                    dtrow[8] = _touchSalesViewModel.SelectedType.DisplayName();
                    dtrow[9] = _touchSalesViewModel.Date.ToShortDateString();
                    dtrow[10] = _touchSalesViewModel.Note;
                    dtrow[11] = _touchSalesViewModel.SelectedTargetAccount!.Name;
                    dtrow[12] = _touchSalesViewModel.InvoiceReduction;
                    dtrow[13] = _touchSalesViewModel.TotalValue;
                    dtrow[14] = _touchSalesViewModel.TotalReduction;
                    dtrow[15] = _touchSalesViewModel.NetValue;
                    dtrow[16] = _touchSalesViewModel.PaidValue;
                    dtrow[17] = _touchSalesViewModel.NetValue - _touchSalesViewModel.PaidValue;
                    dtrow[18] = _touchSalesViewModel._currentUser.Name;
                    dtrow[19] = _touchSalesViewModel.PaymentAccountName;
                    dtrow[20] = ImageToByteArray(Barcode.Code128(_touchSalesViewModel.Number.ToString(), "b"));
                    dtrow[21] = ERPSettingProperty.CompanyName;
                    dtrow[22] = ERPSettingProperty.CompanyNote;
                    salesInvoiceDetail.Rows.Add(dtrow);
                    isFirst = false;
                }
                else
                {
                    dtrow = salesInvoiceDetail.NewRow();
                    dtrow[0] = r.ItemName;
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    dtrow[3] = r.Price;
                    dtrow[4] = r.TotalPrice;
                    dtrow[5] = r.Reduction;
                    dtrow[6] = r.NetValueWithoutInvoiceReduction;
                    salesInvoiceDetail.Rows.Add(dtrow);
                }
            }
        }
        else if (_secondFormViewModelBox is not null)
        {
            // The touch second form is also written at full width and precision.
            foreach (ViewModel.SalesInvoices.SalesInvoiceDetail.InputDetailGridRow r in _secondFormViewModelBox.SalesDetailRows)
            {

                if (isFirst)
                {
                    dtrow = salesInvoiceDetail.NewRow();

                    dtrow[0] = r.ItemName;
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    dtrow[3] = r.Price;
                    dtrow[4] = r.TotalPrice;
                    dtrow[5] = r.Reduction;
                    dtrow[6] = r.NetValueWithoutInvoiceReduction;
                    dtrow[7] = _secondFormViewModelBox.Number;
                    dtrow[8] = _secondFormViewModelBox.SelectedType.DisplayName();
                    dtrow[9] = _secondFormViewModelBox.Date.ToShortDateString();
                    dtrow[10] = _secondFormViewModelBox.Note;
                    dtrow[11] = _secondFormViewModelBox.SelectedTargetAccount!.Name;
                    dtrow[12] = _secondFormViewModelBox.InvoiceReduction;
                    dtrow[13] = _secondFormViewModelBox.TotalValue;
                    dtrow[14] = _secondFormViewModelBox.TotalReduction;
                    dtrow[15] = _secondFormViewModelBox.NetValue;
                    dtrow[16] = _secondFormViewModelBox.PaidValue;
                    dtrow[17] = _secondFormViewModelBox.NetValue - _secondFormViewModelBox.PaidValue;
                    dtrow[18] = _secondFormViewModelBox._currentUser.Name;
                    dtrow[19] = _secondFormViewModelBox.PaymentAccountName;
                    dtrow[20] = ImageToByteArray(Barcode.Code128(_secondFormViewModelBox.Number.ToString(), "b"));
                    dtrow[21] = ERPSettingProperty.CompanyName;
                    dtrow[22] = ERPSettingProperty.CompanyNote;
                    salesInvoiceDetail.Rows.Add(dtrow);
                    isFirst = false;
                }
                else
                {
                    dtrow = salesInvoiceDetail.NewRow();
                    dtrow[0] = r.ItemName;
                    dtrow[1] = r.MeasureUnitName;
                    dtrow[2] = r.Quantity.TrimDecimal();
                    dtrow[3] = r.Price;
                    dtrow[4] = r.TotalPrice;
                    dtrow[5] = r.Reduction;
                    dtrow[6] = r.NetValueWithoutInvoiceReduction;
                    salesInvoiceDetail.Rows.Add(dtrow);
                }
            }
        }
        report.Tables.Add(salesInvoiceDetail);
        await Task.CompletedTask;
    }
    /// <summary>
    /// Fills a 23-column table from the loaded invoice model, without the PreviousBalance and
    /// NextBalance columns. Item, unit and payment account names come from the Value of their
    /// lookup properties, and the user name is written as empty.
    /// </summary>
    public async Task GetSalesInvoiceByNumberAsync()
    {
        var report = new ReportDatasets.SalesInvoiceReport();

        salesInvoiceDetail = new DataTable();
        salesInvoiceDetail.Columns.Add("ItemName", typeof(String));
        salesInvoiceDetail.Columns.Add("MeasureUnitName", typeof(String));
        salesInvoiceDetail.Columns.Add("Quantity", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Price", typeof(decimal));
        salesInvoiceDetail.Columns.Add("TotalPrice", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Reduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("NetValueWithoutInvoiceReduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Number", typeof(int));
        salesInvoiceDetail.Columns.Add("SelectedTypeName", typeof(String));
        salesInvoiceDetail.Columns.Add("Date", typeof(String));
        salesInvoiceDetail.Columns.Add("Note", typeof(String));
        salesInvoiceDetail.Columns.Add("SelectedTargetAccountName", typeof(String));
        salesInvoiceDetail.Columns.Add("InvoiceReduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("TotalValue", typeof(decimal));
        salesInvoiceDetail.Columns.Add("TotalReduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("NetValue", typeof(decimal));
        salesInvoiceDetail.Columns.Add("PaidValue", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Remainder", typeof(decimal));
        salesInvoiceDetail.Columns.Add("UserName", typeof(String));
        salesInvoiceDetail.Columns.Add("PaymentAccountName", typeof(String));
        salesInvoiceDetail.Columns.Add("barcode", typeof(byte[]));
        salesInvoiceDetail.Columns.Add("CompanyName", typeof(String));
        salesInvoiceDetail.Columns.Add("CompanyNote", typeof(String));
        DataRow dtrow = salesInvoiceDetail.NewRow();

        var isFirst = true;


        // Requires _extendOutputModel; both constructors that call this method set it.
        foreach (Core.Models.SalesInvoiceDetail.ExtendOutputModel r in _extendOutputModel.InvoiceDetails)
        {
            if (isFirst)
            {
                dtrow = salesInvoiceDetail.NewRow();

                // Item and measure unit are read through their Value properties, so a null Item or
                // MeasureUnit throws.
                dtrow[0] = r.Item.Value;
                dtrow[1] = r.MeasureUnit.Value;
                dtrow[2] = r.Quantity.TrimDecimal();
                dtrow[3] = r.Price;
                dtrow[4] = r.TotalPrice;
                dtrow[5] = r.Reduction;
                // The row's NetValue fills the line-net column.
                dtrow[6] = r.NetValue;
                dtrow[7] = _extendOutputModel.Number;
                dtrow[8] = _extendOutputModel.SelectedType.DisplayName();
                dtrow[9] = _extendOutputModel.Date.ToShortDateString();
                dtrow[10] = _extendOutputModel.Note;
                dtrow[11] = _extendOutputModel.SelectedTargetAccount.Name;
                dtrow[12] = _extendOutputModel.TotalReduction;
                dtrow[13] = _extendOutputModel.TotalValue;
                dtrow[14] = _extendOutputModel.TotalReduction;
                dtrow[15] = _extendOutputModel.NetValue;
                dtrow[16] = _extendOutputModel.PaidValue;
                dtrow[17] = _extendOutputModel.NetValue - _extendOutputModel.PaidValue;
                // The loaded model supplies no user, so the name column holds an empty string
                // rather than DBNull.
                dtrow[18] = "";
                // The payment account name is read through Value as well.
                dtrow[19] = _extendOutputModel.SelectedPaymentAccount.Value;
                dtrow[20] = ImageToByteArray(Barcode.Code128(_extendOutputModel.Number.ToString(), "b"));
                dtrow[21] = ERPSettingProperty.CompanyName;
                dtrow[22] = ERPSettingProperty.CompanyNote;
                salesInvoiceDetail.Rows.Add(dtrow);
                isFirst = false;
            }
            else
            {
                dtrow = salesInvoiceDetail.NewRow();
                dtrow[0] = r.Item.Value;
                dtrow[1] = r.MeasureUnit.Value;
                dtrow[2] = r.Quantity.TrimDecimal();
                dtrow[3] = r.Price;
                dtrow[4] = r.TotalPrice;
                dtrow[5] = r.Reduction;
                dtrow[6] = r.NetValue;
                salesInvoiceDetail.Rows.Add(dtrow);
            }
        }

        report.Tables.Add(salesInvoiceDetail);
        await Task.CompletedTask;
    }
    /// <summary>
    /// Roll-printer variant of GetSalesInvoiceByIdAsync: the same 23 columns and list source, with
    /// names cut to 18 characters and money values cut to two decimals toward zero.
    /// </summary>
    public async Task GetSalesInvoiceByIdXprenterAsync()
    {
        var report = new ReportDatasets.SalesInvoiceReport();

        salesInvoiceDetail = new DataTable();
        salesInvoiceDetail.Columns.Add("ItemName", typeof(String));
        salesInvoiceDetail.Columns.Add("MeasureUnitName", typeof(String));
        salesInvoiceDetail.Columns.Add("Quantity", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Price", typeof(decimal));
        salesInvoiceDetail.Columns.Add("TotalPrice", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Reduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("NetValueWithoutInvoiceReduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Number", typeof(int));
        salesInvoiceDetail.Columns.Add("SelectedTypeName", typeof(String));
        salesInvoiceDetail.Columns.Add("Date", typeof(String));
        salesInvoiceDetail.Columns.Add("Note", typeof(String));
        salesInvoiceDetail.Columns.Add("SelectedTargetAccountName", typeof(String));
        salesInvoiceDetail.Columns.Add("InvoiceReduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("TotalValue", typeof(decimal));
        salesInvoiceDetail.Columns.Add("TotalReduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("NetValue", typeof(decimal));
        salesInvoiceDetail.Columns.Add("PaidValue", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Remainder", typeof(decimal));
        salesInvoiceDetail.Columns.Add("UserName", typeof(String));
        salesInvoiceDetail.Columns.Add("PaymentAccountName", typeof(String));
        salesInvoiceDetail.Columns.Add("barcode", typeof(byte[]));
        salesInvoiceDetail.Columns.Add("CompanyName", typeof(String));
        salesInvoiceDetail.Columns.Add("CompanyNote", typeof(String));
        DataRow dtrow = salesInvoiceDetail.NewRow();

        var isFirst = true;

        // Reads _indexViewModel without a null check, so it needs the list constructor, and
        // SelectedSalesInvoice must also be set.
        foreach (Core.Models.SalesInvoiceDetail.OutputModel r in _indexViewModel.SalesDetailRows)
        {
            if (isFirst)
            {
                dtrow = salesInvoiceDetail.NewRow();
                dtrow[0] = r.ItemName.Substring(0, Math.Min(r.ItemName.Length, 18));
                dtrow[1] = r.MeasureUnitName;
                dtrow[2] = r.Quantity.TrimDecimal();
                dtrow[3] = Math.Truncate(r.Price * 100) / 100;
                dtrow[4] = Math.Truncate(r.TotalPrice * 100) / 100;
                dtrow[5] = Math.Truncate(r.Reduction * 100) / 100;
                dtrow[6] = Math.Truncate(r.NetValue * 100) / 100;
                dtrow[7] = _indexViewModel.SelectedSalesInvoice.Number;
                // Type and date are taken as the list's ready-made strings, not formatted here.
                dtrow[8] = _indexViewModel.SelectedSalesInvoice.StrType;
                dtrow[9] = _indexViewModel.SelectedSalesInvoice.StrDate;
                dtrow[10] = _indexViewModel.SelectedSalesInvoice.Note;
                dtrow[11] = _indexViewModel.SelectedSalesInvoice.TargetAccountName;
                dtrow[12] = Math.Truncate(_indexViewModel.SelectedSalesInvoice.TotalReduction * 100) / 100;
                dtrow[13] = Math.Truncate(_indexViewModel.SelectedSalesInvoice.TotalValue * 100) / 100;
                dtrow[14] = Math.Truncate(_indexViewModel.SelectedSalesInvoice.TotalReduction * 100) / 100;
                dtrow[15] = Math.Truncate(_indexViewModel.SelectedSalesInvoice.NetValue * 100) / 100;
                dtrow[16] = Math.Truncate(_indexViewModel.SelectedSalesInvoice.PaidValue * 100) / 100;
                // As in the grid fills, the remainder is cut after subtracting. Example: 20.999 −
                // 10 = 10.999, printed as 10.99.
                dtrow[17] = Math.Truncate((_indexViewModel.SelectedSalesInvoice.NetValue - _indexViewModel.SelectedSalesInvoice.PaidValue) * 100) / 100;
                // The user name comes from the stored invoice rather than a current-user object.
                dtrow[18] = _indexViewModel.SelectedSalesInvoice.UserName;
                dtrow[19] = _indexViewModel.SelectedSalesInvoice.PaymentAccountName;
                dtrow[20] = ImageToByteArray(Barcode.Code128(_indexViewModel.SelectedSalesInvoice.Number.ToString(), "b"));
                dtrow[21] = ERPSettingProperty.CompanyName;
                dtrow[22] = ERPSettingProperty.CompanyNote;
                salesInvoiceDetail.Rows.Add(dtrow);
                isFirst = false;
            }
            else
            {
                dtrow = salesInvoiceDetail.NewRow();
                dtrow[0] = r.ItemName.Substring(0, Math.Min(r.ItemName.Length, 18));
                dtrow[1] = r.MeasureUnitName;
                dtrow[2] = r.Quantity.TrimDecimal();
                dtrow[3] = Math.Truncate(r.Price * 100) / 100;
                dtrow[4] = Math.Truncate(r.TotalPrice * 100) / 100;
                dtrow[5] = Math.Truncate(r.Reduction * 100) / 100;
                dtrow[6] = Math.Truncate(r.NetValue * 100) / 100;
                salesInvoiceDetail.Rows.Add(dtrow);
            }
        }

        report.Tables.Add(salesInvoiceDetail);
        await Task.CompletedTask;
    }
    /// <summary>
    /// Fills the 23-column table from the list selection with full values; every branch of the list
    /// constructor uses it.
    /// </summary>
    public async Task GetSalesInvoiceByIdAsync()
    {
        var report = new ReportDatasets.SalesInvoiceReport();

        salesInvoiceDetail = new DataTable();
        salesInvoiceDetail.Columns.Add("ItemName", typeof(String));
        salesInvoiceDetail.Columns.Add("MeasureUnitName", typeof(String));
        salesInvoiceDetail.Columns.Add("Quantity", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Price", typeof(decimal));
        salesInvoiceDetail.Columns.Add("TotalPrice", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Reduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("NetValueWithoutInvoiceReduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Number", typeof(int));
        salesInvoiceDetail.Columns.Add("SelectedTypeName", typeof(String));
        salesInvoiceDetail.Columns.Add("Date", typeof(String));
        salesInvoiceDetail.Columns.Add("Note", typeof(String));
        salesInvoiceDetail.Columns.Add("SelectedTargetAccountName", typeof(String));
        salesInvoiceDetail.Columns.Add("InvoiceReduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("TotalValue", typeof(decimal));
        salesInvoiceDetail.Columns.Add("TotalReduction", typeof(decimal));
        salesInvoiceDetail.Columns.Add("NetValue", typeof(decimal));
        salesInvoiceDetail.Columns.Add("PaidValue", typeof(decimal));
        salesInvoiceDetail.Columns.Add("Remainder", typeof(decimal));
        salesInvoiceDetail.Columns.Add("UserName", typeof(String));
        salesInvoiceDetail.Columns.Add("PaymentAccountName", typeof(String));
        salesInvoiceDetail.Columns.Add("barcode", typeof(byte[]));
        salesInvoiceDetail.Columns.Add("CompanyName", typeof(String));
        salesInvoiceDetail.Columns.Add("CompanyNote", typeof(String));
        DataRow dtrow = salesInvoiceDetail.NewRow();

        var isFirst = true;

        // Line values come from the list's SalesDetailRows; the header comes from
        // SelectedSalesInvoice.
        foreach (Core.Models.SalesInvoiceDetail.OutputModel r in _indexViewModel.SalesDetailRows)
        {
            if (isFirst)
            {
                dtrow = salesInvoiceDetail.NewRow();
                dtrow[0] = r.ItemName;
                dtrow[1] = r.MeasureUnitName;
                dtrow[2] = r.Quantity.TrimDecimal();
                dtrow[3] = r.Price;
                dtrow[4] = r.TotalPrice;
                dtrow[5] = r.Reduction;
                dtrow[6] = r.NetValue;
                dtrow[7] = _indexViewModel.SelectedSalesInvoice.Number;
                dtrow[8] = _indexViewModel.SelectedSalesInvoice.StrType;
                dtrow[9] = _indexViewModel.SelectedSalesInvoice.StrDate;
                dtrow[10] = _indexViewModel.SelectedSalesInvoice.Note;
                dtrow[11] = _indexViewModel.SelectedSalesInvoice.TargetAccountName;
                dtrow[12] = _indexViewModel.SelectedSalesInvoice.TotalReduction;
                dtrow[13] = _indexViewModel.SelectedSalesInvoice.TotalValue;
                dtrow[14] = _indexViewModel.SelectedSalesInvoice.TotalReduction;
                dtrow[15] = _indexViewModel.SelectedSalesInvoice.NetValue;
                dtrow[16] = _indexViewModel.SelectedSalesInvoice.PaidValue;
                dtrow[17] = _indexViewModel.SelectedSalesInvoice.NetValue - _indexViewModel.SelectedSalesInvoice.PaidValue;
                dtrow[18] = _indexViewModel.SelectedSalesInvoice.UserName;
                dtrow[19] = _indexViewModel.SelectedSalesInvoice.PaymentAccountName;
                dtrow[20] = ImageToByteArray(Barcode.Code128(_indexViewModel.SelectedSalesInvoice.Number.ToString(), "b"));
                dtrow[21] = ERPSettingProperty.CompanyName;
                dtrow[22] = ERPSettingProperty.CompanyNote;
                salesInvoiceDetail.Rows.Add(dtrow);
                isFirst = false;
            }
            else
            {
                dtrow = salesInvoiceDetail.NewRow();
                dtrow[0] = r.ItemName;
                dtrow[1] = r.MeasureUnitName;
                dtrow[2] = r.Quantity.TrimDecimal();
                dtrow[3] = r.Price;
                dtrow[4] = r.TotalPrice;
                dtrow[5] = r.Reduction;
                dtrow[6] = r.NetValue;
                salesInvoiceDetail.Rows.Add(dtrow);
            }
        }

        report.Tables.Add(salesInvoiceDetail);
        await Task.CompletedTask;
    }

    /// <summary>
    /// Shows the report in the viewer without printing, using the SalesInvoiceReport template or
    /// its ship or En variant. Errors are logged and not rethrown, and the flag is set only when
    /// every step succeeds.
    /// </summary>
    private void LoadReport()
    {
        try
        {
            if (!_isReportViewerLoaded)
            {
                // The path is set before the parameters are built, so the template choice uses
                // UseShipTemplate as the constructor left it.
                ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath(ReportNameFor("SalesInvoiceReport"));
                // The name must match the dataset name inside the RDLC template; every template
                // here is bound under the same name, SalesInvoiceReport.
                var reportDataSource = new ReportDataSource()
                {
                    Name = "SalesInvoiceReport",
                    Value = salesInvoiceDetail
                };
                ReportViewer.LocalReport.DataSources.Add(reportDataSource);
                // Lets the report load images from outside the report definition, such as the logo
                // path carried in ImagePath.
                ReportViewer.LocalReport.EnableExternalImages = true;
                // The parameters are set after the data source is bound and before rendering. The
                // template has to declare every parameter sent, otherwise SetParameters throws and
                // the catch below logs it.
                ReportViewer.LocalReport.SetParameters(BuildReportParameters().ToReportParameters());

                var pg = new System.Drawing.Printing.PageSettings()
                {
                    PaperSize = ReportViewer.LocalReport.GetDefaultPageSettings().PaperSize,
                    Landscape = ReportViewer.LocalReport.GetDefaultPageSettings().IsLandscape,
                    Margins = ReportViewer.LocalReport.GetDefaultPageSettings().Margins,
                };

                // Renders the bound report in the viewer.
                ReportViewer.RefreshReport();
                _isReportViewerLoaded = true;
            }

        }

        catch (Exception ex)
        {

            // Failures in path lookup, binding or parameters end up here, leaving the viewer
            // unrendered.
            _service.LogError("SalesInvoice / LoadReport", null, ex);

        }
    }
    /// <summary>
    /// Viewer display with the A5 template, or its ship or En variant; otherwise the same steps as
    /// LoadReport.
    /// </summary>
    private void LoadReport_A5()
    {
        try
        {
            if (!_isReportViewerLoaded)
            {

                // For a loaded model this is the non-XP display template.
                ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath(ReportNameFor("SalesInvoiceReportA5"));
                var reportDataSource = new ReportDataSource()
                {
                    Name = "SalesInvoiceReport",
                    Value = salesInvoiceDetail
                };
                ReportViewer.LocalReport.DataSources.Add(reportDataSource);
                ReportViewer.LocalReport.EnableExternalImages = true;
                ReportViewer.LocalReport.SetParameters(BuildReportParameters().ToReportParameters());

                var pg = new System.Drawing.Printing.PageSettings()
                {
                    PaperSize = ReportViewer.LocalReport.GetDefaultPageSettings().PaperSize,
                    Landscape = ReportViewer.LocalReport.GetDefaultPageSettings().IsLandscape,
                    Margins = ReportViewer.LocalReport.GetDefaultPageSettings().Margins,
                };

                ReportViewer.RefreshReport();
                _isReportViewerLoaded = true;
            }

        }

        catch (Exception ex)
        {

            _service.LogError("SalesInvoice / LoadReport", null, ex);


        }
    }
    /// <summary>
    /// Prints straight to the printer with the XPrinter template and does not render into the
    /// viewer. The copy count comes from the SalesInvoicePrintCopies setting, and the optional
    /// warehouse copy follows.
    /// </summary>
    private void LoadReportXprenter()
    {
        try
        {
            if (!_isReportViewerLoaded)
            {
                ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath(ReportNameFor("SalesInvoiceReportXPrinter"));
                var reportDataSource = new ReportDataSource()
                {
                    Name = "SalesInvoiceReport",
                    Value = salesInvoiceDetail
                };
                ReportViewer.LocalReport.DataSources.Add(reportDataSource);
                ReportViewer.LocalReport.EnableExternalImages = true;
                ReportViewer.LocalReport.SetParameters(BuildReportParameters().ToReportParameters());

                var pg = new System.Drawing.Printing.PageSettings()
                {
                    PaperSize = ReportViewer.LocalReport.GetDefaultPageSettings().PaperSize,
                    Landscape = ReportViewer.LocalReport.GetDefaultPageSettings().IsLandscape,
                    Margins = ReportViewer.LocalReport.GetDefaultPageSettings().Margins,
                };
                // Page settings taken from the template's defaults are passed to the helper,
                // together with the copy count cast to short.
                ReportsHelper.Print(ReportViewer.LocalReport, pg,
                    copies: (short)ERPSettingProperty.SalesInvoicePrintCopies);

                // Runs after the main print. It catches its own errors, so the flag below is still
                // set when it fails.
                PrintWarehouseCopy();

                _isReportViewerLoaded = true;
            }
        }

        catch (Exception ex)
        {

            _service.LogError("SalesInvoice / LoadReport", null, ex);
        }
    }
    /// <summary>
    /// Prints the A5 template, or ShipSalesInvoiceReport for ship sources, at the report's own page
    /// size. Every form and list ship print that goes to the printer comes through here.
    /// </summary>
    private void LoadReportXprenter_A5()
    {
        try
        {
            if (!_isReportViewerLoaded)
            {

                // With UseShipTemplate true this resolves to ShipSalesInvoiceReport, with En added
                // for English prints.
                ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath(ReportNameFor("SalesInvoiceReportA5"));
                var reportDataSource = new ReportDataSource()
                {
                    Name = "SalesInvoiceReport",
                    Value = salesInvoiceDetail
                };
                ReportViewer.LocalReport.DataSources.Add(reportDataSource);
                ReportViewer.LocalReport.EnableExternalImages = true;
                ReportViewer.LocalReport.SetParameters(BuildReportParameters().ToReportParameters());

                var pg = new System.Drawing.Printing.PageSettings()
                {
                    PaperSize = ReportViewer.LocalReport.GetDefaultPageSettings().PaperSize,
                    Landscape = ReportViewer.LocalReport.GetDefaultPageSettings().IsLandscape,
                    Margins = ReportViewer.LocalReport.GetDefaultPageSettings().Margins,
                };
                // A5 and ship prints use PrintAtReportPageSize instead of Print.
                ReportsHelper.PrintAtReportPageSize(ReportViewer.LocalReport, pg,
                    copies: (short)ERPSettingProperty.SalesInvoicePrintCopies);

                PrintWarehouseCopy();

                _isReportViewerLoaded = true;
            }
        }
        catch (Exception ex)
        {
            // Logged and swallowed; after a failure the flag stays false.
            _service.LogError("SalesInvoice / LoadReportXprenter_A5", null, ex);
        }
    }

    /// <summary>
    /// Prints a silent second copy from the warehouse template when the
    /// warehouse-copy setting is on, using the same invoice rows.
    /// </summary>
    private void PrintWarehouseCopy()
    {
        // Builds a separate LocalReport outside the viewer, so it neither needs nor changes the
        // viewer's report.
        try
        {
            // When the setting is off, nothing is built or printed.
            if (!ERPSettingProperty.PrintWarehouseCopyWithSalesInvoice) return;

            // The warehouse template name is not one of the three rerouted names, so ship sources
            // still use it, with only the En suffix added for English prints.
            var report = new LocalReport
            {
                ReportPath = ReportsHelper.GetReportPath(ReportNameFor("SalesInvoiceWarehouseReport")),
                EnableExternalImages = true
            };
            // Binds the same table instance as the main report, so both copies show the same rows.
            report.DataSources.Add(new ReportDataSource
            {
                Name = "SalesInvoiceReport",
                Value = salesInvoiceDetail
            });
            // A fresh set of parameters, built by the same rules as the main print.
            var warehouseParams = BuildReportParameters();
            // Only the ship flag is cleared. The title and ShowPrices from ApplyShipDocumentKind
            // stay, so the warehouse copy of a ship receipt also hides prices.
            warehouseParams.IsShipDocument = false;
            report.SetParameters(warehouseParams.ToReportParameters());

            var pg = new System.Drawing.Printing.PageSettings
            {
                PaperSize = report.GetDefaultPageSettings().PaperSize,
                Landscape = report.GetDefaultPageSettings().IsLandscape,
                Margins = report.GetDefaultPageSettings().Margins
            };
            // Exactly one warehouse copy, whatever SalesInvoicePrintCopies is set to.
            ReportsHelper.PrintAtReportPageSize(report, pg, copies: 1);
        }
        catch (Exception ex)
        {
            // Errors are logged and stop here, so a failed warehouse copy neither undoes nor
            // repeats the main print.
            _service.LogError("SalesInvoice / PrintWarehouseCopy", null, ex);
        }
    }
}
