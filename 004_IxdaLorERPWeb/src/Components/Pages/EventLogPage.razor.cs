/*
 * Builds the event-log page directly into the render tree. The page shows whole-store statistics
 * as chips, a date range filter, and a MudTable whose rows come from the server one page at a
 * time. OnInitializedAsync reads the stats once. Those stats feed both the chips and the choices
 * of the two type lists. Each table load passes through LoadAsync, which copies the table's page
 * state into the shared _filter before calling the Api. Every filter change updates _filter first
 * and then goes through ReloadAsync. Clicking a row opens a dialog for that row.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Admin;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Admin;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Admin;

namespace IxdaLor.ERP.Web.Components.Pages;

/// <summary>
/// سجل الأحداث: عدّادات المخزن (الإجمالي، أول وآخر حدث، العدد لكل نوع كيان) والأحداث المخزنة
/// صفحةً صفحة من الخادم، بالبحث ونوع الكيان ونوع الحدث والفترة؛ يفتح الصف تفاصيل الحدث.
/// </summary>
[Route("/event-log")]
public class EventLogPage : ComponentBase
{
    private const string Title = "سجل الأحداث";
    /// <summary>
    /// Shared by the first and last event chips and by the table's date cells, so both show the
    /// same 24-hour form.
    /// </summary>
    private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private IEventStoreApi Api { get; set; } = null!;

    /// <summary>
    /// Replaced only when the stats call returns a value; otherwise the instance built here stays
    /// and feeds both the chips and the toolbar lists.
    /// </summary>
    private EventStoreStats _stats = new();
    /// <summary>
    /// Starts on the range the date filter shows (1 January to the end of today); the table's
    /// state fills its page and page size on each load.
    /// </summary>
    private readonly EventStoreFilter _filter = new() { From = new DateTime(DateTime.Now.Year, 1, 1), To = DateTime.Now.Date.AddDays(1).AddTicks(-1) };
    /// <summary>
    /// Assigned by the reference capture in RenderTable; ReloadAsync and the pager both read it, so
    /// they depend on the table having been rendered.
    /// </summary>
    private MudTable<EventStoreRow> _table = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, Title)));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(3);
        builder.AddComponentParameter(4, "Policy", "ViewEventSourcingSetting");
        // The authentication state is ignored; the whole page body, including the table and its
        // first server load, is built only when the policy is met.
        builder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderAuthorized));
        builder.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => b =>
        {
            b.OpenComponent<MudAlert>(0);
            b.AddComponentParameter(1, "Severity", Severity.Warning);
            b.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(3, "ليست لديك صلاحية عرض سجل الأحداث.")));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder b)
    {
        b.OpenComponent<PageHeader>(0);
        b.AddComponentParameter(1, "Icon", Icons.Material.Filled.History);
        b.AddComponentParameter(2, "Title", Title);
        b.AddComponentParameter(3, "Description", "الأحداث المخزنة لكل تغيير — انقر حدثاً لعرض محتواه");
        b.CloseComponent();

        b.OpenComponent<MudPaper>(4);
        b.AddComponentParameter(5, "Elevation", 1);
        b.AddComponentParameter(6, "Class", "pa-3 mb-4 d-flex align-center gap-2 flex-wrap");
        // The chips come from RenderStats, so they reflect whatever _stats holds at each render.
        b.AddAttribute(7, "ChildContent", (RenderFragment)RenderStats);
        b.CloseComponent();

        b.OpenComponent<DateRangeFilter>(8);
        b.AddComponentParameter(9, "OnApply", EventCallback.Factory.Create<(DateTime, DateTime)>(this, OnRangeApplied));
        b.CloseComponent();

        b.OpenComponent<MudPaper>(10);
        b.AddComponentParameter(11, "Elevation", 2);
        b.AddAttribute(12, "ChildContent", (RenderFragment)RenderTable);
        b.CloseComponent();
    }

    private void RenderStats(RenderTreeBuilder b)
    {
        // N0 gives group separators and no decimals, so 12345 appears as 12,345 under an English
        // culture.
        Chip(b, $"إجمالي الأحداث: {_stats.Total:N0}", Color.Primary);
        // A null first or last time, as with an empty store, shows as a dash instead.
        Chip(b, $"أول حدث: {_stats.FirstAt?.ToString(DateFormat) ?? "—"}", Color.Default);
        Chip(b, $"آخر حدث: {_stats.LastAt?.ToString(DateFormat) ?? "—"}", Color.Default);
        // One chip per aggregate type, in the order the stats return them.
        foreach (var type in _stats.AggregateTypes)
            Chip(b, $"{type.AggregateType}: {type.Count:N0}", Color.Info);
    }

    /// <summary>
    /// Variant and color are passed as nullable enums, the type these chip parameters take here.
    /// </summary>
    private static void Chip(RenderTreeBuilder b, string text, Color color)
    {
        b.OpenComponent<MudChip<string>>(0);
        b.AddComponentParameter(1, "Variant", (Variant?)Variant.Outlined);
        b.AddComponentParameter(2, "Color", (Color?)color);
        b.AddAttribute(3, "ChildContent", (RenderFragment)(t => t.AddContent(4, text)));
        b.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder b)
    {
        b.OpenComponent<MudTable<EventStoreRow>>(0);
        // Setting ServerData rather than Items makes the table call LoadAsync with its state and a
        // cancellation token for every page change and reload.
        b.AddComponentParameter(1, "ServerData", new Func<TableState, CancellationToken, Task<TableData<EventStoreRow>>>(LoadAsync));
        b.AddComponentParameter(2, "Hover", true);
        b.AddComponentParameter(3, "Dense", true);
        b.AddComponentParameter(4, "Striped", true);
        // This is the starting page size that LoadAsync forwards to the Api through
        // state.PageSize.
        b.AddComponentParameter(5, "RowsPerPage", 25);
        b.AddComponentParameter(6, "RowStyle", "cursor:pointer;");
        // The clicked row is handed straight to OpenAsync; the click does not reload the table.
        b.AddComponentParameter(7, "OnRowClick", EventCallback.Factory.Create<TableRowClickEventArgs<EventStoreRow>>(this, e => OpenAsync(e.Item!)));
        b.AddAttribute(8, "ToolBarContent", (RenderFragment)RenderToolBar);
        b.AddAttribute(9, "HeaderContent", (RenderFragment)(h =>
        {
            // The header order must match the five Cell calls in RowTemplate, or the columns
            // shift.
            foreach (var title in new[] { "التاريخ والوقت", "نوع الكيان", "نوع الحدث", "رقم التسلسل", "معرّف الكيان" })
            {
                h.OpenComponent<MudTh>(0);
                h.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(2, title)));
                h.CloseComponent();
            }
        }));
        // Each value is turned into text here, so Cell only ever receives strings.
        b.AddAttribute(10, "RowTemplate", (RenderFragment<EventStoreRow>)(row => r =>
        {
            Cell(r, row.CreatedAt.ToString(DateFormat));
            Cell(r, row.AggregateType);
            Cell(r, row.EventType);
            Cell(r, row.SequenceNumber.ToString());
            Cell(r, row.AggregateId.ToString());
        }));
        b.AddAttribute(11, "NoRecordsContent", (RenderFragment)(n =>
        {
            n.OpenComponent<MudText>(0);
            n.AddComponentParameter(1, "Class", "pa-4");
            n.AddComponentParameter(2, "Align", Align.Center);
            n.AddAttribute(3, "ChildContent", (RenderFragment)(t => t.AddContent(4, "لا توجد أحداث")));
            n.CloseComponent();
        }));
        b.AddAttribute(12, "PagerContent", (RenderFragment)(p =>
        {
            p.OpenComponent<VuexyPager<EventStoreRow>>(0);
            // The pager works through the table reference captured below, not through its own
            // state.
            p.AddComponentParameter(1, "Table", _table);
            p.CloseComponent();
        }));
        // The capture is what gives _table its value; without it, ReloadAsync and the pager would
        // have no table to work with.
        b.AddComponentReferenceCapture(13, table => _table = (MudTable<EventStoreRow>)table);
        b.CloseComponent();
    }

    private static void Cell(RenderTreeBuilder b, string text)
    {
        b.OpenComponent<MudTd>(0);
        b.AddAttribute(1, "ChildContent", (RenderFragment)(c => c.AddContent(2, text)));
        b.CloseComponent();
    }

    /// <summary>
    /// The search box and the two type lists; each change goes back to the server from the first
    /// page. The lists offer what the stats found, with an empty choice for all.
    /// </summary>
    private void RenderToolBar(RenderTreeBuilder b)
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "d-flex align-end gap-3 flex-wrap");
        b.OpenComponent<TableSearch>(2);
        b.AddComponentParameter(3, "Value", _filter.Search);
        // Search goes through ReloadAsync so that _filter.Search is updated before the table asks
        // for data again.
        b.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, v => ReloadAsync(() => _filter.Search = v)));
        b.CloseComponent();
        // Entity types come from the names inside the stats' per-type counts, and event types come
        // from the stats' plain string list.
        b.AddContent(5, TypeSelect("نوع الكيان", _filter.AggregateType, _stats.AggregateTypes.Select(t => t.AggregateType), v => _filter.AggregateType = v));
        b.AddContent(6, TypeSelect("نوع الحدث", _filter.EventType, _stats.EventTypes, v => _filter.EventType = v));
        b.CloseElement();
    }

    /// <summary>
    /// A null value is shown as the empty string, which selects the all item. Choosing all passes
    /// the empty string back through setValue, so from then on the filter holds an empty string
    /// instead of null.
    /// </summary>
    private RenderFragment TypeSelect(string label, string? value, IEnumerable<string> types, Action<string?> setValue) => b =>
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "style", "min-width:200px;");
        b.OpenComponent<FormField>(2);
        b.AddComponentParameter(3, "Label", label);
        b.AddAttribute(4, "ChildContent", (RenderFragment)(s =>
        {
            s.OpenComponent<MudSelect<string>>(0);
            s.AddComponentParameter(1, "Variant", Variant.Outlined);
            s.AddComponentParameter(2, "Margin", Margin.Dense);
            s.AddComponentParameter(3, "Value", value ?? string.Empty);
            s.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, v => ReloadAsync(() => setValue(v))));
            s.AddAttribute(5, "ChildContent", (RenderFragment)(items =>
            {
                // The empty string is always placed first, so all is the top choice. A duplicate
                // name in types would produce two items with the same value.
                foreach (var type in types.Prepend(string.Empty))
                {
                    items.OpenComponent<MudSelectItem<string>>(6);
                    items.AddComponentParameter(7, "Value", type);
                    items.AddAttribute(8, "ChildContent", (RenderFragment)(t => t.AddContent(9, type.Length == 0 ? "الكل" : type)));
                    items.CloseComponent();
                }
            }));
            s.CloseComponent();
        }));
        b.CloseComponent();
        b.CloseElement();
    };

    /// <summary>
    /// Stats take no filter and are loaded only once, so the chips keep describing the whole store
    /// whatever filters are applied.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var r = await Api.StatsAsync();
        if (r.IsSuccess && r.Value is not null) _stats = r.Value;
        else Snackbar.Add(r.Error ?? "تعذّر تحميل الإحصاءات", Severity.Error);
    }

    /// <summary>
    /// MudTable's page is zero-based and the Api's one-based.
    /// </summary>
    private async Task<TableData<EventStoreRow>> LoadAsync(TableState state, CancellationToken ct)
    {
        _filter.Page = state.Page + 1;
        // Page size comes from the table state, so it is 25 unless the pager changes it. Example:
        // the table's third page (index 2) is sent as Page 3.
        _filter.PageSize = state.PageSize;
        // Passing ct lets the table abandon a request that a newer load has replaced.
        var r = await Api.BrowseAsync(_filter, ct);
        if (r.IsSuccess && r.Value is not null)
            return new TableData<EventStoreRow> { Items = r.Value.Items, TotalItems = r.Value.Total };
        // The table cancels a load that a newer one replaces (the client reports it as a timeout);
        // only a load still wanted reports its failure.
        if (!ct.IsCancellationRequested) Snackbar.Add(r.Error ?? "تعذّر التحميل", Severity.Error);
        // A failed load returns an empty page, so the table shows its no-records text instead of
        // keeping the old rows.
        return new TableData<EventStoreRow> { Items = [], TotalItems = 0 };
    }

    /// <summary>
    /// A changed filter is read from its first page.
    /// </summary>
    private async Task ReloadAsync(Action change)
    {
        // The change runs first so that the load triggered below reads the updated filter.
        change();
        _table.NavigateTo(0);
        await _table.ReloadServerData();
    }

    /// <summary>
    /// The range runs to the end of its last day, as the events carry their time.
    /// </summary>
    private Task OnRangeApplied((DateTime From, DateTime To) range)
        => ReloadAsync(() => (_filter.From, _filter.To) = (range.From.Date, range.To.Date.AddDays(1).AddTicks(-1)));

    /// <summary>
    /// The dialog gets the row itself as its Event parameter. Its result is not awaited, so closing
    /// the dialog does not reload anything.
    /// </summary>
    private async Task OpenAsync(EventStoreRow row)
    {
        var parameters = new DialogParameters<EventDetailDialog> { { d => d.Event, row } };
        await DialogService.ShowAsync<EventDetailDialog>("تفاصيل الحدث", parameters, DialogPresets.Medium);
    }
}
