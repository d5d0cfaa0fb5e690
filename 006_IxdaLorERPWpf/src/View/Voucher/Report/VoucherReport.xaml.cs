/*
 * Shows one voucher in a local report viewer. Each of the three constructors takes its data from a
 * different source: a form view model, the voucher selected in an index view model, or an output
 * model. On Loaded, each schedules its own builder, which fills _transferVoucherReport with a
 * single row of string columns. LoadReport then binds that table, chooses the Arabic or English
 * report file, sets the parameters and page orientation, and records that it has done so.
 * PrintInEnglish has to be set before Loaded fires to affect both the file choice and the Lang
 * parameter.
 */
using Microsoft.Reporting.WinForms;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Vouchers;
using System;
using System.Data;
using System.Drawing.Printing;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.View.Voucher.Report;

/// <summary>
/// Interaction logic for VoucherReport.xaml
/// </summary>
public partial class VoucherReport
{
	#region Fields

	/// <summary>
	/// Shared between whichever builder runs and LoadReport; each builder replaces it with a new
	/// table, so the viewer binds the most recently built one.
	/// </summary>
	private DataTable _transferVoucherReport = new();
	/// <summary>
	/// Only one of these three sources is set, depending on the constructor used; the other two
	/// stay null.
	/// </summary>
	private readonly FormViewModel? _viewModel;
	private readonly IndexViewModel? _indexViewModel;
	private readonly OutputModel? _voucherModel;
	/// <summary>
	/// Set by the form and output-model constructors; the index path reads the type from the
	/// selected voucher instead.
	/// </summary>
	private VoucherType _type;
	/// <summary>
	/// Set only after LoadReport finishes without error, so repeated Loaded events do not add the
	/// data source twice.
	/// </summary>
	private bool _isReportViewerLoaded;
	private ERPServices _service;
	/// <summary>
	/// Printed in the Balance column on the form and output paths; the index path prints the
	/// selected voucher's own balance.
	/// </summary>
	private decimal _balnce;

	/// <summary>
	/// True to render the English report files. Defaults to the UI language.
	/// </summary>
	public bool PrintInEnglish { get; set; } = AppLanguage.IsEnglish;

	#endregion

	#region COntructor

	public VoucherReport(FormViewModel? viewModel, VoucherType type, decimal balnce)
	{
		InitializeComponent();
		_type = type;
		_viewModel = viewModel;
		_balnce = balnce;
		_service = new ERPServices();

		// The build method completes synchronously, so LoadReport runs right after it; a failure
		// while building the row is logged and the report is not loaded.
		Loaded += (s, e) => LoadReportAfter(GetVoucherAsync());
	}

	public VoucherReport(IndexViewModel? indexViewModel)
	{
		InitializeComponent();
		_indexViewModel = indexViewModel;
		_service = new ERPServices();

		Loaded += (s, e) => LoadReportAfter(GetVoucherIndexAsync());
	}
	/// <summary>
	/// The model is dereferenced at once to copy its type and balance, so it must not be null.
	/// </summary>
	public VoucherReport(OutputModel? model)
	{
		InitializeComponent();
		_service = new ERPServices();
		_voucherModel = model;
		_type = _voucherModel!.Type;
		_balnce = model!.Balance;

		Loaded += (s, e) => LoadReportAfter(PrepareVoucherAsync());
	}

	#endregion

	#region Reports

	/// <summary>
	/// Builds the report parameters (language and, when present, the voucher currency).
	/// </summary>
	private InvoiceReportParameters BuildReportParameters()
	{
		// Starts from the defaults built around the company image, then sets Lang to "en" or "ar".
		var @params = InvoiceReportParameters.Default(ERPSettingProperty.CompanyImage);
		@params.Lang = PrintInEnglish ? "en" : "ar";
		// Currency fields are filled only when the model has a currency name; a missing foreign
		// value or exchange rate is sent as 0.
		if (_voucherModel?.CurrencyName != null)
		{
			@params.CurrencyCode = _voucherModel.CurrencyName;
			@params.ForeignValue = _voucherModel.ForeignValue ?? 0m;
			@params.ExchangeRate = _voucherModel.ExchangeRate ?? 0m;
		}
		return @params;
	}

	/// <summary>
	/// For example, "VoucherReport" becomes "VoucherReportEn" when PrintInEnglish is true, and
	/// stays "VoucherReport" otherwise.
	/// </summary>
	private string ReportNameFor(string arabicReportName)
	{
		return PrintInEnglish ? arabicReportName + "En" : arabicReportName;
	}

	/// <summary>
	/// Loads the report once the build task completes; a failed build is logged instead.
	/// </summary>
	private void LoadReportAfter(Task buildTask)
	{
		// The continuation resumes on the captured UI synchronization context, so LoadReport
		// touches the viewer on the UI thread.
		buildTask.GetAwaiter().OnCompleted(() =>
		{
			// A faulted task holds an AggregateException; GetBaseException unwraps it to the
			// exception thrown while building the row. A canceled task is not faulted, so it falls
			// through to LoadReport.
			if (buildTask.IsFaulted)
				_service.LogError("VoucherReport / LoadReport", null, buildTask.Exception!.GetBaseException());
			else
				LoadReport();
		});
	}

