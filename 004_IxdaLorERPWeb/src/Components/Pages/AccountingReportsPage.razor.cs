/*
 * Renders a page at /accounting-reports, shown only to users meeting the ViewAccountingReport
 * policy, that lists account balances for one of three reports picked by tab. The tab index in
 * _report and the switch value in _excludeInternal both feed LoadAsync. OnInitializedAsync calls
 * LoadAsync, and so does each change of tab or switch. Each load replaces _rows, and the single
 * MudTable filters those rows in the browser by the search text and pages them through VuexyPager.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Pages;

/// <summary>
/// التقارير المحاسبية: ميزان المراجعة وقائمة الدخل والميزانية العمومية، كلٌّ منها جدول أرصدة،
/// مع خيار استبعاد الحسابات الداخلية.
/// </summary>
[Route("/accounting-reports")]
public class AccountingReportsPage : ComponentBase
{
    private const string Title = "التقارير المحاسبية";
    /// <summary>
    /// Keeps the balance figures left-to-right and left-aligned whatever direction the surrounding
    /// text takes.
    /// </summary>
    private const string NumericCellStyle = "direction:ltr;text-align:left;";

    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IAccountingReportApi Api { get; set; } = null!;

    /// <summary>
    /// The tabs in display order; the selected tab's index picks the call.
    /// </summary>
    private static readonly string[] Reports = ["ميزان المراجعة", "قائمة الدخل", "الميزانية العمومية"];

    /// <summary>
    /// The rows of the current report, replaced as a whole by each LoadAsync.
    /// </summary>
    private List<ReportBalanceRow> _rows = [];
    /// <summary>
    /// Index of the selected tab; it starts at 0, so the first load is the trial balance.
    /// </summary>
    private int _report;
    private bool _excludeInternal;
    private string? _search;
    private MudTable<ReportBalanceRow>? _table;
    private bool _loading;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, Title)));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(3);
        builder.AddComponentParameter(4, "Policy", "ViewAccountingReport");
        // The authentication state is ignored; every authorized user gets the same content.
        builder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderAuthorized));
        builder.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => b =>
        {
            b.OpenComponent<MudAlert>(0);
            b.AddComponentParameter(1, "Severity", Severity.Warning);
            b.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(3, "ليست لديك صلاحية عرض التقارير المحاسبية.")));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder b)
    {
        b.OpenComponent<PageHeader>(0);
        b.AddComponentParameter(1, "Icon", Icons.Material.Filled.Assessment);
        b.AddComponentParameter(2, "Title", Title);
        b.AddComponentParameter(3, "Description", "أرصدة الحسابات كما يحسبها النظام");
        b.AddAttribute(4, "ChildContent", (RenderFragment)(s =>
        {
            s.OpenComponent<MudSwitch<bool>>(0);
            s.AddComponentParameter(1, "Label", "استبعاد الحسابات الداخلية");
            s.AddComponentParameter(2, "Color", Color.Primary);
            s.AddComponentParameter(3, "Value", _excludeInternal);
            // Switching the flag reloads the report on the current tab with the new value.
            s.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, async v => { _excludeInternal = v; await LoadAsync(); }));
            s.CloseComponent();
        }));
        b.CloseComponent();

        b.OpenComponent<MudTabs>(5);
        b.AddComponentParameter(6, "Elevation", 2);
        b.AddComponentParameter(7, "Rounded", true);
        b.AddComponentParameter(8, "Class", "mb-2");
        // Changing tab stores the index and reloads; indexes follow the order of Reports: 0 trial
        // balance, 1 income statement, 2 balance sheet.
        b.AddComponentParameter(9, "ActivePanelIndexChanged", EventCallback.Factory.Create<int>(this, async i => { _report = i; await LoadAsync(); }));
        b.AddAttribute(10, "ChildContent", (RenderFragment)(tabs =>
        {
            // The panels carry only their titles; the one table below serves whichever tab is
            // active.
            foreach (var report in Reports)
            {
                tabs.OpenComponent<MudTabPanel>(0);
                tabs.AddComponentParameter(1, "Text", report);
                tabs.CloseComponent();
            }
        }));
        b.CloseComponent();

        b.OpenComponent<MudPaper>(11);
        b.AddComponentParameter(12, "Elevation", 2);
        b.AddAttribute(13, "ChildContent", (RenderFragment)RenderTable);
        b.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder b)
    {
        b.OpenComponent<MudTable<ReportBalanceRow>>(0);
        b.AddComponentParameter(1, "Items", _rows);
        // Searching filters the rows already loaded through RowSearch.Match and does not call the
        // Api.
        b.AddComponentParameter(2, "Filter", new Func<ReportBalanceRow, bool>(row => RowSearch.Match(row, _search)));
        b.AddComponentParameter(3, "Hover", true);
        b.AddComponentParameter(4, "Dense", true);
        b.AddComponentParameter(5, "Striped", true);
        b.AddComponentParameter(6, "Loading", _loading);
        // Rows per page start at 50, and the pager below moves between pages.
        b.AddComponentParameter(7, "RowsPerPage", 50);
        b.AddAttribute(8, "ToolBarContent", (RenderFragment)(t =>
        {
            t.OpenComponent<TableSearch>(0);
            t.AddComponentParameter(1, "Value", _search);
            t.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _search = value));
            t.CloseComponent();
        }));
        b.AddAttribute(9, "HeaderContent", (RenderFragment)(h =>
        {
            foreach (var title in new[] { "رقم الحساب", "اسم الحساب", "الرصيد" })
            {
                h.OpenComponent<MudTh>(0);
                h.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(2, title)));
                h.CloseComponent();
            }
        }));
        b.AddAttribute(10, "RowTemplate", (RenderFragment<ReportBalanceRow>)(row => r =>
        {
            r.OpenComponent<MudTd>(0);
            r.AddAttribute(1, "ChildContent", (RenderFragment)(c => c.AddContent(2, row.Number)));
            r.CloseComponent();
            r.OpenComponent<MudTd>(3);
            r.AddAttribute(4, "ChildContent", (RenderFragment)(c => c.AddContent(5, row.Name)));
            r.CloseComponent();
            r.OpenComponent<MudTd>(6);
            r.AddComponentParameter(7, "Style", NumericCellStyle);
            r.AddAttribute(8, "ChildContent", (RenderFragment)(c => c.AddContent(9, Fmt.Money(row.Balance))));
            r.CloseComponent();
        }));
        b.AddAttribute(11, "NoRecordsContent", (RenderFragment)(n =>
        {
            n.OpenComponent<MudText>(0);
            n.AddComponentParameter(1, "Class", "pa-4");
            n.AddComponentParameter(2, "Align", Align.Center);
            n.AddAttribute(3, "ChildContent", (RenderFragment)(t => t.AddContent(4, "لا توجد أرصدة")));
            n.CloseComponent();
        }));
        b.AddAttribute(12, "PagerContent", (RenderFragment)(p =>
        {
            // The pager works through the table reference captured into _table.
            p.OpenComponent<VuexyPager<ReportBalanceRow>>(0);
            p.AddComponentParameter(1, "Table", _table);
            p.CloseComponent();
        }));
        b.AddComponentReferenceCapture(13, table => _table = (MudTable<ReportBalanceRow>)table);
        b.CloseComponent();
    }

    /// <summary>
    /// The first load runs with the defaults: tab 0 and internal accounts included.
    /// </summary>
    protected override async Task OnInitializedAsync() => await LoadAsync();

    private async Task LoadAsync()
    {
        // StateHasChanged is called before the await so the table shows its loading state while
        // the request runs.
        _loading = true; StateHasChanged();
        // Any index other than 1 or 2, including 0, loads the trial balance.
        ApiResult<List<ReportBalanceRow>> r = _report switch
        {
            1 => await Api.IncomeStatementAsync(_excludeInternal),
            2 => await Api.BalanceSheetAsync(_excludeInternal),
            _ => await Api.TrialBalanceAsync(_excludeInternal),
        };
        _loading = false;
        // A failed call empties the table rather than leave another report's figures under this tab.
        _rows = r.IsSuccess && r.Value is not null ? r.Value : [];
        // A failure also shows the Api's error, or a general message when it gives none.
        if (!r.IsSuccess) Snackbar.Add(r.Error ?? "تعذّر تحميل التقرير", Severity.Error);
    }
}
