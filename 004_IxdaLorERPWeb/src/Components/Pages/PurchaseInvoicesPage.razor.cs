/*
 * Lists purchase invoices for a date range, guarded by the ViewPurchaseInvoice policy. The whole
 * range is loaded into _rows, and the table pages and searches it in memory. LoadAsync runs on
 * first initialization, whenever DateRangeFilter applies a new range, and after the new-invoice
 * dialog closes without being canceled. The add button appears only for users who also meet
 * AddPurchaseInvoice.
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
/// فواتير المشتريات: قائمة بين تاريخين، وفاتورة جديدة من نافذتها.
/// </summary>
[Route("/purchase-invoices")]
public class PurchaseInvoicesPage : ComponentBase
{
    private const string Title = "فواتير المشتريات";
    /// <summary>
    /// Amount cells are forced left-to-right and left-aligned so their digits keep their order
    /// inside the right-to-left page.
    /// </summary>
    private const string NumericCellStyle = "direction:ltr;text-align:left;";

    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private IPurchaseInvoiceApi Api { get; set; } = null!;

    private List<PurchaseInvoiceRow> _rows = [];
    /// <summary>
    /// Used only by the table's client-side filter; it is never sent to the Api.
    /// </summary>
    private string? _search;
    /// <summary>
    /// The start is 1 January of the current year and the end is today at midnight. Both are passed
    /// unchanged to ListAsync.
    /// </summary>
    private DateTime _start = new(DateTime.Now.Year, 1, 1), _end = DateTime.Now.Date;
    private MudTable<PurchaseInvoiceRow> _table = null!;
    /// <summary>
    /// Passed to the table's Loading parameter to show its progress state while ListAsync runs.
    /// </summary>
    private bool _loading;

    /// <summary>
    /// The order must match the Cell calls in RowTemplate.
    /// </summary>
    private static readonly string[] HeaderTitles = ["الرقم", "المورد", "رقم فاتورة المورد", "العملة", "الإجمالي", "الإجمالي بالدينار"];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, Title)));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(3);
        builder.AddComponentParameter(4, "Policy", "ViewPurchaseInvoice");
        builder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderAuthorized));
        builder.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => b =>
        {
            b.OpenComponent<MudAlert>(0);
            b.AddComponentParameter(1, "Severity", Severity.Warning);
            b.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(3, "ليست لديك صلاحية عرض فواتير المشتريات.")));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder b)
    {
        b.OpenComponent<PageHeader>(0);
        b.AddComponentParameter(1, "Icon", Icons.Material.Filled.ShoppingBag);
        b.AddComponentParameter(2, "Title", Title);
        b.AddComponentParameter(3, "Description", "فواتير الشراء من الموردين — تدخل أصنافها المخزن");
        // The header's child content holds the add button, which sits inside a second policy
        // check.
        b.AddAttribute(4, "ChildContent", (RenderFragment)(h =>
        {
            h.OpenComponent<AuthorizeView>(0);
            h.AddComponentParameter(1, "Policy", "AddPurchaseInvoice");
            h.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(_ => button =>
            {
                button.OpenComponent<MudButton>(0);
                button.AddComponentParameter(1, "Variant", Variant.Filled);
                button.AddComponentParameter(2, "Color", Color.Primary);
                button.AddComponentParameter(3, "StartIcon", Icons.Material.Filled.Add);
                button.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddAsync));
                button.AddAttribute(5, "ChildContent", (RenderFragment)(c => c.AddContent(6, "فاتورة مشتريات جديدة")));
                button.CloseComponent();
            }));
            h.CloseComponent();
        }));
        b.CloseComponent();

        b.OpenComponent<DateRangeFilter>(5);
        b.AddComponentParameter(6, "OnApply", EventCallback.Factory.Create<(DateTime, DateTime)>(this, OnRangeApplied));
        b.CloseComponent();

        b.OpenComponent<MudPaper>(7);
        b.AddComponentParameter(8, "Elevation", 2);
        b.AddAttribute(9, "ChildContent", (RenderFragment)RenderTable);
        b.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder b)
    {
        b.OpenComponent<MudTable<PurchaseInvoiceRow>>(0);
        // Supplying Items rather than ServerData makes the table do its own paging over the
        // in-memory list.
        b.AddComponentParameter(1, "Items", _rows);
        // The table applies this predicate to each row using the current _search, so a new search
        // value filters again on the next render.
        b.AddComponentParameter(2, "Filter", new Func<PurchaseInvoiceRow, bool>(row => RowSearch.Match(row, _search)));
        b.AddComponentParameter(3, "Hover", true);
        b.AddComponentParameter(4, "Dense", true);
        b.AddComponentParameter(5, "Striped", true);
        b.AddComponentParameter(6, "Loading", _loading);
        b.AddComponentParameter(7, "RowsPerPage", 25);
        b.AddAttribute(8, "ToolBarContent", (RenderFragment)(t =>
        {
            t.OpenComponent<TableSearch>(0);
            t.AddComponentParameter(1, "Value", _search);
            // Changing the search value only re-renders, which refilters the rows; nothing is
            // fetched.
            t.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _search = value));
            t.CloseComponent();
        }));
        b.AddAttribute(9, "HeaderContent", (RenderFragment)(h =>
        {
            foreach (var title in HeaderTitles)
            {
                h.OpenComponent<MudTh>(0);
                h.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(2, title)));
                h.CloseComponent();
            }
        }));
        b.AddAttribute(10, "RowTemplate", (RenderFragment<PurchaseInvoiceRow>)(row => r =>
        {
            Cell(r, row.Number);
            Cell(r, row.TargetAccountName);
            Cell(r, row.SupplierInvoiceNumber);
            Cell(r, row.Currency);
            // Both amount columns go through Fmt.Money and the left-to-right style.
            Cell(r, Fmt.Money(row.Totel), NumericCellStyle);
            Cell(r, Fmt.Money(row.TotelLiby), NumericCellStyle);
        }));
        b.AddAttribute(11, "NoRecordsContent", (RenderFragment)(n =>
        {
            n.OpenComponent<MudText>(0);
            n.AddComponentParameter(1, "Class", "pa-4");
            n.AddComponentParameter(2, "Align", Align.Center);
            n.AddAttribute(3, "ChildContent", (RenderFragment)(t => t.AddContent(4, "لا توجد فواتير مشتريات")));
            n.CloseComponent();
        }));
        b.AddAttribute(12, "PagerContent", (RenderFragment)(p =>
        {
            p.OpenComponent<VuexyPager<PurchaseInvoiceRow>>(0);
            p.AddComponentParameter(1, "Table", _table);
            p.CloseComponent();
        }));
        b.AddComponentReferenceCapture(13, table => _table = (MudTable<PurchaseInvoiceRow>)table);
        b.CloseComponent();
    }

    /// <summary>
    /// Takes object so that text and numbers share one path. The Style parameter is added only when
    /// a style is given.
    /// </summary>
    private static void Cell(RenderTreeBuilder b, object? value, string? style = null)
    {
        b.OpenComponent<MudTd>(0);
        if (style != null) b.AddComponentParameter(1, "Style", style);
        b.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(3, value)));
        b.CloseComponent();
    }

    protected override async Task OnInitializedAsync() => await LoadAsync();

    /// <summary>
    /// The tuple is copied straight into the fields, with no end-of-day adjustment, and then the
    /// list is fetched again.
    /// </summary>
    private async Task OnRangeApplied((DateTime Start, DateTime End) range)
    {
        (_start, _end) = range;
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        _loading = true;
        // Forces a render before the await so the table shows its loading state during the
        // request.
        StateHasChanged();
        var r = await Api.ListAsync(_start, _end);
        _loading = false;
        // On failure the previous rows stay in place and only the error is shown.
        if (r.IsSuccess && r.Value is not null) _rows = r.Value;
        else Snackbar.Add(r.Error ?? "تعذّر التحميل", Severity.Error);
    }

    private async Task AddAsync()
    {
        var d = await DialogService.ShowAsync<PurchaseInvoiceFormDialog>("فاتورة مشتريات جديدة", DialogPresets.Medium);
        // The list reloads only when the dialog returns a result that is not canceled; a null
        // result does not match the pattern and skips the reload.
        if (await d.Result is { Canceled: false }) await LoadAsync();
    }
}
