/*
 * Shows a transfer voucher as an RDLC report in a ReportViewer, from a one-row table of text
 * columns built from one of three sources chosen by the constructor. The sources are an open
 * voucher form view model with a caller-supplied type and balance, the voucher selected in an
 * index view model, or a saved output record. Each constructor hooks the window's Loaded event to
 * run its row builder and then LoadReport, so the table is filled before it is handed to the
 * viewer. LoadReport picks the Arabic or English report definition, attaches the table and the
 * company image parameter, and renders once per window; failures are logged rather than thrown.
 */
using System.Data;
using System.Windows;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.ReportDatasets;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.TransferVouchers;
using MahApps.Metro.Controls;
using Microsoft.Reporting.WinForms;

namespace IxdaLor.ERP.Wpf.View.TransferVoucher.Report
{
    public partial class TransferVoucherReport : MetroWindow
    {
        /// <summary>
        /// Only the field matching the constructor used is set; the others stay null and are read
        /// only by their own row builder.
        /// </summary>
        private readonly FormViewModel _viewModel;
        private readonly IndexViewModel _indexViewModel;
        /// <summary>
        /// Replaced by each row builder; LoadReport passes whatever table is here at that moment to
        /// the viewer.
        /// </summary>
        private DataTable _transferVoucherReport = new DataTable();
        private readonly OutputModel? _TransferVoucherModel;
        /// <summary>
        /// The saved-record constructor never assigns this; that path prints the record's own type.
        /// </summary>
        private VoucherType _type;
        /// <summary>
        /// Set only after the report has been configured and refreshed without error, so LoadReport
        /// does the work at most once per window and a failed attempt leaves it open to retry.
        /// </summary>
        private bool _isReportViewerLoaded = false;
        private readonly ERPServices _service;
        /// <summary>
        /// Printed as the Balance column; the saved-record constructor never sets it, so that path
        /// prints the record's own balance.
        /// </summary>
        private decimal _balnce;

        /// <summary>
        /// When true, the English variant of the report is loaded.
        /// Defaults to the current UI language.
        /// </summary>
        public bool PrintInEnglish { get; set; } = AppLanguage.IsEnglish;

