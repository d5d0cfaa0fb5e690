/*
 * Renders a page at /commissions, shown under the ViewCustomerCommission policy, that lists the
 * commissions returned by ICommissionApi.GetAllAsync. Users who also meet
 * ExchangeCustomerCommission can pay the selected ones from a chosen account. LoadAsync fills
 * _preload with the payment accounts and the commission rows and clears the selection. The table's
 * multi-selection writes into _selected, which drives the pay button, the count and the total.
 * ExchangeAsync sends the selection with the account and note, and on success clears the note and
 * reloads the list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Pages;

/// <summary>
/// عمولات المسوّقين: العمولات غير المصروفة، وصرف المحدد منها من حساب دفع.
/// </summary>
[Route("/commissions")]
public class CommissionsPage : ComponentBase
{
    private const string Title = "عمولات المسوّقين";
    private const string NumericCellStyle = "direction:ltr;text-align:left;";

    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ICommissionApi Api { get; set; } = null!;

    private CommissionPreload _preload = new();
    /// <summary>
    /// Shared with the table: the table gets this set and SelectedItemsChanged replaces it with the
    /// table's new set.
    /// </summary>
    private HashSet<CommissionRow> _selected = [];
    /// <summary>
    /// Null until an account is chosen; ExchangeAsync refuses to pay without one.
    /// </summary>
    private Guid? _paymentAccountId;
    private string? _note;
    private string? _search;
    private MudTable<CommissionRow>? _table;
    /// <summary>
    /// _loading drives the table's loading state and _saving disables the pay button during
    /// ExchangeAsync.
    /// </summary>
    private bool _loading, _saving;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, Title)));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(3);
        builder.AddComponentParameter(4, "Policy", "ViewCustomerCommission");
        builder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderAuthorized));
        builder.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => b =>
        {
            b.OpenComponent<MudAlert>(0);
            b.AddComponentParameter(1, "Severity", Severity.Warning);
            b.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(3, "ليست لديك صلاحية عرض العمولات.")));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder b)
    {
        b.OpenComponent<PageHeader>(0);
        b.AddComponentParameter(1, "Icon", Icons.Material.Filled.Paid);
        b.AddComponentParameter(2, "Title", Title);
        b.AddComponentParameter(3, "Description", "العمولات غير المصروفة — حدّد ما يُصرف واختر حساب الدفع");
        b.CloseComponent();

        // Paying is gated by its own permission; a user who may only view sees the list alone.
        b.OpenComponent<AuthorizeView>(4);
        b.AddComponentParameter(5, "Policy", "ExchangeCustomerCommission");
        // The payment form is built only inside this nested view, so a user without the exchange
        // policy never gets the account select or the button.
        b.AddAttribute(6, "ChildContent", (RenderFragment<AuthenticationState>)(_ => RenderExchange));
        b.CloseComponent();

        b.OpenComponent<MudPaper>(7);
        b.AddComponentParameter(8, "Elevation", 2);
        b.AddAttribute(9, "ChildContent", (RenderFragment)RenderTable);
        b.CloseComponent();
    }

    private void RenderExchange(RenderTreeBuilder b)
    {
        b.OpenComponent<MudPaper>(0);
        b.AddComponentParameter(1, "Elevation", 1);
        b.AddComponentParameter(2, "Class", "pa-3 mb-4");
        b.AddAttribute(3, "ChildContent", (RenderFragment)(p =>
        {
            p.OpenElement(4, "div");
            p.AddAttribute(5, "class", "d-flex align-end gap-3 flex-wrap");
            // Each labelled input is wrapped by Field; the spaced sequence numbers 10, 20 and 30
            // keep the blocks apart in the render tree.
            p.AddContent(10, Field("حساب الدفع", s =>
            {
                s.OpenComponent<MudSelect<Guid?>>(0);
                s.AddComponentParameter(1, "Variant", Variant.Outlined);
                s.AddComponentParameter(2, "Margin", Margin.Dense);
                s.AddComponentParameter(3, "Placeholder", "اختر الحساب");
                // The select works on Guid? so that "nothing chosen" is null rather than
                // Guid.Empty.
                s.AddComponentParameter(4, "Value", _paymentAccountId);
                s.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, v => _paymentAccountId = v));
                s.AddAttribute(6, "ChildContent", (RenderFragment)(items =>
                {
                    foreach (var account in _preload.PaymentAccounts)
                    {
                        items.OpenComponent<MudSelectItem<Guid?>>(7);
                        // The account's key is cast to Guid? to match the select's value type.
                        items.AddComponentParameter(8, "Value", (Guid?)account.Key);
                        items.AddAttribute(9, "ChildContent", (RenderFragment)(t => t.AddContent(10, account.Value)));
                        items.CloseComponent();
                    }
                }));
                s.CloseComponent();
            }));
            p.AddContent(20, Field("ملاحظة", t =>
            {
                t.OpenComponent<MudTextField<string>>(0);
                t.AddComponentParameter(1, "Variant", Variant.Outlined);
                t.AddComponentParameter(2, "Margin", Margin.Dense);
                t.AddComponentParameter(3, "Value", _note);
                t.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _note = v));
                t.CloseComponent();
            }));
            p.OpenComponent<MudButton>(30);
            p.AddComponentParameter(31, "Variant", Variant.Filled);
            p.AddComponentParameter(32, "Color", Color.Primary);
            p.AddComponentParameter(33, "Class", "mb-1");
            p.AddComponentParameter(34, "StartIcon", Icons.Material.Filled.Payments);
            // Disabled while a payment is running or when no row is selected; a missing account is
            // caught by ExchangeAsync instead.
            p.AddComponentParameter(35, "Disabled", _saving || _selected.Count == 0);
            p.AddComponentParameter(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExchangeAsync));
            p.AddAttribute(37, "ChildContent", (RenderFragment)(t => t.AddContent(38, "صرف المحدد")));
            p.CloseComponent();
            p.OpenComponent<MudText>(39);
            p.AddComponentParameter(40, "Class", "mb-2");
            p.AddAttribute(41, "ChildContent", (RenderFragment)(t =>
                t.AddContent(42, $"المحدد: {_selected.Count} — الإجمالي {Fmt.Money(_selected.Sum(c => c.CommissionValue))}")));
            p.CloseComponent();
            p.CloseElement();
        }));
        b.CloseComponent();
    }

    /// <summary>
    /// One labelled field of the form row (the shared FormField), at a fixed minimum width.
    /// </summary>
    private static RenderFragment Field(string label, RenderFragment input) => b =>
    {
        // The wrapper div sets only a minimum width, so fields sit side by side in the flex row
        // and wrap when space runs out.
        b.OpenElement(0, "div");
        b.AddAttribute(1, "style", "min-width:240px;");
        b.OpenComponent<FormField>(2);
        b.AddComponentParameter(3, "Label", label);
        b.AddAttribute(4, "ChildContent", input);
        b.CloseComponent();
        b.CloseElement();
    };

    private void RenderTable(RenderTreeBuilder b)
    {
        b.OpenComponent<MudTable<CommissionRow>>(0);
        // The rows come straight from the preload, so a reload that replaces _preload also
        // replaces the table's items.
        b.AddComponentParameter(1, "Items", _preload.Commissions);
        // A row is kept when the search text matches either the row's own fields or its Account,
        // both checked through RowSearch.Match.
        b.AddComponentParameter(2, "Filter", new Func<CommissionRow, bool>(row => RowSearch.Match(row, _search) || RowSearch.Match(row.Account, _search)));
        b.AddComponentParameter(3, "Hover", true);
        b.AddComponentParameter(4, "Dense", true);
        b.AddComponentParameter(5, "Loading", _loading);
        b.AddComponentParameter(6, "RowsPerPage", 25);
        // Multi-selection adds a checkbox per row; the chosen rows flow into _selected through the
        // callback below.
        b.AddComponentParameter(7, "MultiSelection", true);
        b.AddComponentParameter(8, "SelectedItems", _selected);
        b.AddComponentParameter(9, "SelectedItemsChanged", EventCallback.Factory.Create<HashSet<CommissionRow>>(this, items => _selected = items));
        b.AddAttribute(10, "ToolBarContent", (RenderFragment)(t =>
        {
            t.OpenComponent<TableSearch>(0);
            t.AddComponentParameter(1, "Value", _search);
            t.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _search = value));
            t.CloseComponent();
        }));
        b.AddAttribute(11, "HeaderContent", (RenderFragment)(h =>
        {
            foreach (var title in new[] { "رقم فاتورة البيع", "المسوّق", "العمولة" })
            {
                h.OpenComponent<MudTh>(0);
                h.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(2, title)));
                h.CloseComponent();
            }
        }));
        b.AddAttribute(12, "RowTemplate", (RenderFragment<CommissionRow>)(row => r =>
        {
            r.OpenComponent<MudTd>(0);
            r.AddAttribute(1, "ChildContent", (RenderFragment)(c => c.AddContent(2, row.SalesInvoiceNumber)));
            r.CloseComponent();
            r.OpenComponent<MudTd>(3);
            // The second column shows the Value of the row's Account, the marketer's name under
            // the header.
            r.AddAttribute(4, "ChildContent", (RenderFragment)(c => c.AddContent(5, row.Account.Value)));
            r.CloseComponent();
            r.OpenComponent<MudTd>(6);
            r.AddComponentParameter(7, "Style", NumericCellStyle);
            r.AddAttribute(8, "ChildContent", (RenderFragment)(c => c.AddContent(9, Fmt.Money(row.CommissionValue))));
            r.CloseComponent();
        }));
        b.AddAttribute(13, "NoRecordsContent", (RenderFragment)(n =>
        {
            n.OpenComponent<MudText>(0);
            n.AddComponentParameter(1, "Class", "pa-4");
            n.AddComponentParameter(2, "Align", Align.Center);
            n.AddAttribute(3, "ChildContent", (RenderFragment)(t => t.AddContent(4, "لا توجد عمولات غير مصروفة")));
            n.CloseComponent();
        }));
        b.AddAttribute(14, "PagerContent", (RenderFragment)(p =>
        {
            p.OpenComponent<VuexyPager<CommissionRow>>(0);
            p.AddComponentParameter(1, "Table", _table);
            p.CloseComponent();
        }));
        b.AddComponentReferenceCapture(15, table => _table = (MudTable<CommissionRow>)table);
        b.CloseComponent();
    }

    /// <summary>
    /// The page loads once on first render; after that only a successful payment reloads it.
    /// </summary>
    protected override async Task OnInitializedAsync() => await LoadAsync();

    private async Task LoadAsync()
    {
        // StateHasChanged is called before the await so the table shows its loading state during
        // the request.
        _loading = true; StateHasChanged();
        var r = await Api.GetAllAsync();
        _loading = false;
        // A reload starts with nothing chosen, so a paid commission cannot stay selected.
        _selected = [];
        // On failure the previous rows stay in _preload and an error shows, while the selection
        // has already been cleared above.
        if (r.IsSuccess && r.Value is not null) _preload = r.Value;
        else Snackbar.Add(r.Error ?? "تعذّر التحميل", Severity.Error);
    }

    /// <summary>
    /// Sends the chosen commissions, each keyed by its id with its sales invoice number (the number
    /// the Api names in its not-found message), to be paid from the chosen account.
    /// </summary>
    private async Task ExchangeAsync()
    {
        // The selection can't be empty here, because the button is disabled without it, so only
        // the account needs checking.
        if (_paymentAccountId is null) { Snackbar.Add("اختر حساب الدفع", Severity.Warning); return; }
        _saving = true;
        // _saving is set just before the call so the pay button stays disabled while the request
        // runs.
        var r = await Api.ExchangeAsync(new CommissionExchangeForm
        {
            PaymentAccountId = _paymentAccountId.Value,
            Note = _note,
            Commissions = _selected.ToDictionary(c => c.Id, c => c.SalesInvoiceNumber)
        });
        _saving = false;
        // On failure the selection, account and note are all kept so the user can retry as is.
        if (!r.IsSuccess) { Snackbar.Add(r.Error ?? "تعذّر صرف العمولات", Severity.Error); return; }
        Snackbar.Add("تم صرف العمولات", Severity.Success);
        // Only the note is cleared; the payment account stays chosen for the next payment.
        _note = null;
        // Reloading fetches the list again and empties the selection.
        await LoadAsync();
    }
}
