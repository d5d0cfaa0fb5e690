/*
 * Shows a routed, policy-guarded page listing inventory adjustments in a searchable, paged
 * MudBlazor table. On initialization it fetches rows once through the injected adjustment API into
 * a list, and the table reads that list on every render. The render methods build the tree by hand
 * and hand each other's fragments to components. Typing in the search box updates a shared search
 * field that the table's row filter reads. A failed load leaves the list empty and shows an error
 * snackbar.
 */
namespace IxdaLor.ERP.Web.Components.Pages;

#pragma warning disable 1634, 1691
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Operations;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Infrastructure;

[Route("/inventory-adjustments")]
public class InventoryAdjustmentsPage : ComponentBase
{
    /// <summary>
    /// Shows the load-failure message when the list call does not succeed.
    /// </summary>
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    /// <summary>
    /// Source of the rows, called once from OnInitializedAsync.
    /// </summary>
    [Inject] private IxdaLor.ERP.Web.Services.Operations.IInventoryAdjustmentApi Api { get; set; } = default!;

    /// <summary>
    /// Starts as an empty list so the table can render before the first load finishes. It is
    /// replaced whole only on a successful load.
    /// </summary>
    private List<InvAdjustRow> _rows = new();
    /// <summary>
    /// Current search text, written by the toolbar's ValueChanged callback and read by the table's
    /// Filter delegate on each render.
    /// </summary>
    private string? _search;
    /// <summary>
    /// Filled by the reference capture in RenderTable and passed to the pager so the pager can
    /// drive that same table.
    /// </summary>
    private MudTable<InvAdjustRow> _table = default!;
    /// <summary>
    /// True only while the initial load is awaited, so the table shows its loading state during the
    /// fetch.
    /// </summary>
    private bool _loading;

