/*
 * Shows a hand-built Blazor page that lists transfer vouchers of one type at a time and lets
 * permitted users add one. On first load and on every tab switch, LoadAsync fetches that type's
 * rows through ITransferVoucherApi into _rows. The table then filters those rows in memory with
 * the search text, so typing never calls the API. AddAsync opens a form dialog for the current
 * type and reloads the list only when the dialog closes without being canceled. _type is the state
 * shared between the tabs, the add button, the dialog and the loader.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Operations;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Pages;

/// <summary>
/// سندات المناقلة — بنوع 1/2 (صرف/قبض) والتحويل بين حسابين.
/// </summary>
[Route("/transfer-vouchers")]
public class TransferVouchersPage : ComponentBase
{
    private const string HeaderIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M22 12c0-5.52-4.48-10-10-10S2 6.48 2 12s4.48 10 10 10 10-4.48 10-10zm-7-5.5l3.5 3.5-3.5 3.5V11h-4V9h4V6.5zm-6 11L5.5 14 9 10.5V13h4v2H9v2.5z\"/>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
    private const string ReceiptTabIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 5.41L18.59 4 7 15.59V9H5v10h10v-2H8.41z\"/>";
    private const string PaymentTabIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 5v2h6.59L4 18.59 5.41 20 17 8.41V15h2V5z\"/>";
    /// <summary>
    /// Applied to the money cells so their digits and separators keep left-to-right order and
    /// alignment whatever the surrounding text direction is.
    /// </summary>
    private const string NumericCellStyle = "direction:ltr;text-align:left;";

    [Inject] private MudBlazor.ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private ITransferVoucherApi Api { get; set; } = null!;

    private List<TransferVoucherRow> _rows = [];
    private string? _search;
    /// <summary>
    /// Set by the reference capture in RenderTable and handed to the pager, which needs the live
    /// table instance.
    /// </summary>
    private MudTable<TransferVoucherRow> _table = null!;
    /// <summary>
    /// Voucher type sent to the API and the dialog. It starts at 2 so that it matches tab index 0,
    /// which the tabs show first.
    /// </summary>
    private int _type = 2;
    private bool _loading;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, "سندات المناقلة")));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(3);
        builder.AddComponentParameter(4, "Policy", "ViewVoucher");
        // The authentication state is ignored, and both branches use instance methods as fixed
        // render fragments. Only the ViewVoucher policy decides whether the list or the warning
        // appears.
        builder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderAuthorized));
        builder.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => RenderNotAuthorized));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder b)
    {
        b.OpenComponent<PageHeader>(0);
        b.AddComponentParameter(1, "Icon", HeaderIcon);
        b.AddComponentParameter(2, "Title", "سندات المناقلة");
        b.AddComponentParameter(3, "Description", "تحويل نقدي بين الخزائن/الحسابات — قبض وصرف");
        b.AddAttribute(4, "ChildContent", (RenderFragment)RenderAddButton);
        b.CloseComponent();

        b.OpenComponent<MudTabs>(5);
        b.AddComponentParameter(6, "Elevation", 2);
        b.AddComponentParameter(7, "Rounded", true);
        // Creating the callback on this makes the page re-render after OnTabChanged's reload
        // finishes.
        b.AddComponentParameter(8, "ActivePanelIndexChanged", EventCallback.Factory.Create<int>(this, OnTabChanged));
        b.AddComponentParameter(9, "Class", "mb-2");
        b.AddAttribute(10, "ChildContent", (RenderFragment)(tabs =>
        {
            tabs.OpenComponent<MudTabPanel>(0);
            tabs.AddComponentParameter(1, "Text", "مناقلات القبض");
            tabs.AddComponentParameter(2, "Icon", ReceiptTabIcon);
            tabs.CloseComponent();

            tabs.OpenComponent<MudTabPanel>(3);
            tabs.AddComponentParameter(4, "Text", "مناقلات الصرف");
            tabs.AddComponentParameter(5, "Icon", PaymentTabIcon);
            tabs.CloseComponent();
        }));
        b.CloseComponent();

        b.OpenComponent<MudPaper>(11);
        b.AddComponentParameter(12, "Elevation", 2);
        b.AddAttribute(13, "ChildContent", (RenderFragment)RenderTable);
        b.CloseComponent();
    }

    private void RenderAddButton(RenderTreeBuilder b)
    {
        b.OpenComponent<AuthorizeView>(0);
        b.AddComponentParameter(1, "Policy", "AddVoucher");
        // Nested inside the header's child content, so the add button appears only for users who
        // pass the AddVoucher policy as well as the page's ViewVoucher policy.
        b.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(_ => button =>
        {
            button.OpenComponent<MudButton>(0);
            button.AddComponentParameter(1, "Variant", Variant.Filled);
            button.AddComponentParameter(2, "Color", Color.Primary);
            button.AddComponentParameter(3, "StartIcon", AddIcon);
            button.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddAsync));
            // The label follows the same type check as the dialog title in AddAsync, so the button
            // and the dialog always name the same voucher kind.
            button.AddAttribute(5, "ChildContent", (RenderFragment)(c => c.AddContent(6, _type == 2 ? "مناقلة قبض" : "مناقلة صرف")));
            button.CloseComponent();
        }));
        b.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder b)
    {
        b.OpenComponent<MudTable<TransferVoucherRow>>(0);
        b.AddComponentParameter(1, "Items", _rows);
        // The filter runs for each row against the current _search on every render, and
        // RowSearch.Match decides what counts as a match.
        b.AddComponentParameter(2, "Filter", new Func<TransferVoucherRow, bool>(row => RowSearch.Match(row, _search)));
        b.AddComponentParameter(3, "Hover", true);
        b.AddComponentParameter(4, "Dense", true);
        b.AddComponentParameter(5, "Striped", true);
        b.AddComponentParameter(6, "Loading", _loading);
        b.AddComponentParameter(7, "RowsPerPage", 25);
        b.AddAttribute(8, "ToolBarContent", (RenderFragment)RenderToolBar);
        b.AddAttribute(9, "HeaderContent", (RenderFragment)RenderHeader);
        b.AddAttribute(10, "RowTemplate", (RenderFragment<TransferVoucherRow>)(row => rb => RenderRow(rb, row)));
        b.AddAttribute(11, "NoRecordsContent", (RenderFragment)(nb =>
        {
            nb.OpenComponent<MudText>(0);
            nb.AddComponentParameter(1, "Class", "pa-4");
            nb.AddComponentParameter(2, "Align", Align.Center);
            nb.AddAttribute(3, "ChildContent", (RenderFragment)(t => t.AddContent(4, "لا سندات مناقلة")));
            nb.CloseComponent();
        }));
        b.AddAttribute(12, "PagerContent", (RenderFragment)(pb =>
        {
            pb.OpenComponent<VuexyPager<TransferVoucherRow>>(0);
            pb.AddComponentParameter(1, "Table", _table);
            pb.CloseComponent();
        }));
        // Stores the rendered table in _table so that PagerContent can pass it to the pager.
        b.AddComponentReferenceCapture(13, table => _table = (MudTable<TransferVoucherRow>)table);
        b.CloseComponent();
    }

    private void RenderToolBar(RenderTreeBuilder b)
    {
        b.OpenComponent<TableSearch>(0);
        b.AddComponentParameter(1, "Value", _search);
        // Only stores the text. Because the callback is bound to this page, the page re-renders
        // and the table applies the new filter.
        b.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _search = value));
        b.CloseComponent();

        b.OpenComponent<MudSpacer>(3);
        b.CloseComponent();
    }

    private static readonly string[] HeaderTitles =
        ["الرقم", "التاريخ", "من حساب", "إلى حساب", "القيمة", "المدفوع", "الحالة"];

    /// <summary>
    /// Static because it reads only HeaderTitles. The loop reuses sequence numbers 0 to 2 for each
    /// column, which is valid because every pass emits the same structure.
    /// </summary>
    private static void RenderHeader(RenderTreeBuilder b)
    {
        foreach (var title in HeaderTitles)
        {
            b.OpenComponent<MudTh>(0);
            b.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(2, title)));
            b.CloseComponent();
        }
    }

    private static void RenderRow(RenderTreeBuilder b, TransferVoucherRow row)
    {
        b.OpenComponent<MudTd>(0);
        // The cells follow HeaderTitles in order: number, date, source account, target account,
        // value, paid amount and status.
        b.AddAttribute(1, "ChildContent", (RenderFragment)(c => c.AddContent(2, row.Number)));
        b.CloseComponent();

        b.OpenComponent<MudTd>(3);
        // The custom pattern gives a four-digit year, then a two-digit month and day, whatever the
        // culture's default date pattern is.
        b.AddAttribute(4, "ChildContent", (RenderFragment)(c => c.AddContent(5, row.Date.ToString("yyyy-MM-dd"))));
        b.CloseComponent();

        b.OpenComponent<MudTd>(6);
        b.AddAttribute(7, "ChildContent", (RenderFragment)(c => c.AddContent(8, row.PaymentAccountName)));
        b.CloseComponent();

        b.OpenComponent<MudTd>(9);
        b.AddAttribute(10, "ChildContent", (RenderFragment)(c => c.AddContent(11, row.TargetAccountName)));
        b.CloseComponent();

        b.OpenComponent<MudTd>(12);
        b.AddComponentParameter(13, "Style", NumericCellStyle);
        b.AddAttribute(14, "ChildContent", (RenderFragment)(c => c.AddContent(15, Fmt.Money(row.Value))));
        b.CloseComponent();

        b.OpenComponent<MudTd>(16);
        b.AddComponentParameter(17, "Style", NumericCellStyle);
        b.AddAttribute(18, "ChildContent", (RenderFragment)(c => c.AddContent(19, Fmt.Money(row.Paid))));
        b.CloseComponent();

        b.OpenComponent<MudTd>(20);
        b.AddAttribute(21, "ChildContent", (RenderFragment)(c =>
        {
            c.OpenComponent<MudChip<string>>(0);
            c.AddComponentParameter(1, "Size", (Size?)Size.Small);
            c.AddComponentParameter(2, "Variant", (Variant?)Variant.Text);
            // A cancelled voucher gets the error colour and the cancelled label. Every other
            // voucher is shown as active in the success colour.
            c.AddComponentParameter(3, "Color", (Color?)(row.IsCancel ? Color.Error : Color.Success));
            c.AddAttribute(4, "ChildContent", (RenderFragment)(t => t.AddContent(5, row.IsCancel ? "ملغى" : "نشط")));
            c.CloseComponent();
        }));
        b.CloseComponent();
    }

    private static void RenderNotAuthorized(RenderTreeBuilder b)
    {
        b.OpenComponent<MudAlert>(0);
        b.AddComponentParameter(1, "Severity", Severity.Warning);
        b.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(3, "ليست لديك صلاحية عرض سندات المناقلة.")));
        b.CloseComponent();
    }

    /// <summary>
    /// The first load uses the default type 2, matching the tab selected at start.
    /// </summary>
    protected override async Task OnInitializedAsync() => await LoadAsync();

    private async Task OnTabChanged(int index)
    {
        // Maps tab index 0 to type 2 and any other index to type 1. For example, index 1 gives
        // type 1.
        _type = index == 0 ? 2 : 1;
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        _loading = true;
        // Re-renders before the await so the table shows its loading state while the request is
        // running.
        StateHasChanged();
        // The date range is fixed rather than chosen by the user, so only the type changes between
        // calls.
        var r = await Api.ListAsync(_type, new DateTime(2000, 1, 1), new DateTime(2100, 12, 31));
        // Cleared before the branch so that success and failure both end the loading state. The
        // re-render that follows the handler or initializer then shows it.
        _loading = false;
        // On failure _rows is left untouched, so the previously loaded rows stay visible. When the
        // API gives no error text, a generic message is shown instead.
        if (r.IsSuccess && r.Value is not null) { _rows = r.Value; }
        else Snackbar.Add(r.Error ?? "تعذّر التحميل", Severity.Error);
    }

    private async Task AddAsync()
    {
        // Passes the current type into the dialog's Type parameter so the form creates a voucher
        // of the tab being viewed.
        var p = new DialogParameters<TransferVoucherFormDialog> { { d => d.Type, _type } };
        var d = await DialogService.ShowAsync<TransferVoucherFormDialog>(
            _type == 2 ? "مناقلة قبض" : "مناقلة صرف", p, DialogPresets.Medium);
        var res = await d.Result;
        // The property pattern is false for a null result as well as a canceled one. Only a dialog
        // that closes without cancelling triggers a reload of the current type.
        if (res is { Canceled: false }) await LoadAsync();
    }
}