	/// <summary>
	/// Prepare the voucher (create,update) report.
	/// </summary>
	public async Task GetVoucherAsync()
	{
		var dataSet = new ReportDatasets.ItemMovementReport();
		// The column order here must match the indexes used to fill the row below, because values
		// are assigned by position.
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
		_transferVoucherReport.Columns.Add("CompanyImagePath", Type.GetType("System.String"));


		var row = _transferVoucherReport.NewRow();
		row = _transferVoucherReport.NewRow();
		// Indexes 0 to 11 follow the column order above. Non-string values such as the balance are
		// stored as text in these string columns.
		row[0] = _viewModel.Number;
		row[1] = _viewModel._currentUser.Name;
		row[2] = _viewModel.Value;
		row[3] = _viewModel.Note;
		row[4] = _viewModel.Paid;
		row[5] = _viewModel.SelectedPaymentAccount.Name;
		row[6] = _viewModel.SelectedTargetAccount.Name;
		row[7] = _type.DisplayName();
		// The date is formatted with the current culture's short date pattern.
		row[8] = _viewModel.Date.ToShortDateString();
		// The balance comes from the constructor argument, not from the view model.
		row[9] = _balnce;
		row[10] = ERPSettingProperty.CompanyName;
		row[11] = ERPSettingProperty.CompanyImage;

		// Only one row is added, so the report shows a single voucher.
		_transferVoucherReport.Rows.Add(row);
		dataSet.Tables.Add(_transferVoucherReport);

		// Because nothing truly awaits, the method runs to completion during the call, and any
		// exception from building the row is captured in the returned task rather than thrown into
		// the Loaded handler.
		await Task.CompletedTask;
	}


	/// <summary>
	/// Prepare the report of the voucher selected in the index.
	/// </summary>
	public async Task GetVoucherIndexAsync()
	{
		// Same layout as the form version plus an IsCancel column at index 10, which shifts the
		// company name and image to indexes 11 and 12.
		var dataSet = new ReportDatasets.ItemMovementReport();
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
		_transferVoucherReport.Columns.Add("CompanyImagePath", Type.GetType("System.String"));

		var row = _transferVoucherReport.NewRow();
		row = _transferVoucherReport.NewRow();
		row[0] = _indexViewModel.SelectedVoucher.Number;
		row[1] = _indexViewModel.SelectedVoucher.UserName;
		row[2] = _indexViewModel.SelectedVoucher.Value;
		row[3] = _indexViewModel.SelectedVoucher.Note;
		row[4] = _indexViewModel.SelectedVoucher.Paid;
		row[5] = _indexViewModel.SelectedVoucher.PaymentAccountName;
		row[6] = _indexViewModel.SelectedVoucher.TargetAccountName;
		// Type and balance come from the selected voucher, not from _type or _balnce.
		row[7] = _indexViewModel.SelectedVoucher.Type.DisplayName();
		row[8] = _indexViewModel.SelectedVoucher.Date.ToShortDateString();
		row[9] = _indexViewModel.SelectedVoucher.Balance;
		row[10] = _indexViewModel.SelectedVoucher.IsCancel;
		row[11] = ERPSettingProperty.CompanyName;
		row[12] = ERPSettingProperty.CompanyImage;

		_transferVoucherReport.Rows.Add(row);
		dataSet.Tables.Add(_transferVoucherReport);
		await Task.CompletedTask;
	}

	/// <summary>
	/// Prepare the voucher report.
	/// </summary>
	public async Task PrepareVoucherAsync()
	{
		// Same twelve-column layout as the form version, filled from _voucherModel and from the
		// type and balance copied from it in the constructor.
		var dataSet = new ReportDatasets.ItemMovementReport();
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
		_transferVoucherReport.Columns.Add("CompanyImagePath", Type.GetType("System.String"));


		var row = _transferVoucherReport.NewRow();
		row = _transferVoucherReport.NewRow();
		row[0] = _voucherModel!.Number;
		row[1] = _voucherModel.UserName;
		row[2] = _voucherModel.Value;
		row[3] = _voucherModel.Note;
		row[4] = _voucherModel.Paid;
		row[5] = _voucherModel.PaymentAccountName;
		row[6] = _voucherModel.TargetAccountName;
		row[7] = _type.DisplayName();
		row[8] = _voucherModel.Date.ToShortDateString();
		row[9] = _balnce;
		row[10] = ERPSettingProperty.CompanyName;
		row[11] = ERPSettingProperty.CompanyImage;

		_transferVoucherReport.Rows.Add(row);

		dataSet.Tables.Add(_transferVoucherReport);

		await Task.CompletedTask;
	}

	/// <summary>
	/// Show the voucher report.
	/// </summary>
	private void LoadReport()
	{
		try
		{
			// Without this guard, a second Loaded would add another "VoucherReport" data source
			// and reapply the parameters.
			if (_isReportViewerLoaded)
				return;

			ReportViewer.LocalReport.ReportPath = ReportsHelper.GetReportPath(ReportNameFor("VoucherReport"));

			// The data source name has to match the dataset name defined in the report file for
			// the table to bind.
			var reportItemMovmentDataSource = new ReportDataSource
			{
				Name = "VoucherReport",
				Value = _transferVoucherReport
			};
			ReportViewer.LocalReport.DataSources.Add(reportItemMovmentDataSource);

			// Needed so the report can load the company image from its path.
			ReportViewer.LocalReport.EnableExternalImages = true;

			// Parameters are set after ReportPath, because they are checked against the loaded
			// report definition.
			ReportViewer.LocalReport.SetParameters(BuildReportParameters().ToReportParameters());

			var pageSettings = new PageSettings()
			{
				Landscape = ERPSettingProperty.VoucherPrintLandscape,
			};

			ReportViewer.SetPageSettings(pageSettings);
			ReportViewer.RefreshReport();
			// Because this flag is set last, a failure in any earlier step leaves it false and a
			// later Loaded tries again.
			_isReportViewerLoaded = true;
		}
		catch (Exception ex)
		{
			// Errors are logged and not rethrown, so the viewer stays empty instead of crashing
			// the window.
			_service.LogError("VoucherReport / LoadReport", null, ex);
			return;
		}

	}

	#endregion
}
