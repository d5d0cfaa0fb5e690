/*
 * Shows returned purchase invoices for a date range in a searchable, paged table, but only to
 * users who pass the ViewRecoveredPurchase policy. When the page initializes, and each time the
 * date filter is applied, LoadAsync fetches rows from the injected API for the current _start and
 * _end. On success it replaces _rows; on failure it shows an error snackbar. Every render reads
 * _rows, _search and _loading, so the table picks up data by changing those fields and
 * re-rendering. Text search filters the loaded rows in the browser through the table's Filter and
 * never calls the API.
 */
namespace IxdaLor.ERP.Web.Components.Pages;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using MudBlazor;

using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Operations;

/// <summary>
/// مستردات المشتريات: فواتير شراء مرتجعة مع التاريخ ضمن الفترة المحددة.
/// </summary>
[Route("/recovered-purchases")]
public class RecoveredPurchasesPage : ComponentBase
{
    private const string ReturnIconSvg =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 3h-4.18C14.4 1.84 13.3 1 12 1c-1.3 0-2.4.84-2.82 2H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm-7 0c.55 0 1 .45 1 1s-.45 1-1 1-1-.45-1-1 .45-1 1-1zm4 12h-4v3l-5-5 5-5v3h4v4z\"/>";

    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;

    [Inject]
    private IRecoveredPurchaseApi Api { get; set; } = null!;

