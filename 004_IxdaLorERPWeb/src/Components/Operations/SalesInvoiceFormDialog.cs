/*
 * Builds a MudBlazor dialog by hand that collects a new sales invoice and sends it through
 * ISalesInvoiceApi.CreateAsync. OnInitializedAsync loads the preload, starts with its cash
 * customer and picks a default inventory and payment account. The customer can then be replaced
 * through an autocomplete whose search calls the Api. Item rows live in _lines, edited by
 * ItemLines, and SaveAsync turns them into invoice details with the totals and the cash-or-credit
 * type. On success it shows the number the Api returns and closes with Ok(true).
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Operations;

/// <summary>
/// فاتورة مبيعات جديدة: العميل يُبحث عنه بالاسم (النقدي افتراضياً)، والمخزن وحساب الدفع من بيانات
/// التجهيز، والأصناف، والمدفوع. تُحفظ معتمدة فتخرج أصنافها من المخزن، ويُعرض رقمها.
/// </summary>
public class SalesInvoiceFormDialog : ComponentBase
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ISalesInvoiceApi Api { get; set; } = null!;

    private SalesInvoicePreload _preload = new();
    private readonly SalesInvoiceForm _model = new();
    private readonly List<ItemLines.Line> _lines = [];
    /// <summary>
    /// The chosen customer as a whole option object; null counts as none chosen and stops
    /// SaveAsync.
    /// </summary>
    private CustomerAccountOption? _customer;
    private DateTime? _date = DateTime.Now;
    private bool _loading = true;
    private bool _saving;

    /// <summary>
    /// Sum of the line totals, recomputed on every read; lines of 20 and 12 give 32.
    /// </summary>
    private decimal Total => _lines.Sum(l => l.Total);

    protected override async Task OnInitializedAsync()
    {
        var r = await Api.PreloadAsync();
        if (r.IsSuccess && r.Value is not null)
        {
            _preload = r.Value;
            _customer = _preload.CashCustomer;
            // Prefers the inventory marked IsDefault, then the first one, and leaves Guid.Empty
            // when there are none.
            _model.InventoryId = (_preload.Inventories.FirstOrDefault(i => i.IsDefault) ?? _preload.Inventories.FirstOrDefault())?.Id ?? Guid.Empty;
            // Prefers the preload's default payment method, then the first payment account, and
            // leaves Guid.Empty when both are missing.
            _model.PaymentAccountId = _preload.DefaultPaymentMethod?.Key ?? _preload.PaymentAccounts.FirstOrDefault()?.Id ?? Guid.Empty;
        }
        else Snackbar.Add(r.Error ?? "تعذّر تحميل بيانات النموذج", Severity.Error);
        // Cleared even after a failed preload, so the form then shows with empty selects that
        // SaveAsync will reject.
        _loading = false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)(t => t.AddContent(2, "فاتورة مبيعات جديدة")));
        builder.AddAttribute(3, "DialogContent", (RenderFragment)BuildContent);
        builder.AddAttribute(4, "DialogActions", (RenderFragment)BuildActions);
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder b)
    {
        if (_loading)
        {
            b.OpenComponent<MudProgressLinear>(0);
            b.AddComponentParameter(1, "Indeterminate", true);
            b.CloseComponent();
            return;
        }
        b.OpenComponent<MudGrid>(2);
        b.AddComponentParameter(3, "Spacing", 3);
        b.AddAttribute(4, "ChildContent", (RenderFragment)(g =>
        {
            g.AddContent(0, Fields.Cell(6, 3, "التاريخ", true, Fields.Date(this, _date, v => _date = v)));
            // The customer cell holds the autocomplete built by CustomerPicker rather than a plain
            // select.
            g.AddContent(1, Fields.Cell(12, 5, "العميل", true, CustomerPicker));
            g.AddContent(2, Fields.Cell(6, 4, "المخزن", true, Fields.Select(this, _model.InventoryId, v => _model.InventoryId = v,
                _preload.Inventories.Select(i => (i.Id, i.Name)))));
            g.AddContent(3, Fields.Cell(6, 4, "حساب الدفع", true, Fields.Select(this, _model.PaymentAccountId, v => _model.PaymentAccountId = v,
                _preload.PaymentAccounts.Select(p => (p.Id, p.Name)))));
            g.AddContent(4, Fields.Cell(6, 3, "المدفوع", false, Fields.Number(this, _model.PaidValue, v => _model.PaidValue = v)));
            g.AddContent(5, Fields.Cell(12, 5, "ملاحظات", false, Fields.Text(this, _model.Note, v => _model.Note = v)));
        }));
        b.CloseComponent();

        b.OpenElement(5, "div");
        b.AddAttribute(6, "class", "mt-4");
        b.OpenComponent<ItemLines>(7);
        b.AddComponentParameter(8, "Lines", _lines);
        // ItemLines edits the shared _lines list; this callback re-renders the dialog so the total
        // refreshes.
        b.AddComponentParameter(9, "LinesChanged", EventCallback.Factory.Create(this, StateHasChanged));
        b.CloseComponent();
        b.CloseElement();

        b.OpenComponent<MudText>(10);
        b.AddComponentParameter(11, "Typo", Typo.h6);
        b.AddComponentParameter(12, "Class", "mt-4");
        b.AddAttribute(13, "ChildContent", (RenderFragment)(t => t.AddContent(14, $"الإجمالي: {Fmt.Money(Total)}")));
        b.CloseComponent();
    }

    /// <summary>
    /// Value and ValueChanged keep the autocomplete bound to _customer; ToStringFunc shows only the
    /// option's name in the box.
    /// </summary>
    private void CustomerPicker(RenderTreeBuilder b)
    {
        b.OpenComponent<MudAutocomplete<CustomerAccountOption>>(0);
        b.AddComponentParameter(1, "Variant", Variant.Outlined);
        b.AddComponentParameter(2, "Margin", Margin.Dense);
        b.AddComponentParameter(3, "Dense", true);
        b.AddComponentParameter(4, "Placeholder", "ابحث عن العميل بالاسم");
        b.AddComponentParameter(5, "Value", _customer);
        b.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<CustomerAccountOption>(this, v => _customer = v));
        b.AddComponentParameter(7, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<CustomerAccountOption>>>(SearchAccountsAsync));
        b.AddComponentParameter(8, "ToStringFunc", new Func<CustomerAccountOption?, string?>(c => c?.Name));
        b.CloseComponent();
    }

    /// <summary>
    /// A failed or empty search yields no suggestions rather than an error message.
    /// </summary>
    private async Task<IEnumerable<CustomerAccountOption>> SearchAccountsAsync(string name, CancellationToken ct)
    {
        var r = await Api.SearchAccountsAsync(name, ct);
        return r.IsSuccess && r.Value is not null ? r.Value : [];
    }

    private void BuildActions(RenderTreeBuilder b)
    {
        b.OpenComponent<MudButton>(0);
        b.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MudDialog.Cancel()));
        b.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(3, "إلغاء")));
        b.CloseComponent();
        b.OpenComponent<MudButton>(4);
        b.AddComponentParameter(5, "Variant", Variant.Filled);
        b.AddComponentParameter(6, "Color", Color.Primary);
        b.AddComponentParameter(7, "Disabled", _saving || _loading);
        b.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        b.AddAttribute(9, "ChildContent", (RenderFragment)(t => t.AddContent(10, _saving ? "جارٍ الحفظ..." : "حفظ")));
        b.CloseComponent();
    }

    private async Task SaveAsync()
    {
        if (_lines.Count == 0)
        {
            Snackbar.Add("أضف صنفاً واحداً على الأقل", Severity.Warning);
            return;
        }
        // These checks only warn and return, leaving the dialog open with what was entered.
        if (_customer is null || _model.InventoryId == Guid.Empty || _model.PaymentAccountId == Guid.Empty)
        {
            Snackbar.Add("اختر العميل والمخزن وحساب الدفع", Severity.Warning);
            return;
        }
        // The whole selected option is sent as the target account, not just its id.
        _model.TargetAccount = _customer;
        _model.Date = _date ?? DateTime.Now;
        // Each line's TotalPrice and NetValue are both the line total from ItemLines, since this
        // form has no per-line discount.
        _model.InvoiceDetails = _lines.Select(l => new SalesInvoiceLineForm
        {
            ItemId = l.Item.Id, ItemName = l.Item.Name, MeasureUnitId = l.Unit.MeasureUnitId, Quantity = l.Quantity,
            Price = l.Price, TotalPrice = l.Total, NetValue = l.Total,
        }).ToList();
        // Invoice total and net are equal for the same reason; with a total of 32, paying 32 or
        // more makes type 1 and paying 20 makes type 2.
        _model.TotalValue = _model.NetValue = Total;
        // Paid in full is a cash sale (1), otherwise the rest is charged to the customer (2).
        _model.Type = _model.PaidValue >= Total ? 1 : 2;

        // _saving brackets the call so the Save button is disabled and shows its busy label
        // meanwhile.
        _saving = true;
        var r = await Api.CreateAsync(_model);
        _saving = false;
        if (r.IsSuccess)
        {
            // The success message shows the invoice number taken from the Key of the Api's result.
            Snackbar.Add($"تم حفظ فاتورة المبيعات رقم {r.Value.Key}", Severity.Success);
            MudDialog.Close(DialogResult.Ok(true));
        }
        else Snackbar.Add(r.Error ?? "تعذّر حفظ الفاتورة", Severity.Error);
    }
}
