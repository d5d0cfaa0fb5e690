/*
 * Shows the recovered sales records for a date range as a searchable, paged table, and only to
 * users who meet the ViewRecoveredSales authorization policy. The page loads rows from
 * IRecoveredSaleApi when it first initializes and again whenever the date-range filter is applied.
 * It keeps the rows, search text, date range and loading flag as fields that the render methods
 * read on each render. The search text filters rows on the client side, while the dates are sent
 * to the API.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Pages;

#nullable disable
[Route("/recovered-sales")]
public class RecoveredSalesPage : ComponentBase
{
    private const string Title = "مستردات المبيعات";
    /// <summary>
    /// Money cells use this style so amounts read left to right and line up on the left, whatever
    /// the surrounding text direction is.
    /// </summary>
    private const string NumericCellStyle = "direction:ltr;text-align:left;";
    private const string IconSvg = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 3h-4.18C14.4 1.84 13.3 1 12 1c-1.3 0-2.4.84-2.82 2H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm-7 0c.55 0 1 .45 1 1s-.45 1-1 1-1-.45-1-1 .45-1 1-1zm0 15l-5-5h3V9h4v4h3l-5 5z\"/>";

    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IRecoveredSaleApi Api { get; set; } = null!;

    private List<RecoveredSaleRow> _rows = new();
    private string? _search;
    /// <summary>
    /// By default the range runs from January 1 of the current year to today at midnight. For
    /// example, on 15 March the range is 1 January to 15 March.
    /// </summary>
    private DateTime _start = new(DateTime.Now.Year, 1, 1), _end = DateTime.Now.Date;
    /// <summary>
    /// This is set by the reference capture in RenderTable. It is null during the first render, so
    /// the pager gets null until a later render.
    /// </summary>
    private MudTable<RecoveredSaleRow>? _table;
    private bool _loading;

    /// <summary>
    /// The render tree is built by hand, so each call site keeps a fixed sequence number that
    /// Blazor's diffing uses to match frames between renders. The numbers only need to rise within
    /// each builder and stay the same from render to render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(2, Title)));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(4);
        builder.AddComponentParameter(5, "Policy", "ViewRecoveredSales");
        // The authentication state is discarded; the authorized content depends only on the page's
        // own fields.
        builder.AddAttribute(6, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderAuthorized));
        builder.AddAttribute(88, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => RenderNotAuthorized));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder b)
    {
        b.OpenComponent<PageHeader>(7);
        b.AddComponentParameter(8, "Icon", IconSvg);
        b.AddComponentParameter(9, "Title", Title);
        b.AddComponentParameter(10, "Description", "مرتجعات فواتير البيع");
        b.CloseComponent();

        b.OpenComponent<DateRangeFilter>(12);
        b.AddComponentParameter(13, "OnApply",
            EventCallback.Factory.Create<(DateTime, DateTime)>(this, OnRangeApplied));
        b.CloseComponent();

        b.OpenComponent<MudPaper>(15);
        b.AddComponentParameter(16, "Elevation", 2);
        b.AddAttribute(17, "ChildContent", (RenderFragment)RenderTable);
        b.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder b)
    {
        b.OpenComponent<MudTable<RecoveredSaleRow>>(18);
        b.AddComponentParameter(19, "Items", _rows);
        // The filter reads the current value of _search for each row at render time, so typing in
        // the search box narrows the rows without another API call.
        b.AddComponentParameter(20, "Filter", new Func<RecoveredSaleRow, bool>(row => RowSearch.Match(row, _search)));
        b.AddComponentParameter(21, "Dense", true);
        b.AddComponentParameter(22, "Hover", true);
        b.AddComponentParameter(23, "Striped", true);
        b.AddComponentParameter(24, "Loading", _loading);
        b.AddComponentParameter(25, "RowsPerPage", 25);
        b.AddComponentParameter(26, "ToolBarContent", (RenderFragment)RenderToolBar);
        b.AddComponentParameter(32, "HeaderContent", (RenderFragment)RenderHeader);
        b.AddComponentParameter(52, "RowTemplate", (RenderFragment<RecoveredSaleRow>)(row => rb => RenderRow(rb, row)));
        b.AddComponentParameter(78, "NoRecordsContent", (RenderFragment)RenderNoRecords);
        b.AddComponentParameter(84, "PagerContent", (RenderFragment)RenderPager);
        // The captured MudTable instance is what RenderPager passes to the pager, so paging works
        // from the second render onward.
        b.AddComponentReferenceCapture(87, reference => _table = (MudTable<RecoveredSaleRow>)reference);
        b.CloseComponent();
    }

    private void RenderToolBar(RenderTreeBuilder b)
    {
        b.OpenComponent<TableSearch>(27);
        b.AddComponentParameter(28, "Value", _search);
        b.AddComponentParameter(29, "ValueChanged",
            EventCallback.Factory.Create<string>(this, (string value) => _search = value));
        b.CloseComponent();

        b.OpenComponent<MudSpacer>(31);
        b.CloseComponent();
    }

    private static void RenderHeader(RenderTreeBuilder b)
    {
        AddHeaderCell(b, 33, "الرقم");
        AddHeaderCell(b, 36, "رقم فاتورة البيع");
        AddHeaderCell(b, 39, "الحساب");
        AddHeaderCell(b, 43, "الإجمالي");
        AddHeaderCell(b, 46, "المدفوع");
        AddHeaderCell(b, 49, "التاريخ");
    }

    private static void AddHeaderCell(RenderTreeBuilder b, int sequence, string text)
    {
        b.OpenComponent<MudTh>(sequence);
        // Each header cell takes three consecutive sequence numbers starting at the one passed in.
        // The callers' starting values (33, 36, 39, 43, 46, 49) are spaced at least three apart so
        // the ranges never overlap.
        b.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(cb => cb.AddMarkupContent(sequence + 2, text)));
        b.CloseComponent();
    }

    private static void RenderRow(RenderTreeBuilder b, RecoveredSaleRow row)
    {
        b.OpenComponent<MudTd>(53);
        b.AddAttribute(54, "ChildContent", (RenderFragment)(cb => cb.AddContent(55, row.Number)));
        b.CloseComponent();

        b.OpenComponent<MudTd>(57);
        b.AddAttribute(58, "ChildContent", (RenderFragment)(cb => cb.AddContent(59, row.SalesInvoiceNumber)));
        b.CloseComponent();

        b.OpenComponent<MudTd>(61);
        b.AddAttribute(62, "ChildContent", (RenderFragment)(cb => cb.AddContent(63, row.TargetAccount)));
        b.CloseComponent();

        b.OpenComponent<MudTd>(65);
        b.AddComponentParameter(66, "Style", NumericCellStyle);
        b.AddAttribute(67, "ChildContent", (RenderFragment)(cb => cb.AddContent(68, Fmt.Money(row.Total))));
        b.CloseComponent();

        b.OpenComponent<MudTd>(70);
        b.AddComponentParameter(71, "Style", NumericCellStyle);
        b.AddAttribute(72, "ChildContent", (RenderFragment)(cb => cb.AddContent(73, Fmt.Money(row.PaidValue))));
        b.CloseComponent();

        b.OpenComponent<MudTd>(75);
        b.AddAttribute(76, "ChildContent", (RenderFragment)(cb => cb.AddContent(77, row.Date)));
        b.CloseComponent();
    }

    private static void RenderNoRecords(RenderTreeBuilder b)
    {
        b.OpenComponent<MudText>(79);
        b.AddComponentParameter(80, "Class", "pa-4");
        b.AddComponentParameter(81, "Align", Align.Center);
        b.AddAttribute(82, "ChildContent", (RenderFragment)(cb => cb.AddMarkupContent(83, "لا توجد مستردات")));
        b.CloseComponent();
    }

    private void RenderPager(RenderTreeBuilder b)
    {
        b.OpenComponent<VuexyPager<RecoveredSaleRow>>(85);
        b.AddComponentParameter(86, "Table", _table);
        b.CloseComponent();
    }

    private static void RenderNotAuthorized(RenderTreeBuilder b)
    {
        b.OpenComponent<MudAlert>(89);
        b.AddComponentParameter(90, "Severity", Severity.Warning);
        b.AddAttribute(91, "ChildContent", (RenderFragment)(cb => cb.AddMarkupContent(92, "ليست لديك صلاحية عرض مستردات المبيعات.")));
        b.CloseComponent();
    }

    /// <summary>
    /// The first load uses the default date range, before the user has applied any filter.
    /// </summary>
    protected override async Task OnInitializedAsync() => await LoadAsync();

    /// <summary>
    /// The start and end dates are stored before reloading, and LoadAsync reads them from these
    /// fields.
    /// </summary>
    private async Task OnRangeApplied((DateTime Start, DateTime End) range)
    {
        (_start, _end) = range; await LoadAsync();
    }

    private async Task LoadAsync()
    {
        // StateHasChanged is called before the await so the table shows its loading indicator
        // while the request is running.
        _loading = true; StateHasChanged();
        var r = await Api.ListAsync(_start, _end);
        _loading = false;
        // On failure, the rows loaded earlier stay on screen and a snackbar shows the API's error,
        // or a fixed fallback message if there is none. No explicit re-render is needed afterward
        // because both callers are framework-invoked, and the framework re-renders when they
        // complete.
        if (r.IsSuccess && r.Value != null) _rows = r.Value;
        else Snackbar.Add(r.Error ?? "تعذّر التحميل", Severity.Error);
    }
}
