/*
 * Shows a searchable, paged table of manufacturing operations behind a permission check, built
 * directly with RenderTreeBuilder calls instead of Razor markup. OnInitializedAsync loads the rows
 * once through the injected API and reports any failure in a snackbar, leaving the list empty.
 * BuildRenderTree wraps the page in an AuthorizeView, and its authorized branch renders a header,
 * a create button gated by a second policy, and the table. Each row has a button that opens a
 * details dialog for that row's Id. The fields _search and _table are read by the rendering
 * closures on every render, so changing them and re-rendering is how the table updates.
 */
using MudBlazor;

using IxdaLor.ERP.Web.Components.Operations;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Operations;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace IxdaLor.ERP.Web.Components.Pages;

/// <summary>عمليات التصنيع — قائمة مع بحث وتفاصيل كل عملية.</summary>
[Route("/manufacturing")]
public class ManufacturingPage : ComponentBase
{
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private IManufacturingApi Api { get; set; } = default!;

    /// <summary>
    /// Starts empty so the table can render before loading finishes. It is replaced only when the
    /// API returns a successful, non-null list.
    /// </summary>
    private List<ManufacturingRow> _rows = new();
    /// <summary>
    /// Written by the toolbar's ValueChanged callback and read by the table's Filter delegate, so
    /// typing re-filters the rows already loaded without another API call.
    /// </summary>
    private string? _search;
    /// <summary>
    /// Set by the reference capture at the end of RenderTable. It is null on the first render, so
    /// the pager receives the table instance only from the next render onward.
    /// </summary>
    private MudTable<ManufacturingRow>? _table;
    private bool _loading;

    protected override async Task OnInitializedAsync()
    {
        // The await below yields, so the framework renders once with Loading true before the list
        // arrives. A second render follows after the method completes.
        _loading = true;
        var res = await Api.ListAsync();
        _loading = false;

        // Success alone is not enough. A successful result with a null Value falls to the else
        // branch, which shows the fallback text when Error is null.
        if (res.IsSuccess && res.Value is not null) _rows = res.Value;
        else Snackbar.Add(res.Error ?? "تعذّر التحميل", Severity.Error);
    }

