/*
 * Shows the opening-balance purchase invoices as a searchable, paged table with Arabic captions,
 * built by hand with RenderTreeBuilder instead of Razor markup. OnInitializedAsync loads the rows
 * once through IFirstPeriodApi and fills _rows, or reports the error in a snackbar.
 * BuildRenderTree puts the page behind one authorization policy and hands off to RenderAuthorized,
 * which builds the header and the table from the smaller Render methods. The fields _rows,
 * _search, _loading and _table are shared state that the fragments read each time they render. A
 * toolbar edit changes _search, and the table's filter then picks up the new value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/first-period")]
public class FirstPeriodPage : ComponentBase
{
    [Inject] private IFirstPeriodApi Api { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;

    /// <summary>
    /// Starts as an empty list, so the table renders with no rows both before loading finishes and
    /// after a failed load.
    /// </summary>
    private List<PurchaseInvoiceRow> _rows = new();
    private string? _search;
    /// <summary>
    /// Filled by the reference capture in RenderTable and passed to the pager, which needs the live
    /// table instance to drive paging.
    /// </summary>
    private MudTable<PurchaseInvoiceRow>? _table;
    private bool _loading;

    private const string HeaderIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M20 2H4c-1 0-2 .9-2 2v3.01c0 .72.43 1.34 1 1.69V20c0 1.1 1.1 2 2 2h14c.9 0 2-.9 2-2V8.7c.57-.35 1-.97 1-1.69V4c0-1.1-1-2-2-2zm-5 12H9v-2h6v2zm5-7H4V4l16-.02V7z\"/>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
    /// <summary>
    /// Number cells are forced to left-to-right and left-aligned, so amounts keep their digit order
    /// whatever the surrounding text direction is.
    /// </summary>
    private const string NumberCellStyle = "direction:ltr;text-align:left;";

    /// <summary>
    /// Blazor renders once while this await is pending, so the table first shows its loading state
    /// with _loading set to true.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        // Asks for every invoice dated from 1 January 2000 up to today's date, with the time of
        // day dropped.
        var r = await Api.ListAsync(new DateTime(2000, 1, 1), DateTime.Now.Date);
        _loading = false;
        // The rows are replaced only when the call succeeds and returns a value; otherwise the
        // API's error text, or a fallback message, is shown as an error.
        if (r.IsSuccess && r.Value is not null) _rows = r.Value;
        else Snackbar.Add(r.Error ?? "تعذّر التحميل", Severity.Error);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(0, "بضاعة أول المدة")));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(2);
        builder.AddComponentParameter(3, "Policy", "ViewPurchaseFirstProductos");
        // Each lambda ignores the authentication state and returns the method group as the
        // fragment, so both branches render the same content for any user.
        builder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(perm => RenderAuthorized));
        builder.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(perm => RenderNotAuthorized));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Icon", HeaderIcon);
        builder.AddComponentParameter(2, "Title", "بضاعة أول المدة");
        builder.AddComponentParameter(3, "Description", "فواتير الأرصدة الافتتاحية للمخزون (قيد رأس المال)");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderHeaderActions);
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(5);
        builder.AddComponentParameter(6, "Elevation", 2);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderTable);
        builder.CloseComponent();
    }

    /// <summary>
    /// The add button sits behind its own policy, nested inside the view policy, so a user who can
    /// view but not add sees the list without the button.
    /// </summary>
    private void RenderHeaderActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddComponentParameter(1, "Policy", "AddPurchaseFirstProductos");
        builder.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(add => RenderNewButton));
        builder.CloseComponent();
    }

    private void RenderNewButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Filled);
        builder.AddComponentParameter(2, "Color", Color.Primary);
        builder.AddComponentParameter(3, "StartIcon", AddIcon);
        builder.AddComponentParameter(4, "Href", "/first-period/new");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(label => label.AddMarkupContent(0, "فاتورة أول مدة جديدة")));
        builder.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTable<PurchaseInvoiceRow>>(0);
        builder.AddComponentParameter(1, "Items", _rows);
        // The filter reads _search when it runs, not when this line runs, so each re-render
        // applies the latest search text to every row.
        builder.AddComponentParameter(2, "Filter", new Func<PurchaseInvoiceRow, bool>(row => RowSearch.Match(row, _search)));
        builder.AddComponentParameter(3, "Hover", true);
        builder.AddComponentParameter(4, "Striped", true);
        builder.AddComponentParameter(5, "Dense", true);
        builder.AddComponentParameter(6, "Loading", _loading);
        builder.AddComponentParameter(7, "RowsPerPage", 25);
        builder.AddComponentParameter(8, "ToolBarContent", (RenderFragment)RenderToolBar);
        builder.AddComponentParameter(9, "HeaderContent", (RenderFragment)RenderHeaderRow);
        // Turns each row into a fragment that closes over that row and hands it to the static
        // RenderRow.
        builder.AddComponentParameter(10, "RowTemplate", (RenderFragment<PurchaseInvoiceRow>)(row => rowBuilder => RenderRow(rowBuilder, row)));
        builder.AddComponentParameter(11, "NoRecordsContent", (RenderFragment)RenderNoRecords);
        builder.AddComponentParameter(12, "PagerContent", (RenderFragment)RenderPager);
        builder.AddComponentReferenceCapture(13, table => _table = (MudTable<PurchaseInvoiceRow>)table);
        builder.CloseComponent();
    }

    private void RenderToolBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TableSearch>(0);
        builder.AddComponentParameter(1, "Value", _search);
        // An EventCallback bound to this component re-renders the page after the value is stored,
        // which re-applies the table filter.
        builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _search = value));
        builder.CloseComponent();

        builder.OpenComponent<MudSpacer>(3);
        builder.CloseComponent();
    }

    private void RenderHeaderRow(RenderTreeBuilder builder)
    {
        // Sequence numbers go up in steps of 10 because each cell uses two of them, sequence and
        // sequence + 1; the cell at 10, for example, takes 10 and 11 without clashing with its
        // neighbours.
        AddHeaderCell(builder, 0, "الرقم");
        AddHeaderCell(builder, 10, "الحساب");
        AddHeaderCell(builder, 20, "العملة");
        AddHeaderCell(builder, 30, "الإجمالي");
        AddHeaderCell(builder, 40, "بالليبي");
    }

    /// <summary>
    /// Sequence numbers must stay fixed for each position so the renderer can match cells between
    /// renders; callers must leave a gap of at least two.
    /// </summary>
    private static void AddHeaderCell(RenderTreeBuilder builder, int sequence, string caption)
    {
        builder.OpenComponent<MudTh>(sequence);
        builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(cell => cell.AddMarkupContent(0, caption)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each cell's content is a closure over context, so the values are read when that cell
    /// renders.
    /// </summary>
    private static void RenderRow(RenderTreeBuilder builder, PurchaseInvoiceRow context)
    {
        builder.OpenComponent<MudTd>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, context.Number)));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, context.TargetAccountName)));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, context.Currency)));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(6);
        builder.AddComponentParameter(7, "Style", NumberCellStyle);
        // Both amount columns are formatted with Fmt.Money and use the left-to-right number style.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, Fmt.Money(context.Totel))));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(9);
        builder.AddComponentParameter(10, "Style", NumberCellStyle);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(cell => cell.AddContent(0, Fmt.Money(context.TotelLiby))));
        builder.CloseComponent();
    }

    private static void RenderNoRecords(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Class", "pa-4");
        builder.AddComponentParameter(2, "Align", Align.Center);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(0, "لا فواتير أول مدة")));
        builder.CloseComponent();
    }

    private void RenderPager(RenderTreeBuilder builder)
    {
        builder.OpenComponent<VuexyPager<PurchaseInvoiceRow>>(0);
        // Passes whatever _table holds when this fragment runs.
        builder.AddComponentParameter(1, "Table", _table);
        builder.CloseComponent();
    }

    private static void RenderNotAuthorized(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudAlert>(0);
        builder.AddComponentParameter(1, "Severity", Severity.Warning);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(alert => alert.AddMarkupContent(0, "ليست لديك صلاحية عرض بضاعة أول المدة.")));
        builder.CloseComponent();
    }
}
