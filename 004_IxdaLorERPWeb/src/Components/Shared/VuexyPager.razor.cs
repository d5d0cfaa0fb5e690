/*
 * Draws a table footer from the state of a bound MudTable<T>, which it re-reads on every render: a
 * "from–to of total" label, a rows-per-page select, and a MudPagination. It keeps no paging state
 * of its own. The computed properties derive counts from the table's filtered item count,
 * RowsPerPage and zero-based CurrentPage. User choices go back to the table through NavigateTo and
 * SetRowsPerPage.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace IxdaLor.ERP.Web.Components.Shared;

/// <summary>
/// Midone/Vuexy-style footer pager: results-count label (RTL) on the start
/// side, "Per page" selector + numbered pagination on the end side. Bind it
/// to the owning MudTable via <see cref="Table"/>; it reads state off the
/// table's own Total/RowsPerPage/CurrentPage and drives the table through
/// its public navigation API.
/// </summary>
public class VuexyPager<T> : ComponentBase
{
    /// <summary>
    /// Required binding; the properties below fall back to defaults when it is null.
    /// </summary>
    [Parameter, EditorRequired] public MudTable<T> Table { get; set; } = default!;
    [Parameter] public int[] PageSizes { get; set; } = { 10, 25, 50, 100 };

    /// <summary>
    /// Uses the filtered count, so the label and page count reflect the rows left after the table's
    /// filter.
    /// </summary>
    private int Total => Table?.GetFilteredItemsCount() ?? 0;
    private int Size => Table?.RowsPerPage ?? 10;
    private int Page => Table?.CurrentPage ?? 0;
    /// <summary>
    /// Divides by 1 when Size is 0 and never returns fewer than 1 page. For example, Total 51 with
    /// Size 25 gives Ceiling(2.04) = 3, and Total 0 gives 1.
    /// </summary>
    private int PageCount => Math.Max(1, (int)Math.Ceiling(Total / (double)(Size == 0 ? 1 : Size)));
    /// <summary>
    /// Page is zero-based, so Page 1 with Size 25 gives From 26; an empty table gives 0.
    /// </summary>
    private int From => Total == 0 ? 0 : Page * Size + 1;
    /// <summary>
    /// Clamped to Total on the last page: Page 2, Size 25, Total 51 gives 51 rather than 75.
    /// </summary>
    private int To => Math.Min((Page + 1) * Size, Total);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "erp-pager");

        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", "erp-pager-info");
        if (Total > 0)
        {
            builder.AddMarkupContent(4, "عرض ");
            builder.AddContent(5, From);
            builder.AddMarkupContent(6, "–");
            builder.AddContent(7, To);
            builder.AddMarkupContent(8, " من ");
            // "N0" adds culture-specific digit grouping with no decimals.
            builder.AddContent(9, Total.ToString("N0"));
        }
        else
        {
            builder.AddMarkupContent(10, "لا نتائج");
        }
        builder.CloseElement();

        builder.OpenComponent<MudSpacer>(11);
        builder.CloseComponent();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "d-flex align-center gap-2 me-3");
        builder.OpenComponent<MudText>(14);
        builder.AddComponentParameter(15, "Typo", Typo.body2);
        builder.AddComponentParameter(16, "Color", Color.Secondary);
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(18, "عرض")));
        builder.CloseComponent();

        builder.OpenComponent<MudSelect<int>>(19);
        builder.AddComponentParameter(20, "Value", Size);
        builder.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<int>(this, OnSizeChanged));
        builder.AddComponentParameter(22, "Variant", Variant.Outlined);
        builder.AddComponentParameter(23, "Margin", Margin.Dense);
        builder.AddComponentParameter(24, "Dense", true);
        builder.AddComponentParameter(25, "Style", "width:84px;");
        builder.AddAttribute(26, "ChildContent", (RenderFragment)(items =>
        {
            // One select item per configured size; the sequence numbers repeat on each loop
            // iteration, and the diff matches the items by position.
            foreach (var n in PageSizes)
            {
                items.OpenComponent<MudSelectItem<int>>(27);
                items.AddComponentParameter(28, "Value", n);
                items.AddAttribute(29, "ChildContent", (RenderFragment)(text => text.AddContent(30, n)));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<MudPagination>(31);
        builder.AddComponentParameter(32, "Color", Color.Primary);
        builder.AddComponentParameter(33, "Variant", Variant.Filled);
        builder.AddComponentParameter(34, "Count", PageCount);
        // MudPagination counts pages from 1, so the zero-based table page is shifted up here and
        // shifted back down in OnPageChanged.
        builder.AddComponentParameter(35, "Selected", Page + 1);
        builder.AddComponentParameter(36, "SelectedChanged", EventCallback.Factory.Create<int>(this, OnPageChanged));
        builder.AddComponentParameter(37, "ShowFirstButton", true);
        builder.AddComponentParameter(38, "ShowLastButton", true);
        builder.AddComponentParameter(39, "BoundaryCount", 1);
        builder.AddComponentParameter(40, "MiddleCount", 3);
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Converts the pagination's 1-based selection back to the table's zero-based page index.
    /// </summary>
    private void OnPageChanged(int page) => Table.NavigateTo(page - 1);

    /// <summary>
    /// Passes the chosen size straight to the table; the next render reads it back through Size.
    /// </summary>
    private void OnSizeChanged(int size) => Table.SetRowsPerPage(size);
}