    /// <summary>
    /// Each RenderFragment lambda gets its own builder, so its sequence numbers only need to be
    /// fixed and increasing within that lambda. Reusing a number across fragments is harmless.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "عمليات التصنيع")));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(3);
        builder.AddComponentParameter(4, "Policy", "ViewManufacturing");
        // The authentication state is ignored. RenderAuthorized is returned as the fragment
        // itself.
        builder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderAuthorized));
        builder.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => alert =>
        {
            alert.OpenComponent<MudAlert>(7);
            alert.AddComponentParameter(8, "Severity", Severity.Warning);
            alert.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(10, "ليست لديك صلاحية عرض عمليات التصنيع.")));
            alert.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,10v12H2V10l7-3v2l5-2l0,0l0,3H22z M17.2,8.5L18,2h3l0.8,6.5H17.2z M11,18h2v-4h-2V18z M7,18h2v-4H7V18z M17,14h-2v4h2 V14z\"/></g>");
        builder.AddComponentParameter(2, "Title", "عمليات التصنيع");
        builder.AddComponentParameter(3, "Description", "تحويل مواد خام إلى منتجات نهائية");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(header =>
        {
            // A second AuthorizeView with a different policy means users who may view but not add
            // still see the page without the button. With no NotAuthorized content, nothing takes
            // its place.
            header.OpenComponent<AuthorizeView>(5);
            header.AddComponentParameter(6, "Policy", "AddManufacturing");
            header.AddAttribute(7, "ChildContent", (RenderFragment<AuthenticationState>)(_ => button =>
            {
                button.OpenComponent<MudButton>(8);
                button.AddComponentParameter(9, "Variant", Variant.Filled);
                button.AddComponentParameter(10, "Color", Color.Primary);
                button.AddComponentParameter(11, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                button.AddComponentParameter(12, "Href", "/manufacturing/new");
                button.AddAttribute(13, "ChildContent", (RenderFragment)(text => text.AddContent(14, "عملية جديدة")));
                button.CloseComponent();
            }));
            header.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(15);
        builder.AddComponentParameter(16, "Elevation", 2);
        builder.AddAttribute(17, "ChildContent", (RenderFragment)RenderTable);
        builder.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTable<ManufacturingRow>>(0);
        builder.AddComponentParameter(1, "Items", _rows);
        // The closure reads _search when the table calls it, not when it is created, so a changed
        // search takes effect on the next render.
        builder.AddComponentParameter(2, "Filter", new Func<ManufacturingRow, bool>(row => RowSearch.Match(row, _search)));
        builder.AddComponentParameter(3, "Hover", true);
        builder.AddComponentParameter(4, "Dense", true);
        builder.AddComponentParameter(5, "Striped", true);
        builder.AddComponentParameter(6, "Loading", _loading);
        builder.AddComponentParameter(7, "RowsPerPage", 25);
        builder.AddAttribute(8, "ToolBarContent", (RenderFragment)(toolbar =>
        {
            toolbar.OpenComponent<TableSearch>(9);
            toolbar.AddComponentParameter(10, "Value", _search);
            // Because the callback is created with this page as receiver, the page re-renders
            // after the assignment, which re-runs the filter.
            toolbar.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _search = value));
            toolbar.CloseComponent();
            toolbar.OpenComponent<MudSpacer>(12);
            toolbar.CloseComponent();
        }));
        builder.AddAttribute(13, "HeaderContent", (RenderFragment)(header =>
        {
            AddHeader(header, 14, "الرقم");
            AddHeader(header, 15, "التاريخ");
            AddHeader(header, 16, "المخزن");
            AddHeader(header, 17, "مواد خام");
            AddHeader(header, 18, "منتجات");
            AddHeader(header, 19, "المستخدم");
            AddHeader(header, 20, "الحالة");
            AddHeader(header, 21, "تفاصيل", "width:64px;text-align:center;");
        }));
        // Each row's cells are built by RenderRow, which must emit MudTd components in header
        // order to keep columns aligned.
        builder.AddAttribute(22, "RowTemplate", (RenderFragment<ManufacturingRow>)(row => cells => RenderRow(cells, row)));
        builder.AddAttribute(23, "NoRecordsContent", (RenderFragment)(empty =>
        {
            empty.OpenComponent<MudText>(24);
            empty.AddComponentParameter(25, "Class", "pa-4");
            empty.AddComponentParameter(26, "Align", Align.Center);
            empty.AddAttribute(27, "ChildContent", (RenderFragment)(text => text.AddContent(28, "لا عمليات تصنيع")));
            empty.CloseComponent();
        }));
        builder.AddAttribute(29, "PagerContent", (RenderFragment)(pager =>
        {
            pager.OpenComponent<VuexyPager<ManufacturingRow>>(30);
            pager.AddComponentParameter(31, "Table", _table);
            pager.CloseComponent();
        }));
        // The capture runs after the table is attached, which is why _table lags one render
        // behind.
        builder.AddComponentReferenceCapture(32, table => _table = (MudTable<ManufacturingRow>)table);
        builder.CloseComponent();
    }

    private void RenderRow(RenderTreeBuilder builder, ManufacturingRow row)
    {
        AddCell(builder, 0, row.Number);
        // The date is formatted as year-month-day text before it reaches AddCell.
        AddCell(builder, 1, row.Date.ToString("yyyy-MM-dd"));
        AddCell(builder, 2, row.InventoryName);
        AddCell(builder, 3, row.RawMaterialsCount);
        AddCell(builder, 4, row.FinishedProductsCount);
        AddCell(builder, 5, row.UserName);

        builder.OpenComponent<MudTd>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<MudChip<string>>(8);
            cell.AddComponentParameter(9, "Size", (Size?)Size.Small);
            cell.AddComponentParameter(10, "Variant", (Variant?)Variant.Text);
            // Codes 2, 3 and 4 get distinct colors; every other code gets Default.
            cell.AddComponentParameter(11, "Color", (Color?)StatusColor(row.Status));
            // A status name supplied with the row wins. The local mapping is used only when
            // StatusName is null.
            cell.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, row.StatusName ?? StatusName(row.Status))));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(14);
        builder.AddComponentParameter(15, "Style", "text-align:center;");
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<MudIconButton>(17);
            cell.AddComponentParameter(18, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4.5C7 4.5 2.73 7.61 1 12c1.73 4.39 6 7.5 11 7.5s9.27-3.11 11-7.5c-1.73-4.39-6-7.5-11-7.5zM12 17c-2.76 0-5-2.24-5-5s2.24-5 5-5 5 2.24 5 5-2.24 5-5 5zm0-8c-1.66 0-3 1.34-3 3s1.34 3 3 3 3-1.34 3-3-1.34-3-3-3z\"/>");
            cell.AddComponentParameter(19, "Size", Size.Small);
            cell.AddComponentParameter(20, "Color", Color.Primary);
            // The lambda captures this row, so each button opens the dialog for its own record.
            cell.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowDetailsAsync(row)));
            cell.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private static void AddHeader(RenderTreeBuilder builder, int sequence, string text, string? style = null)
    {
        // The region gives each call its own sequence space, so the fixed inner numbers 0 to 3 can
        // repeat across calls while the outer sequence distinguishes them.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTh>(0);
        // Only the details column passes a style. The other headers add no Style parameter.
        if (style is not null) builder.AddComponentParameter(1, "Style", style);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(th => th.AddContent(3, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void AddCell(RenderTreeBuilder builder, int sequence, object? value)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTd>(0);
        // The value is rendered as content whatever its type, so numbers and strings share this
        // helper.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(td => td.AddContent(2, value)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private async Task ShowDetailsAsync(ManufacturingRow row)
    {
        // Only the row's Id is passed. The dialog is expected to load its own details from that
        // key.
        var parameters = new DialogParameters<ManufacturingDetailsDialog>
        {
            { d => d.Id, row.Id }
        };

        // The title includes the operation number. The dialog's result is awaited but not read, so
        // closing it changes nothing on this page.
        await DialogService.ShowAsync<ManufacturingDetailsDialog>(
            $"عملية رقم {row.Number}",
            parameters,
            new DialogOptions { MaxWidth = MaxWidth.Medium, FullWidth = true, CloseOnEscapeKey = true });
    }

    /// <summary>
    /// Codes 1 to 4 map to names, and any other code shows a dash.
    /// </summary>
    private static string StatusName(int status) => status switch
    {
        1 => "مسودة",
        2 => "قيد التنفيذ",
        3 => "مكتملة",
        4 => "ملغاة",
        _ => "—"
    };

    /// <summary>
    /// Code 1 falls into the default arm with unknown codes, so it shares their Default color.
    /// </summary>
    private static Color StatusColor(int status) => status switch
    {
        3 => Color.Success,
        4 => Color.Error,
        2 => Color.Info,
        _ => Color.Default
    };
}
