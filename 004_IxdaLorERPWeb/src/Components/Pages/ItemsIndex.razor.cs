/*
 * Renders the items list page for the stock catalogue entirely in C# through a RenderTreeBuilder,
 * with a search box, a collapsible panel of advanced filters, and a server-paged MudTable. Filter
 * inputs only write to private fields. Nothing is queried until something calls ReloadServerData
 * on the captured table reference, which makes MudTable call LoadAsync, and LoadAsync builds an
 * ItemFilter from those fields. Create, edit and delete each go through a dialog and reload the
 * table on success. Every control sits behind an AuthorizeView policy, so a user without ViewItem
 * sees only a warning alert.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Items;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Items;

namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/items")]
public class ItemsIndex : ComponentBase
{
    /// <summary>
    /// SVG markup strings passed as the Icon, StartIcon, EndIcon and AdornmentIcon values of
    /// MudBlazor components; the markup is used as given.
    /// </summary>
    private const string PageIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20,2H4C3,2,2,2.9,2,4v3.01C2,7.73,2.43,8.35,3,8.7V20c0,1.1,1.1,2,2,2h14c0.9,0,2-0.9,2-2V8.7c0.57-0.35,1-0.97,1-1.69V4 C22,2.9,21,2,20,2z M15,14H9v-2h6V14z M20,7H4V4h16V7z\"/></g>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
    private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
    private const string TuneIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17v2h6v-2H3zM3 5v2h10V5H3zm10 16v-2h8v-2h-8v-2h-2v6h2zM7 9v2H3v2h4v2h2V9H7zm14 4v-2H11v2h10zm-6-4h2V7h4V5h-4V3h-2v6z\"/>";
    private const string ExpandLessIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 8l-6 6 1.41 1.41L12 10.83l4.59 4.58L18 14z\"/>";
    private const string ExpandMoreIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16.59 8.59L12 13.17 7.41 8.59 6 10l6 6 6-6z\"/>";
    private const string FilterIcon = "<g><path d=\"M0,0h24 M24,24H0\" fill=\"none\"/><path d=\"M4.25,5.61C6.27,8.2,10,13,10,13v6c0,0.55,0.45,1,1,1h2c0.55,0,1-0.45,1-1v-6c0,0,3.72-4.8,5.74-7.39 C20.25,4.95,19.78,4,18.95,4H5.04C4.21,4,3.74,4.95,4.25,5.61z\"/><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g>";
    private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";

    /// <summary>
    /// Injected services are assigned by the framework before the first render, so the null!
    /// initialisers only silence nullable warnings.
    /// </summary>
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private IItemApi ItemApi { get; set; } = null!;

    /// <summary>
    /// Set by the component reference capture in BuildTable. The filter callbacks, ClearAdvanced,
    /// OpenFormAsync and DeleteAsync all reload through it. Those handlers can only fire after a
    /// render that also rendered the table, because filters and table appear together under the
    /// same ViewItem check.
    /// </summary>
    private MudTable<ItemRow> _table = null!;
    /// <summary>
    /// Passed to the table's Loading attribute, so the progress bar reflects it only when the
    /// component re-renders.
    /// </summary>
    private bool _loading;
    /// <summary>
    /// Toggled by the advanced search button; it drives that button's variant and end icon as well
    /// as the MudCollapse Expanded state.
    /// </summary>
    private bool _advanced;

    /// <summary>
    /// Search text and the four advanced filter values are read only by LoadAsync when the table
    /// requests data; editing them alone triggers no query.
    /// </summary>
    private string? _search;
    private string? _categoryName;
    private string? _country;
    private string? _barcode;
    private int? _itemNumber;

    /// <summary>
    /// Counts only the four advanced filters, not the search box. Blank or whitespace text and an
    /// item number of zero or less do not count. Example: category "A", country "  ", item number
    /// 0, barcode "12" gives 1+0+0+1 = 2.
    /// </summary>
    private int _activeFilterCount =>
        (string.IsNullOrWhiteSpace(_categoryName) ? 0 : 1)
      + (string.IsNullOrWhiteSpace(_country) ? 0 : 1)
      + ((_itemNumber.HasValue && _itemNumber.Value > 0) ? 1 : 0)
      + (string.IsNullOrWhiteSpace(_barcode) ? 0 : 1);

    /// <summary>
    /// Sequence numbers in each builder are fixed literals, as Blazor's diffing needs; each nested
    /// RenderFragment restarts its own numbering at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(0, "الأصناف")));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(2);
        builder.AddAttribute(3, "Policy", "ViewItem");
        // The AuthenticationState argument is ignored; the page content is rendered only when the
        // ViewItem policy succeeds.
        builder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(_ => BuildPage));
        // Users failing ViewItem get this warning instead of the page, so no filters or table are
        // rendered and LoadAsync is never called.
        builder.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => b =>
        {
            b.OpenComponent<MudAlert>(0);
            b.AddAttribute(1, "Severity", Severity.Warning);
            b.AddAttribute(2, "ChildContent", (RenderFragment)(c => c.AddContent(0, "ليست لديك صلاحية عرض الأصناف.")));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildPage(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddAttribute(1, "Icon", PageIcon);
        builder.AddAttribute(2, "Title", "الأصناف");
        builder.AddAttribute(3, "Description", "إدارة أصناف المخزون — بحث، إضافة، تعديل");
        // The add button is nested in its own AuthorizeView under AddItem, so the header still
        // renders without it for users lacking that policy.
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<AuthorizeView>(0);
            b.AddAttribute(1, "Policy", "AddItem");
            b.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(_ => c =>
            {
                c.OpenComponent<MudButton>(0);
                c.AddAttribute(1, "Variant", Variant.Filled);
                c.AddAttribute(2, "Color", Color.Primary);
                c.AddAttribute(3, "StartIcon", AddIcon);
                // Using this as the receiver makes the component re-render after CreateAsync
                // completes.
                c.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateAsync));
                c.AddAttribute(5, "ChildContent", (RenderFragment)(d => d.AddContent(0, "إضافة صنف")));
                c.CloseComponent();
            }));
            b.CloseComponent();
        }));
        builder.CloseComponent();

        // Sequences 5 to 11 continue the outer numbering after the PageHeader block, which used 0
        // to 4.
        builder.OpenComponent<MudPaper>(5);
        builder.AddAttribute(6, "Elevation", 2);
        builder.AddAttribute(7, "Class", "pa-4 mb-3");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildFilters);
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(9);
        builder.AddAttribute(10, "Elevation", 2);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)BuildTable);
        builder.CloseComponent();
    }

    private void BuildFilters(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center flex-wrap gap-3");

        // With Immediate false and a 400 ms debounce, typing updates _search via ValueChanged, and
        // the reload runs once the input has been idle for the interval.
        builder.OpenComponent<MudTextField<string>>(2);
        builder.AddAttribute(3, "Placeholder", "بحث بالاسم أو الرقم أو الباركود...");
        builder.AddAttribute(4, "Variant", Variant.Outlined);
        builder.AddAttribute(5, "Margin", Margin.Dense);
        builder.AddAttribute(6, "Clearable", true);
        builder.AddAttribute(7, "Adornment", Adornment.Start);
        builder.AddAttribute(8, "AdornmentIcon", SearchIcon);
        builder.AddAttribute(9, "Immediate", false);
        builder.AddAttribute(10, "DebounceInterval", 400d);
        // The callback ignores the string it receives and reloads, so LoadAsync takes the search
        // text from _search.
        builder.AddAttribute(11, "OnDebounceIntervalElapsed",
            EventCallback.Factory.Create<string>(this, _ => _table.ReloadServerData()));
        // The clear button nulls the field explicitly before reloading, so the next query runs
        // without search text.
        builder.AddAttribute(12, "OnClearButtonClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                _search = null;
                await _table.ReloadServerData();
            }));
        builder.AddAttribute(13, "Style", "max-width:360px;");
        builder.AddAttribute(14, "Value", _search);
        builder.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _search = v));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(16);
        builder.AddAttribute(17, "Variant", _advanced ? Variant.Filled : Variant.Outlined);
        builder.AddAttribute(18, "Color", Color.Primary);
        builder.AddAttribute(19, "StartIcon", TuneIcon);
        builder.AddAttribute(20, "EndIcon", _advanced ? ExpandLessIcon : ExpandMoreIcon);
        // Only flips the flag; the re-render after the EventCallback updates the variant, the icon
        // and the collapse state.
        builder.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _advanced = !_advanced));
        builder.AddAttribute(22, "ChildContent", (RenderFragment)(b => b.AddContent(0, "بحث متقدم")));
        builder.CloseComponent();

        // The chip appears only while at least one advanced filter is active. It keeps fixed
        // sequence numbers 23 to 28 whether or not it renders, so diffing stays stable.
        if (_activeFilterCount > 0)
        {
            builder.OpenComponent<MudChip<string>>(23);
            builder.AddAttribute(24, "Size", (Size?)Size.Small);
            builder.AddAttribute(25, "Color", (Color?)Color.Primary);
            builder.AddAttribute(26, "Variant", (Variant?)Variant.Text);
            // Closing the chip clears all four advanced filters and reloads; the search text is
            // kept.
            builder.AddAttribute(27, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, ClearAdvanced));
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(b =>
            {
                b.AddContent(0, _activeFilterCount);
                b.AddContent(1, " فلتر نشط");
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudSpacer>(29);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<MudCollapse>(30);
        builder.AddAttribute(31, "Expanded", _advanced);
        builder.AddAttribute(32, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudDivider>(0);
            b.AddAttribute(1, "Class", "my-3");
            b.CloseComponent();

            b.OpenComponent<MudGrid>(2);
            b.AddAttribute(3, "Spacing", 3);
            b.AddAttribute(4, "ChildContent", (RenderFragment)(g =>
            {
                // Each TextFilter receives the field's current value at render time, plus a setter
                // lambda that writes the field back.
                g.AddContent(0, FilterItem("الفئة", TextFilter("اسم الفئة", _categoryName, v => _categoryName = v)));
                g.AddContent(1, FilterItem("بلد المنشأ", TextFilter("البلد", _country, v => _country = v)));
                g.AddContent(2, FilterItem("رقم الصنف", NumberFilter));
                g.AddContent(3, FilterItem("الباركود", TextFilter("قيمة الباركود", _barcode, v => _barcode = v)));
            }));
            b.CloseComponent();

            b.OpenElement(5, "div");
            b.AddAttribute(6, "class", "d-flex justify-end gap-2 mt-3");

            b.OpenComponent<MudButton>(7);
            b.AddAttribute(8, "Variant", Variant.Text);
            b.AddAttribute(9, "Color", Color.Default);
            // The clear button shares ClearAdvanced with the chip's close action.
            b.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearAdvanced));
            b.AddAttribute(11, "ChildContent", (RenderFragment)(c => c.AddContent(0, "مسح")));
            b.CloseComponent();

            b.OpenComponent<MudButton>(12);
            b.AddAttribute(13, "Variant", Variant.Filled);
            b.AddAttribute(14, "Color", Color.Primary);
            b.AddAttribute(15, "StartIcon", FilterIcon);
            // Edits in the advanced fields take effect only when this apply button, the debounced
            // search or another reload runs.
            b.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _table.ReloadServerData()));
            b.AddAttribute(17, "ChildContent", (RenderFragment)(c => c.AddContent(0, "تطبيق")));
            b.CloseComponent();

            b.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps a field in a labelled FormField inside a MudItem spanning 12, 6 or 3 grid columns at
    /// the xs, sm and md breakpoints, so the four filters stack, pair up, or share one row.
    /// </summary>
    private static RenderFragment FilterItem(string label, RenderFragment field) => builder =>
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddAttribute(1, "xs", 12);
        builder.AddAttribute(2, "sm", 6);
        builder.AddAttribute(3, "md", 3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<FormField>(0);
            b.AddAttribute(1, "Label", label);
            b.AddAttribute(2, "ChildContent", field);
            b.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Produces a fragment for a plain text input bound one way to value. The setValue callback
    /// must write the backing field, or the input would show the stale value on the next render.
    /// </summary>
    private RenderFragment TextFilter(string placeholder, string? value, Action<string?> setValue) => builder =>
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddAttribute(1, "Variant", Variant.Outlined);
        builder.AddAttribute(2, "Margin", Margin.Dense);
        builder.AddAttribute(3, "Placeholder", placeholder);
        builder.AddAttribute(4, "Value", value);
        builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, v => setValue(v)));
        builder.CloseComponent();
    };

    /// <summary>
    /// Min 0 keeps negative numbers out of the input; a value of 0 is still not counted as an
    /// active filter by _activeFilterCount.
    /// </summary>
    private void NumberFilter(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudNumericField<int?>>(0);
        builder.AddAttribute(1, "Variant", Variant.Outlined);
        builder.AddAttribute(2, "Margin", Margin.Dense);
        builder.AddAttribute(3, "Min", (int?)0);
        builder.AddAttribute(4, "HideSpinButtons", true);
        builder.AddAttribute(5, "Value", _itemNumber);
        builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<int?>(this, v => _itemNumber = v));
        builder.CloseComponent();
    }

    private void BuildTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTable<ItemRow>>(0);
        // MudTable calls LoadAsync with its current page state on its initial load and whenever
        // ReloadServerData is called.
        builder.AddAttribute(1, "ServerData",
            LoadAsync);
        builder.AddAttribute(2, "Hover", true);
        builder.AddAttribute(3, "Dense", true);
        builder.AddAttribute(4, "Striped", true);
        builder.AddAttribute(5, "Loading", _loading);
        builder.AddAttribute(6, "LoadingProgressColor", Color.Primary);
        // Sets the table's initial page size of 25; LoadAsync reads the current size from
        // TableState instead of using this constant.
        builder.AddAttribute(7, "RowsPerPage", 25);
        builder.AddAttribute(8, "HeaderContent", (RenderFragment)(b =>
        {
            b.AddContent(0, HeaderCell("الرقم", "width:110px;"));
            b.AddContent(1, HeaderCell("الاسم", null));
            b.AddContent(2, HeaderCell("الفئة", null));
            b.AddContent(3, HeaderCell("بلد المنشأ", null));
            b.AddContent(4, HeaderCell("التعرفة", null));
            b.AddContent(5, HeaderCell("إجراءات", "width:120px;text-align:center;"));
        }));
        builder.AddAttribute(9, "RowTemplate", (RenderFragment<ItemRow>)(row => b =>
        {
            // The item number cell is forced left-to-right in monospace while keeping right
            // alignment inside the surrounding layout.
            b.AddContent(0, DataCell("الرقم", "font-family:monospace;direction:ltr;text-align:right;", c => c.AddContent(0, row.Number)));
            b.AddContent(1, DataCell("الاسم", null, c => c.AddContent(0, row.Name)));
            b.AddContent(2, DataCell("الفئة", null, c => c.AddContent(0, row.CategoryName)));
            b.AddContent(3, DataCell("بلد المنشأ", null, c => c.AddContent(0, row.Country)));
            b.AddContent(4, DataCell("التعرفة", null, c => c.AddContent(0, row.Tariff)));

            b.OpenComponent<MudTd>(5);
            b.AddAttribute(6, "Style", "text-align:center;");
            b.AddAttribute(7, "ChildContent", (RenderFragment)(c =>
            {
                c.OpenComponent<AuthorizeView>(0);
                c.AddAttribute(1, "Policy", "EditItem");
                // Each action button is gated by its own policy, EditItem or DeleteItem, so a row
                // can show both buttons, one, or none.
                c.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(_ =>
                    ActionButton(EditIcon, Color.Primary, () => EditAsync(row.Id))));
                c.CloseComponent();

                c.OpenComponent<AuthorizeView>(3);
                c.AddAttribute(4, "Policy", "DeleteItem");
                c.AddAttribute(5, "ChildContent", (RenderFragment<AuthenticationState>)(_ =>
                    ActionButton(DeleteIcon, Color.Error, () => DeleteAsync(row))));
                c.CloseComponent();
            }));
            b.CloseComponent();
        }));
        builder.AddAttribute(10, "NoRecordsContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudText>(0);
            b.AddAttribute(1, "Class", "pa-6");
            b.AddAttribute(2, "Align", Align.Center);
            b.AddAttribute(3, "Color", Color.Secondary);
            b.AddAttribute(4, "ChildContent", (RenderFragment)(c => c.AddContent(0, "لا توجد أصناف مطابقة")));
            b.CloseComponent();
        }));
        builder.AddAttribute(11, "PagerContent", (RenderFragment)(b =>
        {
            // Passes the captured table into the custom pager. On the first render _table may not
            // be assigned yet, since the reference capture below runs after this fragment's
            // attributes are built.
            b.OpenComponent<VuexyPager<ItemRow>>(0);
            b.AddAttribute(1, "Table", _table);
            b.CloseComponent();
        }));
        // Captures the rendered MudTable instance into _table so that filters, dialogs and deletes
        // can trigger ReloadServerData.
        builder.AddComponentReferenceCapture(12, r => _table = (MudTable<ItemRow>)r);
        builder.CloseComponent();
    }

    /// <summary>
    /// Applies the Style attribute only when one is given, leaving MudTh's own default otherwise.
    /// </summary>
    private static RenderFragment HeaderCell(string title, string? style) => builder =>
    {
        builder.OpenComponent<MudTh>(0);
        if (style is not null)
            builder.AddAttribute(1, "Style", style);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(b => b.AddContent(0, title)));
        builder.CloseComponent();
    };

    private static RenderFragment DataCell(string label, string? style, RenderFragment content) => builder =>
    {
        builder.OpenComponent<MudTd>(0);
        builder.AddAttribute(1, "DataLabel", label);
        if (style is not null)
            builder.AddAttribute(2, "Style", style);
        builder.AddAttribute(3, "ChildContent", content);
        builder.CloseComponent();
    };

    /// <summary>
    /// Wraps an async action in an EventCallback with this component as receiver, so the page
    /// re-renders after the action finishes.
    /// </summary>
    private RenderFragment ActionButton(string icon, Color color, Func<Task> onClick) => builder =>
    {
        builder.OpenComponent<MudIconButton>(0);
        builder.AddAttribute(1, "Icon", icon);
        builder.AddAttribute(2, "Size", Size.Small);
        builder.AddAttribute(3, "Color", color);
        builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.CloseComponent();
    };

    /// <summary>
    /// Builds the query from the current field values each time the table asks for data. MudTable
    /// pages are zero-based while the API expects one-based pages: state.Page 0 becomes CurrentPage
    /// 1, and state.Page 2 becomes 3.
    /// </summary>
    private async Task<TableData<ItemRow>> LoadAsync(TableState state, CancellationToken ct)
    {
        _loading = true;

        var filter = new ItemFilter
        {
            Search = _search,
            CategoryName = _categoryName,
            Country = _country,
            Barcode = _barcode,
            ItemNumber = _itemNumber,
            CurrentPage = state.Page + 1,
            PageSize = state.PageSize
        };

        // Passes the table's cancellation token to the API call.
        var result = await ItemApi.GetAllAsync(filter, ct);
        _loading = false;

        // A failed result or a missing value shows the API error, or a fallback message, in a
        // snackbar. Returning empty data with TotalItems 0 makes the table show NoRecordsContent
        // and leaves no pages.
        if (!result.IsSuccess || result.Value is null)
        {
            Snackbar.Add(result.Error ?? "تعذّر تحميل الأصناف", Severity.Error);
            return new TableData<ItemRow> { Items = Array.Empty<ItemRow>(), TotalItems = 0 };
        }

        // Total feeds the pager, so it should count every matching item, not just those on this
        // page.
        return new TableData<ItemRow>
        {
            Items = result.Value.Items,
            TotalItems = result.Value.Total
        };
    }

    /// <summary>
    /// Resets only the four advanced filters, which brings _activeFilterCount back to zero. The
    /// reload is needed because clearing the fields alone does not refresh the rows.
    /// </summary>
    private async Task ClearAdvanced()
    {
        _categoryName = _country = _barcode = null;
        _itemNumber = null;
        await _table.ReloadServerData();
    }

    private async Task CreateAsync() => await OpenFormAsync(null);

    private async Task EditAsync(Guid id) => await OpenFormAsync(id);

    /// <summary>
    /// A null id opens the dialog in create mode with the add title; a non-null id opens it in edit
    /// mode for that item, passed as the ItemId parameter.
    /// </summary>
    private async Task OpenFormAsync(Guid? id)
    {
        var parameters = new DialogParameters<ItemFormDialog>();
        parameters.Add(x => x.ItemId, id);

        var dialog = await DialogService.ShowAsync<ItemFormDialog>(
            id is null ? "إضافة صنف" : "تعديل صنف", parameters,
            DialogPresets.Medium);

        // Waits until the dialog closes. The table reloads only when the result exists and was not
        // cancelled, so dismissing the form does not trigger a fetch.
        var result = await dialog.Result;
        if (result is not null && !result.Canceled)
            await _table.ReloadServerData();
    }

    private async Task DeleteAsync(ItemRow row)
    {
        // ShowMessageBoxAsync returns a nullable bool, where true means the yes button was
        // pressed.
        var confirm = await DialogService.ShowMessageBoxAsync(new MessageBoxOptions
        {
            Title = "تأكيد الحذف",
            Message = $"هل تريد حذف الصنف \"{row.Name}\"؟",
            YesText = "حذف",
            CancelText = "إلغاء"
        });
        // The check against true treats both false (cancel) and null (dismissed) as no, so the
        // delete request is never sent without an explicit confirmation.
        if (confirm != true) return;

        // Deletes by the row's Id; the row's Name is used only in the confirmation text.
        var result = await ItemApi.DeleteAsync(row.Id);
        if (result.IsSuccess)
        {
            Snackbar.Add("تم حذف الصنف", Severity.Success);
            // On success the table reloads so the removed row disappears and the totals update.
            await _table.ReloadServerData();
        }
        else
        {
            // On failure the table is not reloaded, and the API error, or a fallback message, is
            // shown.
            Snackbar.Add(result.Error ?? "تعذّر حذف الصنف", Severity.Error);
        }
    }
}