    private List<RecoveredPurchaseRow> _rows = new();
    /// <summary>
    /// The default range runs from January 1 of the current year to today, so the first load covers
    /// the year to date.
    /// </summary>
    private DateTime _start = new DateTime(DateTime.Now.Year, 1, 1);
    private DateTime _end = DateTime.Now.Date;
    private string? _search;
    /// <summary>
    /// Filled by the reference capture in BuildTable, and used only to hand the table instance to
    /// the pager.
    /// </summary>
    private MudTable<RecoveredPurchaseRow>? _table;
    /// <summary>
    /// Passed to the table's Loading parameter, so the table shows its loading indicator while a
    /// fetch is in flight.
    /// </summary>
    private bool _loading;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, "مستردات المشتريات")));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(4);
        builder.AddComponentParameter(5, "Policy", "ViewRecoveredPurchase");
        // The authentication state is ignored. Authorized users always get the same content.
        builder.AddAttribute(6, "Authorized", (RenderFragment<AuthenticationState>)(_ => BuildAuthorizedContent));
        builder.AddAttribute(87, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => BuildNotAuthorizedContent));
        builder.CloseComponent();
    }

    private void BuildAuthorizedContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(7);
        builder.AddComponentParameter(8, "Icon", ReturnIconSvg);
        builder.AddComponentParameter(9, "Title", "مستردات المشتريات");
        builder.AddComponentParameter(10, "Description", "مرتجعات فواتير الشراء");
        builder.CloseComponent();

        builder.OpenComponent<DateRangeFilter>(12);
        builder.AddComponentParameter(13, "OnApply",
            EventCallback.Factory.Create<(DateTime, DateTime)>(this, OnRangeApplied));
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(15);
        builder.AddComponentParameter(16, "Elevation", 2);
        builder.AddAttribute(17, "ChildContent", (RenderFragment)BuildTable);
        builder.CloseComponent();
    }

    private void BuildTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTable<RecoveredPurchaseRow>>(18);
        builder.AddComponentParameter(19, "Items", _rows);
        builder.AddComponentParameter(20, "Filter",
            (Func<RecoveredPurchaseRow, bool>)(row => RowSearch.Match(row, _search)));
        builder.AddComponentParameter(21, "Hover", true);
        builder.AddComponentParameter(22, "Dense", true);
        builder.AddComponentParameter(23, "Striped", true);
        builder.AddComponentParameter(24, "Loading", _loading);
        builder.AddComponentParameter(25, "RowsPerPage", 25);
        builder.AddComponentParameter(26, "ToolBarContent", (RenderFragment)(b =>
        {
            b.OpenComponent<TableSearch>(27);
            b.AddComponentParameter(28, "Value", _search);
            // Creating the callback with this as receiver makes Blazor re-render after _search is
            // set, and the table then re-filters.
            b.AddComponentParameter(29, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => _search = value));
            b.CloseComponent();

            b.OpenComponent<MudSpacer>(31);
            b.CloseComponent();
        }));
        builder.AddComponentParameter(32, "HeaderContent", (RenderFragment)(b =>
        {
            // AddHeaderCell uses three sequence numbers from its start value (33 uses 33 to 35),
            // so the starts here are at least three apart to keep sequences distinct.
            AddHeaderCell(b, 33, "الرقم");
            AddHeaderCell(b, 36, "رقم فاتورة الشراء");
            AddHeaderCell(b, 39, "المورد");
            AddHeaderCell(b, 43, "القيمة");
            AddHeaderCell(b, 46, "التاريخ");
            AddHeaderCell(b, 49, "المستخدم");
        }));
        builder.AddComponentParameter(52, "RowTemplate", (RenderFragment<RecoveredPurchaseRow>)(context => b =>
        {
            // AddCell uses four sequence numbers from its start (65 uses 65 to 68), so the start
            // values are spaced at least four apart.
            AddCell(b, 53, context.Number);
            AddCell(b, 57, context.PurchaseInvoiceNumber);
            AddCell(b, 61, context.SupplierName);
            // The amount is forced left-to-right and left-aligned so formatted numbers read
            // correctly inside the right-to-left page.
            AddCell(b, 65, Fmt.Money(context.TotelPrice), "direction:ltr;text-align:left;");
            AddCell(b, 70, context.Date.ToString("yyyy-MM-dd"));
            AddCell(b, 74, context.UserName);
        }));
        builder.AddComponentParameter(77, "NoRecordsContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudText>(78);
            b.AddComponentParameter(79, "Class", "pa-4");
            b.AddComponentParameter(80, "Align", Align.Center);
            b.AddAttribute(81, "ChildContent", (RenderFragment)(t => t.AddContent(82, "لا توجد مستردات")));
            b.CloseComponent();
        }));
        builder.AddComponentParameter(83, "PagerContent", (RenderFragment)(b =>
        {
            b.OpenComponent<VuexyPager<RecoveredPurchaseRow>>(84);
            // _table is still null on the first render, because the reference capture runs only
            // after the table is built. The pager receives the instance on a later render.
            b.AddComponentParameter(85, "Table", _table);
            b.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(86, reference => _table = (MudTable<RecoveredPurchaseRow>)reference);
        builder.CloseComponent();
    }

    private static void BuildNotAuthorizedContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudAlert>(88);
        builder.AddComponentParameter(89, "Severity", Severity.Warning);
        builder.AddAttribute(90, "ChildContent",
            (RenderFragment)(b => b.AddContent(91, "ليست لديك صلاحية عرض مستردات المشتريات.")));
        builder.CloseComponent();
    }

    private static void AddHeaderCell(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenComponent<MudTh>(sequence);
        builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(b => b.AddContent(sequence + 2, text)));
        builder.CloseComponent();
    }

    private static void AddCell(RenderTreeBuilder builder, int sequence, object? value, string? style = null)
    {
        builder.OpenComponent<MudTd>(sequence);
        // The Style parameter is added only when a style is given. Its sequence slot is still
        // reserved, so the numbers stay stable between renders.
        if (style != null)
        {
            builder.AddComponentParameter(sequence + 1, "Style", style);
        }
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(b => b.AddContent(sequence + 3, value)));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Blazor re-renders automatically after this await, which shows the loaded rows without an
        // explicit StateHasChanged.
        await LoadAsync();
    }

    private async Task OnRangeApplied((DateTime start, DateTime end) range)
    {
        (_start, _end) = range;
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        _loading = true;
        // Renders immediately so the loading indicator appears before the await. Without this call
        // it would show only after the fetch ends.
        StateHasChanged();
        ApiResult<List<RecoveredPurchaseRow>> result =
            await Api.ListAsync(_start, _end);
        _loading = false;
        // On failure or a null value, the previous rows stay on screen. The snackbar shows the
        // API's error text, or a generic load-failure message when there is none.
        if (result.IsSuccess && result.Value != null)
        {
            _rows = result.Value;
        }
        else
        {
            Snackbar.Add(result.Error ?? "تعذّر التحميل", Severity.Error);
        }
    }
}