        // Constructor for FormViewModel
        public TransferVoucherReport(FormViewModel viewModel, VoucherType type, decimal balnce)
        {
            InitializeComponent();
            // Type and balance come from the caller, not from the form view model. The remaining
            // columns are read from the view model when the window loads, so its state at that
            // moment is what is printed.
            _type = type;
            _viewModel = viewModel;
            _balnce = balnce;
            _service = new ERPServices();
            Loaded += (s, e) =>
            {
                // The row builder only awaits an already completed task, so it finishes at once,
                // and the continuation runs LoadReport on the filled table. PrintInEnglish must be
                // set before this handler runs, since LoadReport reads it.
                GetTransferVoucherAsync().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });
            };
        }

        // Constructor for IndexViewModel
        public TransferVoucherReport(IndexViewModel indexViewModel)
        {
            InitializeComponent();
            // Leaves _type and _balnce unset; the index row builder reads type, balance and
            // cancellation state from the selected voucher instead.
            _indexViewModel = indexViewModel;
            _service = new ERPServices();

            Loaded += (s, e) =>
            {
                GetTransferVoucherIndexAsync().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });
            };
        }

        // Constructor for OutputModel
        public TransferVoucherReport(OutputModel model)
        {
            InitializeComponent();
            _service = new ERPServices();
            // The record is required: a null model makes PrepareTransferVoucherAsync fail before
            // any row is added.
            _TransferVoucherModel = model;
            Loaded += (s, e) =>
            {
                PrepareTransferVoucherAsync().GetAwaiter().OnCompleted(() =>
                {
                    LoadReport();
                });
            };
        }

        /// <summary>
        /// Builds the eleven-column table from the open form, with Type and Balance taking the
        /// constructor's values. Both the payment and target accounts must be selected, since their
        /// Name properties are read directly.
        /// </summary>
        public async Task GetTransferVoucherAsync()
        {
            var ds = new ItemMovementReport();
            _transferVoucherReport = new DataTable();
            // Every column is typed as string, so numeric and date values are stored as text; the
            // column names must match the dataset fields of the report definition.
            _transferVoucherReport.Columns.Add("Number", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("UserName", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Value", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Note", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Paid", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("PaymentAccount", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("TargetAccount", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Type", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Date", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Balance", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("CompanyName", Type.GetType("System.String"));
            DataRow Row = _transferVoucherReport.NewRow();
            Row = _transferVoucherReport.NewRow();
            Row[0] = _viewModel.Number;
            Row[1] = _viewModel._currentUser.Name;
            Row[2] = _viewModel.Value;
            Row[3] = _viewModel.Note;
            Row[4] = _viewModel.Paid;
            Row[5] = _viewModel.SelectedPaymentAccount.Name;
            Row[6] = _viewModel.SelectedTargetAccount.Name;
            Row[7] = _type.DisplayName();
            // ToShortDateString formats with the current culture, so the printed date follows the
            // machine's regional settings.
            Row[8] = _viewModel.Date.ToShortDateString();
            Row[9] = _balnce;
            Row[10] = ERPSettingProperty.CompanyName;
            _transferVoucherReport.Rows.Add(Row);
            ds.Tables.Add(_transferVoucherReport);
            await Task.CompletedTask;
        }
        /// <summary>
        /// Builds the same table from the index's selected voucher, with an extra IsCancel column
        /// before CompanyName, which therefore moves to index 11. A selection must exist when the
        /// window loads.
        /// </summary>
        public async Task GetTransferVoucherIndexAsync()
        {
            var ds = new ItemMovementReport();
            _transferVoucherReport = new DataTable();
            _transferVoucherReport.Columns.Add("Number", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("UserName", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Value", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Note", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Paid", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("PaymentAccount", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("TargetAccount", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Type", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Date", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Balance", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("IsCancel", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("CompanyName", Type.GetType("System.String"));
            DataRow Row = _transferVoucherReport.NewRow();
            Row = _transferVoucherReport.NewRow();
            Row[0] = _indexViewModel.SelectedTransferVoucher.Number;
            Row[1] = _indexViewModel.SelectedTransferVoucher.UserName;
            Row[2] = _indexViewModel.SelectedTransferVoucher.Value;
            Row[3] = _indexViewModel.SelectedTransferVoucher.Note;
            Row[4] = _indexViewModel.SelectedTransferVoucher.Paid;
            Row[5] = _indexViewModel.SelectedTransferVoucher.PaymentAccountName;
            Row[6] = _indexViewModel.SelectedTransferVoucher.TargetAccountName;
            Row[7] = _indexViewModel.SelectedTransferVoucher.Type.DisplayName();
            Row[8] = _indexViewModel.SelectedTransferVoucher.Date.ToShortDateString();
            Row[9] = _indexViewModel.SelectedTransferVoucher.Balance;
            Row[10] = _indexViewModel.SelectedTransferVoucher.IsCancel;
            Row[11] = ERPSettingProperty.CompanyName;
            _transferVoucherReport.Rows.Add(Row);
            ds.Tables.Add(_transferVoucherReport);
            await Task.CompletedTask;
        }
        /// <summary>
        /// Builds the row from a saved record; type and balance come from the record itself.
        /// </summary>
        public async Task PrepareTransferVoucherAsync()
        {
            var ds = new ItemMovementReport();
            _transferVoucherReport = new DataTable();
            _transferVoucherReport.Columns.Add("Number", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("UserName", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Value", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Note", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Paid", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("PaymentAccount", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("TargetAccount", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Type", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Date", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("Balance", Type.GetType("System.String"));
            _transferVoucherReport.Columns.Add("CompanyName", Type.GetType("System.String"));
            DataRow Row = _transferVoucherReport.NewRow();
            Row = _transferVoucherReport.NewRow();
            // Column positions match the form builder's eleven columns, so CompanyName stays at
            // index 10.
            Row[0] = _TransferVoucherModel!.Number;
            Row[1] = _TransferVoucherModel.UserName;
            Row[2] = _TransferVoucherModel.Value;
            Row[3] = _TransferVoucherModel.Note;
            Row[4] = _TransferVoucherModel.Paid;
            Row[5] = _TransferVoucherModel.PaymentAccountName;
            Row[6] = _TransferVoucherModel.TargetAccountName;
            Row[7] = _TransferVoucherModel.Type.DisplayName();
            Row[8] = _TransferVoucherModel.Date.ToShortDateString();
            Row[9] = _TransferVoucherModel.Balance;
            Row[10] = ERPSettingProperty.CompanyName;
            _transferVoucherReport.Rows.Add(Row);
            ds.Tables.Add(_transferVoucherReport);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Appends En to the base name when PrintInEnglish is true, so TransferVoucherReport
        /// becomes TransferVoucherReportEn; otherwise the name is used unchanged.
        /// </summary>
        private string ReportNameFor(string arabicReportName)
        {
            return PrintInEnglish ? arabicReportName + "En" : arabicReportName;
        }

        private void LoadReport()
        {
            try
            {
                if (!_isReportViewerLoaded)
                {
                    // The path is set first because SetParameters later checks the ImagePath
                    // parameter against the loaded definition.
                    ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath(ReportNameFor("TransferVoucherReport"));

                    // This name has to equal the dataset name in the report definition for the
                    // table to bind.
                    var reportDataSource = new ReportDataSource
                    {
                        Name = "TransferVoucherReport",
                        Value = _transferVoucherReport
                    };
                    // Clearing first keeps a single data source bound under that name.
                    ReportViewer.LocalReport.DataSources.Clear();
                    ReportViewer.LocalReport.DataSources.Add(reportDataSource);

                    // External images must be enabled for the report to show the company image
                    // from the path passed in ImagePath.
                    ReportViewer.LocalReport.EnableExternalImages = true;
                    string img = ERPSettingProperty.CompanyImage;
                    var repImageParameter = new ReportParameter("ImagePath", img);
                    ReportViewer.LocalReport.SetParameters(repImageParameter);
                    ReportViewer.RefreshReport();

                    _isReportViewerLoaded = true;
                }
            }
            catch (Exception ex)
            {
                // Errors from loading, binding or rendering are logged and swallowed, which leaves
                // the viewer empty and the loaded flag false.
                _service.LogError("TransferVoucherReport / LoadReport", null, ex);
            }
        }
    }
}
