/*
 * Renders the account-transfers page by building the Blazor render tree in code. It shows a page
 * title, then, for users who pass the view policy, a header with an add button, a date-range
 * filter and a paged, searchable MudTable of transfers. LoadAsync fetches rows into _rows for the
 * _start/_end range on initialization, after a new range is applied, after a transfer is added and
 * after one is cancelled. Search text in _search filters the loaded rows inside the table without
 * a reload.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Operations;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/account-transfers")]
public class AccountTransfersPage : ComponentBase
{
    private const string SwapIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6.99 11L3 15l3.99 4v-3H14v-2H6.99v-3zM21 9l-3.99-4v3H10v2h7.01v3L21 9z\"/>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
    private const string CancelIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm5 13.59L15.59 17 12 13.41 8.41 17 7 15.59 10.59 12 7 8.41 8.41 7 12 10.59 15.59 7 17 8.41 13.41 12 17 15.59z\"/>";

    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private IAccountTransferApi Api { get; set; } = default!;

    /// <summary>
    /// Replaced wholesale on each successful load, so a failed load leaves the previous rows on
    /// screen.
    /// </summary>
    private List<AccountTransferRow> _rows = new();
    /// <summary>
    /// The default range runs from January 1 of the current year to today, read when the component
    /// is created.
    /// </summary>
    private DateTime _start = new(DateTime.Now.Year, 1, 1);
    private DateTime _end = DateTime.Now.Date;
    private string? _search;
    /// <summary>
    /// Filled by the reference capture in RenderTable and handed to the pager. Reference captures
    /// are assigned after a render, so this is unset until the table has rendered once.
    /// </summary>
    private MudTable<AccountTransferRow> _table = default!;
    private bool _loading;

    /// <summary>
    /// The title is rendered for everyone. AuthorizeView picks RenderContent or RenderNotAuthorized
    /// by the ViewAccountTransfer policy and ignores the authentication state passed to either
    /// fragment.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(0, "التحويلات بين الحسابات")));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(2);
        builder.AddAttribute(3, "Policy", "ViewAccountTransfer");
        builder.AddAttribute(4, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderContent));
        builder.AddAttribute(5, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => RenderNotAuthorized));
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder b)
    {
        b.OpenComponent<PageHeader>(0);
        b.AddAttribute(1, "Icon", SwapIcon);
        b.AddAttribute(2, "Title", "التحويلات بين الحسابات");
        b.AddAttribute(3, "Description", "تحويلات القيود بين الحسابات");
        b.AddAttribute(4, "ChildContent", (RenderFragment)RenderAddButton);
        b.CloseComponent();

        b.OpenComponent<DateRangeFilter>(5);
        // The filter reports both ends as one tuple, and OnRangeApplied reloads from the server
        // for that range.
        b.AddAttribute(6, "OnApply", EventCallback.Factory.Create<(DateTime From, DateTime To)>(this, OnRangeApplied));
        b.CloseComponent();

        b.OpenComponent<MudPaper>(7);
        b.AddAttribute(8, "Elevation", 2);
        b.AddAttribute(9, "ChildContent", (RenderFragment)RenderTable);
        b.CloseComponent();
    }

    private void RenderAddButton(RenderTreeBuilder b)
    {
        // The add button sits in its own AuthorizeView, so users who can view transfers but fail
        // AddAccountTransfer still see the header, just without the button.
        b.OpenComponent<AuthorizeView>(0);
        b.AddAttribute(1, "Policy", "AddAccountTransfer");
        b.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(_ => inner =>
        {
            inner.OpenComponent<MudButton>(0);
            inner.AddAttribute(1, "Variant", Variant.Filled);
            inner.AddAttribute(2, "Color", Color.Primary);
            inner.AddAttribute(3, "StartIcon", AddIcon);
            inner.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateAsync));
            inner.AddAttribute(5, "ChildContent", (RenderFragment)(t => t.AddContent(0, "إضافة تحويل")));
            inner.CloseComponent();
        }));
        b.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder b)
    {
        b.OpenComponent<MudTable<AccountTransferRow>>(0);
        b.AddAttribute(1, "Items", _rows);
        // Filtering runs client-side over the loaded rows with the current _search value, so
        // typing in the search box narrows the table without calling the API.
        b.AddAttribute(2, "Filter", new Func<AccountTransferRow, bool>(row => RowSearch.Match(row, _search)));
        b.AddAttribute(3, "Hover", true);
        b.AddAttribute(4, "Dense", true);
        b.AddAttribute(5, "Striped", true);
        b.AddAttribute(6, "Loading", _loading);
        b.AddAttribute(7, "RowsPerPage", 25);
        b.AddAttribute(8, "ToolBarContent", (RenderFragment)RenderToolBar);
        b.AddAttribute(9, "HeaderContent", (RenderFragment)RenderHeader);
        // Each row's fragment closes over that row, which RenderRow and its cancel button then
        // use.
        b.AddAttribute(10, "RowTemplate", (RenderFragment<AccountTransferRow>)(row => r => RenderRow(r, row)));
        b.AddAttribute(11, "NoRecordsContent", (RenderFragment)RenderNoRecords);
        b.AddAttribute(12, "PagerContent", (RenderFragment)(p =>
        {
            p.OpenComponent<VuexyPager<AccountTransferRow>>(0);
            p.AddAttribute(1, "Table", _table);
            p.CloseComponent();
        }));
        // Stores the rendered MudTable instance in _table, which the pager fragment passes on as
        // its Table.
        b.AddComponentReferenceCapture(13, r => _table = (MudTable<AccountTransferRow>)r);
        b.CloseComponent();
    }

    private void RenderToolBar(RenderTreeBuilder b)
    {
        b.OpenComponent<TableSearch>(0);
        b.AddAttribute(1, "Value", _search);
        // Because the callback is created with this page as receiver, the page re-renders after
        // the value is stored, and that render reapplies the table filter.
        b.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _search = v));
        b.CloseComponent();
        b.OpenComponent<MudSpacer>(3);
        b.CloseComponent();
    }

    /// <summary>
    /// Header cells use sequence bases 0, 10, 20, 30 and 40, so the three numbers each
    /// AddHeaderCell call uses never collide.
    /// </summary>
    private static void RenderHeader(RenderTreeBuilder b)
    {
        AddHeaderCell(b, 0, "من حساب (مدين)", null);
        AddHeaderCell(b, 10, "إلى حساب (دائن)", null);
        AddHeaderCell(b, 20, "المستخدم", null);
        AddHeaderCell(b, 30, "الحالة", null);
        AddHeaderCell(b, 40, "إجراءات", "width:80px;text-align:center;");
    }

    /// <summary>
    /// Uses seq, seq+1 and seq+2. For example, seq 40 puts MudTh at 40, Style at 41 and the content
    /// at 42. A null style leaves seq+1 unused, which keeps the other numbers stable across
    /// renders.
    /// </summary>
    private static void AddHeaderCell(RenderTreeBuilder b, int seq, string text, string? style)
    {
        b.OpenComponent<MudTh>(seq);
        if (style != null)
            b.AddAttribute(seq + 1, "Style", style);
        b.AddAttribute(seq + 2, "ChildContent", (RenderFragment)(t => t.AddContent(0, text)));
        b.CloseComponent();
    }

    private void RenderRow(RenderTreeBuilder b, AccountTransferRow row)
    {
        b.OpenComponent<MudTd>(0);
        b.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(0, row.DebitAccountName)));
        b.CloseComponent();

        b.OpenComponent<MudTd>(2);
        b.AddAttribute(3, "ChildContent", (RenderFragment)(t => t.AddContent(0, row.CreditAccountName)));
        b.CloseComponent();

        b.OpenComponent<MudTd>(4);
        b.AddAttribute(5, "ChildContent", (RenderFragment)(t => t.AddContent(0, row.UserName)));
        b.CloseComponent();

        b.OpenComponent<MudTd>(6);
        b.AddAttribute(7, "ChildContent", (RenderFragment)(t =>
        {
            t.OpenComponent<MudChip<string>>(0);
            t.AddAttribute(1, "Size", Size.Small);
            t.AddAttribute(2, "Variant", Variant.Text);
            // Cancelled rows get an error-coloured chip and active rows a success-coloured one.
            t.AddAttribute(3, "Color", row.IsCancel ? Color.Error : Color.Success);
            t.AddAttribute(4, "ChildContent", (RenderFragment)(c => c.AddContent(0, row.IsCancel ? "ملغى" : "نشط")));
            t.CloseComponent();
        }));
        b.CloseComponent();

        b.OpenComponent<MudTd>(8);
        b.AddAttribute(9, "Style", "text-align:center;");
        b.AddAttribute(10, "ChildContent", (RenderFragment)(t =>
        {
            // Cancelled transfers get no action button, so this page offers cancellation only for
            // active rows.
            if (!row.IsCancel)
            {
                t.OpenComponent<AuthorizeView>(0);
                // Cancelling is gated by the same AddAccountTransfer policy as adding.
                t.AddAttribute(1, "Policy", "AddAccountTransfer");
                t.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(_ => a =>
                {
                    a.OpenComponent<MudTooltip>(0);
                    a.AddAttribute(1, "Text", "إلغاء التحويل");
                    a.AddAttribute(2, "ChildContent", (RenderFragment)(tip =>
                    {
                        tip.OpenComponent<MudIconButton>(0);
                        tip.AddAttribute(1, "Icon", CancelIcon);
                        tip.AddAttribute(2, "Size", Size.Small);
                        tip.AddAttribute(3, "Color", Color.Error);
                        // The lambda captures this row, so the click cancels the transfer shown in
                        // this row.
                        tip.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CancelAsync(row)));
                        tip.CloseComponent();
                    }));
                    a.CloseComponent();
                }));
                t.CloseComponent();
            }
        }));
        b.CloseComponent();
    }

    private static void RenderNoRecords(RenderTreeBuilder b)
    {
        b.OpenComponent<MudText>(0);
        b.AddAttribute(1, "Class", "pa-4");
        b.AddAttribute(2, "Align", Align.Center);
        b.AddAttribute(3, "ChildContent", (RenderFragment)(t => t.AddContent(0, "لا توجد تحويلات")));
        b.CloseComponent();
    }

    private static void RenderNotAuthorized(RenderTreeBuilder b)
    {
        b.OpenComponent<MudAlert>(0);
        b.AddAttribute(1, "Severity", Severity.Warning);
        b.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(0, "ليست لديك صلاحية عرض التحويلات.")));
        b.CloseComponent();
    }

    // إضافة تحويل (حساب إلى حساب)
    private async Task CreateAsync()
    {
        var dlg = await DialogService.ShowAsync<AccountTransferFormDialog>(
            "إضافة تحويل", new DialogParameters(), DialogPresets.Medium);
        // Waits for the dialog to close. The list reloads only when the result is present and not
        // cancelled, so dismissing the form sends no request.
        var result = await dlg.Result;
        if (result != null && !result.Canceled)
            await LoadAsync();
    }

    private async Task OnRangeApplied((DateTime From, DateTime To) range)
    {
        (_start, _end) = range;
        // Both ends are stored before the reload, so LoadAsync queries the new range.
        await LoadAsync();
    }

    /// <summary>
    /// The first load runs with the default range from the field initializers.
    /// </summary>
    protected override async Task OnInitializedAsync() => await LoadAsync();

    private async Task LoadAsync()
    {
        // Blazor renders when an async lifecycle method or event handler first awaits, so the
        // table shows its loading indicator while the request is pending. Clearing the flag before
        // the result checks removes the indicator on success and failure alike.
        _loading = true;
        var res = await Api.ListAsync(_start, _end);
        _loading = false;

        // A success without a value is treated as a failure. In both failure cases the old rows
        // stay and the server's error text, or a fallback message, is shown.
        if (res.IsSuccess && res.Value != null) _rows = res.Value;
        else Snackbar.Add(res.Error ?? "تعذّر التحميل", Severity.Error);
    }

    private async Task CancelAsync(AccountTransferRow row)
    {
        var ok = await DialogService.ShowMessageBoxAsync(new MessageBoxOptions
        {
            Title = "تأكيد الإلغاء",
            Message = "إلغاء هذا التحويل؟",
            YesText = "إلغاء التحويل",
            CancelText = "تراجع"
        });
        // Only true continues. A dismissed box or any other answer sends nothing to the server.
        if (ok != true) return;

        // Only the row's Id is sent to the API.
        var res = await Api.CancelAsync(row.Id);
        if (res.IsSuccess)
        {
            Snackbar.Add("تم إلغاء التحويل", Severity.Success);
            // Reloading picks up the cancelled state, which turns the chip to the error colour and
            // removes the row's cancel button.
            await LoadAsync();
        }
        else Snackbar.Add(res.Error ?? "تعذّر الإلغاء", Severity.Error);
    }
}