    /// <summary>
    /// Both auth fragments ignore the authentication state they receive, so what renders depends
    /// only on whether the ViewInventoryAdjustment policy passes. Sequence numbers across all the
    /// render methods identify frame positions for Blazor's diff and must stay fixed for each call
    /// site.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, "تسويات المخزون")));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(4);
        builder.AddComponentParameter(5, "Policy", "ViewInventoryAdjustment");
        builder.AddAttribute(6, "Authorized", (RenderFragment<AuthenticationState>)(perm => RenderAuthorized));
        builder.AddAttribute(76, "NotAuthorized", (RenderFragment<AuthenticationState>)(perm => RenderNotAuthorized));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(7);
        builder.AddComponentParameter(8, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17v2h6v-2H3zM3 5v2h10V5H3zm10 16v-2h8v-2h-8v-2h-2v6h2zM7 9v2H3v2h4v2h2V9H7zm14 4v-2H11v2h10zm-6-4h2V7h4V5h-4V3h-2v6z\"/>");
        builder.AddComponentParameter(9, "Title", "تسويات المخزون");
        builder.AddComponentParameter(10, "Description", "تسويات وإتلافات المخزون");
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(12);
        builder.AddComponentParameter(13, "Elevation", 2);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)RenderTable);
        builder.CloseComponent();
    }

    /// <summary>
    /// Filter is rebuilt on each render and captures the field, not a copy, so it always matches
    /// against the latest _search. With RowsPerPage 25, a load of 100 rows gives 4 pages.
    /// </summary>
    private void RenderTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTable<InvAdjustRow>>(15);
        builder.AddComponentParameter(16, "Items", _rows);
        builder.AddComponentParameter(17, "Filter", new Func<InvAdjustRow, bool>(row => RowSearch.Match<InvAdjustRow>(row, _search)));
        builder.AddComponentParameter(18, "Hover", true);
        builder.AddComponentParameter(19, "Striped", true);
        builder.AddComponentParameter(20, "Dense", true);
        builder.AddComponentParameter(21, "Loading", _loading);
        builder.AddComponentParameter(22, "RowsPerPage", 25);
        builder.AddComponentParameter(23, "ToolBarContent", (RenderFragment)RenderToolBar);
        builder.AddComponentParameter(29, "HeaderContent", (RenderFragment)RenderHeaderRow);
        // Each row becomes a fragment that emits its five cells through RenderRow, in the same
        // order as the header columns.
        builder.AddComponentParameter(45, "RowTemplate", (RenderFragment<InvAdjustRow>)(row => b => RenderRow(b, row)));
        builder.AddComponentParameter(66, "NoRecordsContent", (RenderFragment)RenderNoRecords);
        builder.AddComponentParameter(72, "PagerContent", (RenderFragment)RenderPager);
        // Stores the table instance so RenderPager can pass it to VuexyPager.
        builder.AddComponentReferenceCapture(75, reference => _table = (MudTable<InvAdjustRow>)reference);
        builder.CloseComponent();
    }

    private void RenderToolBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TableSearch>(24);
        builder.AddComponentParameter(25, "Value", _search);
        // Creating the callback with this as receiver makes the page re-render after the value
        // changes, which re-applies the filter.
        builder.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _search = value));
        builder.CloseComponent();

        builder.OpenComponent<MudSpacer>(28);
        builder.CloseComponent();
    }

    /// <summary>
    /// Column order here must match the cell order in RenderRow.
    /// </summary>
    private void RenderHeaderRow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(30);
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(b => b.AddContent(32, "الرقم")));
        builder.CloseComponent();

        builder.OpenComponent<MudTh>(33);
        builder.AddAttribute(34, "ChildContent", (RenderFragment)(b => b.AddContent(35, "التاريخ")));
        builder.CloseComponent();

        builder.OpenComponent<MudTh>(36);
        builder.AddAttribute(37, "ChildContent", (RenderFragment)(b => b.AddContent(38, "المستخدم")));
        builder.CloseComponent();

        builder.OpenComponent<MudTh>(39);
        builder.AddAttribute(40, "ChildContent", (RenderFragment)(b => b.AddContent(41, "القيمة")));
        builder.CloseComponent();

        builder.OpenComponent<MudTh>(42);
        builder.AddAttribute(43, "ChildContent", (RenderFragment)(b => b.AddContent(44, "ملاحظة")));
        builder.CloseComponent();
    }

    private void RenderRow(RenderTreeBuilder builder, InvAdjustRow row)
    {
        builder.OpenComponent<MudTd>(46);
        builder.AddAttribute(47, "ChildContent", (RenderFragment)(b => b.AddContent(48, row.Number)));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(50);
        // Dates are shown as year-month-day, independent of culture order.
        builder.AddAttribute(51, "ChildContent", (RenderFragment)(b => b.AddContent(52, row.Date.ToString("yyyy-MM-dd"))));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(54);
        builder.AddAttribute(55, "ChildContent", (RenderFragment)(b => b.AddContent(56, row.UserName)));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(58);
        // Keeps the formatted amount left-to-right and left-aligned regardless of the surrounding
        // text direction.
        builder.AddComponentParameter(59, "Style", "direction:ltr;text-align:left;");
        builder.AddAttribute(60, "ChildContent", (RenderFragment)(b => b.AddContent(61, Fmt.Money(row.TotalPrice))));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(63);
        builder.AddAttribute(64, "ChildContent", (RenderFragment)(b => b.AddContent(65, row.Note)));
        builder.CloseComponent();
    }

    private void RenderNoRecords(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(67);
        builder.AddComponentParameter(68, "Class", "pa-4");
        builder.AddComponentParameter(69, "Align", Align.Center);
        builder.AddAttribute(70, "ChildContent", (RenderFragment)(b => b.AddContent(71, "لا توجد تسويات")));
        builder.CloseComponent();
    }

    private void RenderPager(RenderTreeBuilder builder)
    {
        builder.OpenComponent<VuexyPager<InvAdjustRow>>(73);
        builder.AddComponentParameter(74, "Table", _table);
        builder.CloseComponent();
    }

    private void RenderNotAuthorized(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudAlert>(77);
        builder.AddComponentParameter(78, "Severity", Severity.Warning);
        builder.AddAttribute(79, "ChildContent", (RenderFragment)(b => b.AddContent(80, "ليست لديك صلاحية عرض التسويات.")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Setting _loading before the await lets the first render, which happens when the call yields,
    /// show the table's loading indicator. The call passes arguments 1 and 100 to ListAsync. Rows
    /// are replaced only when the result succeeds and carries a value. Otherwise the list stays
    /// empty and the snackbar shows the API's error text, or a fixed fallback message when that
    /// text is null.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        var res = await Api.ListAsync(1, 100);
        _loading = false;
        if (res.IsSuccess && res.Value is not null) _rows = res.Value;
        else Snackbar.Add(res.Error ?? "تعذّر التحميل", Severity.Error);
    }
}
