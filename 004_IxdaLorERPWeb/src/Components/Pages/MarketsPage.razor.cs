/*
 * Renders the markets list page as a hand-built render tree: a page title, then, only for users
 * who pass the ViewMarket policy, a header and a server-paged MudTable. Otherwise it shows a
 * warning alert. The table pulls each page through LoadAsync, which sends the search text held in
 * _search to IMarketApi. Add, edit and delete each go through a dialog or a confirmation box and
 * reload the table afterwards. The captured _table reference is shared by the pager, the search
 * box and all three actions, and every API failure is reported through the Snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Operations;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Services.Operations;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/markets")]
public class MarketsPage : ComponentBase
{
    /// <summary>
    /// Inline SVG markup that RenderContent passes to PageHeader's Icon parameter; nothing else in
    /// this class reads it.
    /// </summary>
    private const string StorefrontIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g/><g><path d=\"M21.9,8.89l-1.05-4.37c-0.22-0.9-1-1.52-1.910-1.52H5.05C4.15,3,3.36,3.63,3.15,4.52L2.1,8.89 c-0.24,1.02-0.02,2.06,0.62,2.88C2.8,11.88,2.91,11.96,3,12.06V19c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2v-6.94 c0.09-0.09,0.2-0.18,0.28-0.28C21.92,10.96,22.15,9.91,21.9,8.89z M18.91,4.99l1.05,4.37c0.1,0.42,0.01,0.84-0.25,1.17 C19.57,10.71,19.27,11,18.77,11c-0.61,0-1.14-0.49-1.21-1.14L16.98,5L18.91,4.99z M13,5h1.96l0.54,4.52 c0.05,0.39-0.07,0.78-0.33,1.07C14.95,10.85,14.63,11,14.22,11C13.55,11,13,10.41,13,9.69V5z M8.49,9.52L9.04,5H11v4.69 C11,10.41,10.45,11,9.71,11c-0.34,0-0.65-0.15-0.89-0.41C8.57,10.3,8.45,9.91,8.49,9.52z M4.04,9.36L5.05,5h1.97L6.44,9.86 C6.36,10.51,5.84,11,5.230,11c-0.49,0-0.8-0.29-0.93-0.47C4.03,10.21,3.94,9.78,4.04,9.36z M5,19v-6.03C5.08,12.98,5.15,13,5.23,13 c0.87,0,1.66-0.36,2.24-0.95c0.6,0.6,1.4,0.95,2.31,0.95c0.87,0,1.65-0.36,2.23-0.93c0.59,0.57,1.39,0.93,2.29,0.93 c0.84,0,1.64-0.35,2.24-0.95c0.58,0.59,1.37,0.95,2.24,0.95c0.08,0,0.15-0.02,0.23-0.03V19H5z\"/></g></g>";

    /// <summary>
    /// One static options instance is shared by the add and edit dialogs: extra-large, full width,
    /// and closable with Escape.
    /// </summary>
    private static readonly DialogOptions _dialogOptions = new() { MaxWidth = MaxWidth.ExtraLarge, FullWidth = true, CloseOnEscapeKey = true };

    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private IMarketApi Api { get; set; } = default!;

    /// <summary>
    /// Assigned by the reference capture in RenderTable when the table instance is created. Every
    /// ReloadServerData call and the pager depend on it, so the table must have rendered before any
    /// toolbar or row action fires.
    /// </summary>
    private MudTable<MarketRow> _table = null!;
    /// <summary>
    /// Two-way bound to the toolbar search field and read by LoadAsync on every page request. The
    /// clear button resets it to null.
    /// </summary>
    private string? _search;
    /// <summary>
    /// Passed to the table's Loading parameter; LoadAsync sets it to true before the API call and
    /// back to false after it.
    /// </summary>
    private bool _loading;

    /// <summary>
    /// Sequence numbers are fixed literals per call site so the renderer's diff matches frames
    /// between renders. Inside each nested lambda they start again at 0 because every fragment gets
    /// its own builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(0, "الأسواق")));
        builder.CloseComponent();
        builder.OpenComponent<AuthorizeView>(2);
        builder.AddComponentParameter(3, "Policy", "ViewMarket");
        // The AuthenticationState argument is ignored; authorized users simply get RenderContent.
        builder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderContent));
        builder.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => b =>
        {
            b.OpenComponent<MudAlert>(0);
            b.AddComponentParameter(1, "Severity", Severity.Warning);
            b.AddAttribute(2, "ChildContent", (RenderFragment)(c => c.AddContent(0, "ليست لديك صلاحية عرض الأسواق.")));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Icon", StorefrontIcon);
        builder.AddComponentParameter(2, "Title", "الأسواق");
        builder.AddComponentParameter(3, "Description", "قائمة الأسواق — بحث وحذف");
        builder.CloseComponent();
        builder.OpenComponent<MudPaper>(4);
        builder.AddComponentParameter(5, "Elevation", 2);
        // The method group becomes a RenderFragment, so the whole table renders as the paper's
        // child content.
        builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderTable);
        builder.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTable<MarketRow>>(0);
        // MudTable calls LoadAsync whenever it needs a page: on first render, on page or page-size
        // changes, and on every ReloadServerData call from this class.
        builder.AddComponentParameter(1, "ServerData", new Func<TableState, CancellationToken, Task<TableData<MarketRow>>>(LoadAsync));
        builder.AddComponentParameter(2, "Hover", true);
        builder.AddComponentParameter(3, "Dense", true);
        builder.AddComponentParameter(4, "Striped", true);
        builder.AddComponentParameter(5, "Loading", _loading);
        builder.AddAttribute(6, "ToolBarContent", (RenderFragment)RenderToolBar);
        builder.AddAttribute(7, "HeaderContent", (RenderFragment)RenderHeader);
        // Each row's lambda closes over that row, so the cells and the action buttons built in
        // RenderRow act on the row they were rendered for.
        builder.AddAttribute(8, "RowTemplate", (RenderFragment<MarketRow>)(row => b => RenderRow(b, row)));
        builder.AddAttribute(9, "NoRecordsContent", (RenderFragment)RenderNoRecords);
        builder.AddAttribute(10, "PagerContent", (RenderFragment)(b =>
        {
            b.OpenComponent<VuexyPager<MarketRow>>(0);
            // The pager receives the captured table reference so it can read and change the
            // table's paging state.
            b.AddComponentParameter(1, "Table", _table);
            b.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(11, r => _table = (MudTable<MarketRow>)r);
        builder.CloseComponent();
    }

    private void RenderToolBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Placeholder", "بحث بالاسم...");
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "Margin", Margin.Dense);
        builder.AddComponentParameter(4, "Clearable", true);
        builder.AddComponentParameter(5, "Adornment", Adornment.Start);
        builder.AddComponentParameter(6, "AdornmentIcon", Icons.Material.Filled.Search);
        builder.AddComponentParameter(7, "Immediate", false);
        builder.AddComponentParameter(8, "DebounceInterval", 400d);
        // After 400 ms without typing, the table reloads. The handler ignores its string argument
        // and relies on _search, which ValueChanged keeps current.
        builder.AddComponentParameter(9, "OnDebounceIntervalElapsed", EventCallback.Factory.Create<string>(this, new Func<string, Task>(_ => _table.ReloadServerData())));
        // Clearing sets _search to null before reloading, so the next LoadAsync sends no search
        // text. The reload task is discarded rather than awaited.
        builder.AddComponentParameter(10, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _search = null; _ = _table.ReloadServerData(); }));
        builder.AddComponentParameter(11, "Class", "mt-0");
        builder.AddComponentParameter(12, "Style", "max-width:360px;");
        builder.AddComponentParameter(13, "Value", _search);
        builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => _search = value)));
        builder.CloseComponent();
        builder.OpenComponent<MudSpacer>(15);
        builder.CloseComponent();
        // The add button renders only for users who pass the AddMarket policy; everyone else sees
        // just the search box.
        builder.OpenComponent<AuthorizeView>(16);
        builder.AddComponentParameter(17, "Policy", "AddMarket");
        builder.AddAttribute(18, "ChildContent", (RenderFragment<AuthenticationState>)(_ => b =>
        {
            b.OpenComponent<MudButton>(0);
            b.AddComponentParameter(1, "Variant", Variant.Filled);
            b.AddComponentParameter(2, "Color", Color.Primary);
            b.AddComponentParameter(3, "StartIcon", Icons.Material.Filled.Add);
            b.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddAsync));
            b.AddAttribute(5, "ChildContent", (RenderFragment)(c => c.AddContent(0, "إضافة سوق")));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The five header cells line up one-to-one with the five cells in RenderRow, so adding or
    /// reordering a column means changing both. The last column is fixed at 80 px to hold the
    /// action icons.
    /// </summary>
    private static void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(0, "الرقم")));
        builder.CloseComponent();
        builder.OpenComponent<MudTh>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(b => b.AddContent(0, "الاسم")));
        builder.CloseComponent();
        builder.OpenComponent<MudTh>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(b => b.AddContent(0, "المالك")));
        builder.CloseComponent();
        builder.OpenComponent<MudTh>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(b => b.AddContent(0, "الهاتف")));
        builder.CloseComponent();
        builder.OpenComponent<MudTh>(8);
        builder.AddComponentParameter(9, "Style", "width:80px;text-align:center;");
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(b => b.AddContent(0, "إجراءات")));
        builder.CloseComponent();
    }

    /// <summary>
    /// The first four cells show row values as plain content. The last cell holds the edit and
    /// delete icons, each wrapped in its own AuthorizeView, so a user may see either one, both or
    /// neither.
    /// </summary>
    private void RenderRow(RenderTreeBuilder builder, MarketRow row)
    {
        builder.OpenComponent<MudTd>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(0, row.Number)));
        builder.CloseComponent();
        builder.OpenComponent<MudTd>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(b => b.AddContent(0, row.Name)));
        builder.CloseComponent();
        builder.OpenComponent<MudTd>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(b => b.AddContent(0, row.OwnerName)));
        builder.CloseComponent();
        builder.OpenComponent<MudTd>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(b => b.AddContent(0, row.PhoneNumber)));
        builder.CloseComponent();
        builder.OpenComponent<MudTd>(8);
        builder.AddComponentParameter(9, "Style", "text-align:center;");
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<AuthorizeView>(0);
            b.AddComponentParameter(1, "Policy", "EditMarket");
            b.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(_ => c =>
            {
                c.OpenComponent<MudIconButton>(0);
                c.AddComponentParameter(1, "Icon", Icons.Material.Filled.Edit);
                c.AddComponentParameter(2, "Size", Size.Small);
                c.AddComponentParameter(3, "Color", Color.Primary);
                c.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditAsync(row)));
                c.CloseComponent();
            }));
            b.CloseComponent();
            b.OpenComponent<AuthorizeView>(3);
            b.AddComponentParameter(4, "Policy", "DeleteMarket");
            b.AddAttribute(5, "ChildContent", (RenderFragment<AuthenticationState>)(_ => c =>
            {
                c.OpenComponent<MudIconButton>(0);
                c.AddComponentParameter(1, "Icon", Icons.Material.Filled.Delete);
                c.AddComponentParameter(2, "Size", Size.Small);
                c.AddComponentParameter(3, "Color", Color.Error);
                c.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(row)));
                c.CloseComponent();
            }));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private static void RenderNoRecords(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Class", "pa-4");
        builder.AddComponentParameter(2, "Align", Align.Center);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(b => b.AddContent(0, "لا توجد أسواق")));
        builder.CloseComponent();
    }

    /// <summary>
    /// MudTable's page index starts at zero, while the API's starts at one, hence the +1. For
    /// example, table page 2 with page size 10 asks the API for page 3 of 10 rows. On failure, or
    /// on a null value, an error snackbar is shown and an empty page with TotalItems 0 is returned,
    /// so the NoRecordsContent text appears. On success, the API's Total drives the pager's page
    /// count.
    /// </summary>
    private async Task<TableData<MarketRow>> LoadAsync(TableState state, CancellationToken ct)
    {
        _loading = true;
        ApiResult<PagedData<MarketRow>?> result = await Api.ListAsync(_search, state.Page + 1, state.PageSize, ct);
        _loading = false;
        if (!result.IsSuccess || result.Value is null) { Snackbar.Add(result.Error ?? "تعذّر التحميل", Severity.Error); return new TableData<MarketRow> { Items = Array.Empty<MarketRow>(), TotalItems = 0 }; }
        return new TableData<MarketRow> { Items = result.Value.Data, TotalItems = result.Value.Total };
    }

    /// <summary>
    /// A failed preload only warns and does not stop the dialog. The dialog still opens, with a
    /// suggested number of 0, because a null preload value falls back to 0.
    /// </summary>
    private async Task AddAsync()
    {
        ApiResult<MarketPreload?> preload = await Api.PreloadAsync();
        if (!preload.IsSuccess) { Snackbar.Add(preload.Error ?? "تعذّر جلب الرقم المقترح", Severity.Warning); }
        DialogParameters parameters = new() { { nameof(MarketFormDialog.SuggestedNumber), preload.Value?.Number ?? 0 } };
        IDialogReference dialog = await DialogService.ShowAsync<MarketFormDialog>("إضافة سوق", parameters, _dialogOptions);
        DialogResult? result = await dialog.Result;
        // Only an explicit non-canceled result reloads the table. A canceled or null result leaves
        // the current page as it is.
        if (result?.Canceled == false) { await _table.ReloadServerData(); }
    }

    /// <summary>
    /// Fresh details are fetched before the form opens. If that fetch fails or returns nothing, the
    /// dialog is not shown. On success, both the row Id and the fetched detail are passed as dialog
    /// parameters.
    /// </summary>
    private async Task EditAsync(MarketRow row)
    {
        ApiResult<MarketDetail?> detail = await Api.GetAsync(row.Id);
        if (!detail.IsSuccess || detail.Value is null) { Snackbar.Add(detail.Error ?? "تعذّر جلب بيانات السوق", Severity.Error); return; }
        DialogParameters parameters = new() { { nameof(MarketFormDialog.Id), row.Id }, { nameof(MarketFormDialog.Existing), detail.Value } };
        IDialogReference dialog = await DialogService.ShowAsync<MarketFormDialog>("تعديل سوق", parameters, _dialogOptions);
        DialogResult? result = await dialog.Result;
        if (result?.Canceled == false) { await _table.ReloadServerData(); }
    }

    /// <summary>
    /// The message box yields true for the Yes button; Cancel or closing it without choosing gives
    /// false or null, and both stop here. The delete call runs only after confirmation. On success
    /// it shows a confirmation snackbar and reloads the current page; on failure it shows the API's
    /// error, or a fallback text when the API gives none.
    /// </summary>
    private async Task DeleteAsync(MarketRow row)
    {
        bool? confirm = await DialogService.ShowMessageBoxAsync(new MessageBoxOptions { Title = "تأكيد الحذف", Message = $"حذف \"{row.Name}\"؟", YesText = "حذف", CancelText = "إلغاء" });
        if (confirm != true) return;
        ApiResult<object?> result = await Api.DeleteAsync(row.Id);
        if (result.IsSuccess) { Snackbar.Add("تم الحذف", Severity.Success); await _table.ReloadServerData(); } else Snackbar.Add(result.Error ?? "تعذّر الحذف", Severity.Error);
    }
}
