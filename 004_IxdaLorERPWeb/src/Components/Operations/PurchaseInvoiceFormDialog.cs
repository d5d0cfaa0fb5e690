/*
 * Builds a MudBlazor dialog by hand that collects a new purchase invoice and sends it through
 * IPurchaseInvoiceApi.CreateAsync. OnInitializedAsync fills _preload and _expenseTypes and picks
 * defaults, and until both calls finish _loading shows a progress bar and disables Save. The item
 * rows live in _lines, which is handed to the ItemLines component; its LinesChanged callback
 * re-renders this dialog so Total stays current. Extra expenses are added one at a time by
 * AddExpense into _model.PurchaseExpenses. SaveAsync checks the lines and the chosen references,
 * copies the lines and the computed totals into _model, and closes the dialog only when the call
 * succeeds.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Operations;
using IxdaLor.ERP.Web.Services.Reference;

namespace IxdaLor.ERP.Web.Components.Operations;

/// <summary>
/// فاتورة مشتريات جديدة: المورد والعملة وطريقة الدفع والمخزن من بيانات التجهيز، والأصناف بتاريخ
/// انتهائها، والمصروفات الإضافية، والمدفوع. تُحفظ معتمدة فتدخل أصنافها المخزن.
/// </summary>
public class PurchaseInvoiceFormDialog : ComponentBase
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IPurchaseInvoiceApi Api { get; set; } = null!;
    [Inject] private IExpenseApi ExpenseApi { get; set; } = null!;

    private PurchaseInvoicePreload _preload = new();
    /// <summary>
    /// Expense types as (id, name) pairs for the expense select; it stays empty when the expense
    /// list call fails, so no expense can then be chosen.
    /// </summary>
    private List<(Guid, string?)> _expenseTypes = [];
    private readonly PurchaseInvoiceForm _model = new();
    /// <summary>
    /// The rows edited by ItemLines; this one list feeds both Total and the detail lines SaveAsync
    /// writes into the model.
    /// </summary>
    private readonly List<ItemLines.Line> _lines = [];
    private DateTime? _date = DateTime.Now;
    /// <summary>
    /// The expense being entered; AddExpense resets it to Guid.Empty, and the value to 0, after
    /// each add.
    /// </summary>
    private Guid _expenseId;
    private decimal _expenseValue;
    private bool _loading = true;
    private bool _saving;

    /// <summary>
    /// Recomputed on every read as the sum of the line totals in the invoice currency, so two lines
    /// of 10 and 5.5 give 15.5; added expenses are not part of it.
    /// </summary>
    private decimal Total => _lines.Sum(l => l.Total);

    protected override async Task OnInitializedAsync()
    {
        var r = await Api.PreloadAsync();
        if (r.IsSuccess && r.Value is not null)
        {
            _preload = r.Value;
            // The Api numbers the invoice itself; the number shown is the one it will take.
            _model.Number = _preload.LastInvoiceNumber;
            // Each default is the first entry of its list, or Guid.Empty when the list is empty,
            // which the checks in SaveAsync do not accept.
            _model.CurrencyId = _preload.Currencies.FirstOrDefault()?.Id ?? Guid.Empty;
            _model.PaymentMethodId = _preload.PaymentMethods.FirstOrDefault()?.Id ?? Guid.Empty;
            _model.InventoryId = _preload.Inventorys.FirstOrDefault()?.Key ?? Guid.Empty;
        }
        else Snackbar.Add(r.Error ?? "تعذّر تحميل بيانات النموذج", Severity.Error);
        // The expense list is fetched even when the preload failed, so a failed preload still
        // leaves the expense select usable.
        var e = await ExpenseApi.ListAsync();
        if (e.IsSuccess && e.Value is not null) _expenseTypes = e.Value.Select(x => (x.Id, (string?)x.Name)).ToList();
        // Cleared only after both calls, which is what enables the Save button and replaces the
        // progress bar with the form.
        _loading = false;
    }

    /// <summary>
    /// Only the title is fixed text; BuildContent and BuildActions supply the body and the buttons
    /// and run again on every render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)(t => t.AddContent(2, "فاتورة مشتريات جديدة")));
        builder.AddAttribute(3, "DialogContent", (RenderFragment)BuildContent);
        builder.AddAttribute(4, "DialogActions", (RenderFragment)BuildActions);
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder b)
    {
        // While loading, the body is just the progress bar, so no field binds to the still-empty
        // preload.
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
            // Shown read-only: the number comes from the preload and the user cannot change it.
            g.AddContent(0, Fields.Cell(6, 2, "رقم الفاتورة", false, Fields.Number(this, _model.Number, v => _model.Number = v, readOnly: true)));
            // The date is nullable here; SaveAsync falls back to the current time when it is
            // cleared.
            g.AddContent(1, Fields.Cell(6, 3, "التاريخ", true, Fields.Date(this, _date, v => _date = v)));
            g.AddContent(2, Fields.Cell(12, 4, "المورد", true, Fields.Select(this, _model.AccountId, v => _model.AccountId = v,
                _preload.Accounts.Select(a => (a.Key, a.Value)))));
            g.AddContent(3, Fields.Cell(12, 3, "رقم فاتورة المورد", false, Fields.Text(this, _model.SupplierInvoiceNumber, v => _model.SupplierInvoiceNumber = v)));
            g.AddContent(4, Fields.Cell(6, 3, "العملة", true, Fields.Select(this, _model.CurrencyId, v => _model.CurrencyId = v,
                _preload.Currencies.Select(c => (c.Id, c.Name)))));
            g.AddContent(5, Fields.Cell(6, 3, "طريقة الدفع", true, Fields.Select(this, _model.PaymentMethodId, v => _model.PaymentMethodId = v,
                _preload.PaymentMethods.Select(p => (p.Id, p.Name)))));
            g.AddContent(6, Fields.Cell(6, 3, "المخزن", true, Fields.Select(this, _model.InventoryId, v => _model.InventoryId = v,
                _preload.Inventorys.Select(i => (i.Key, i.Value)))));
            g.AddContent(7, Fields.Cell(6, 3, "المدفوع", false, Fields.Number(this, _model.PaidValue, v => _model.PaidValue = v)));
            g.AddContent(8, Fields.Cell(12, 12, "ملاحظات", false, Fields.Text(this, _model.Note, v => _model.Note = v)));
        }));
        b.CloseComponent();

        b.OpenElement(5, "div");
        b.AddAttribute(6, "class", "mt-4");
        // WithExpiry asks ItemLines for an expiry date on each line, which SaveAsync copies into
        // ExpiryDate.
        b.OpenComponent<ItemLines>(7);
        b.AddComponentParameter(8, "Lines", _lines);
        b.AddComponentParameter(9, "WithExpiry", true);
        // ItemLines changes the shared _lines list, so this callback re-renders the dialog to
        // refresh Total and the totals text.
        b.AddComponentParameter(10, "LinesChanged", EventCallback.Factory.Create(this, StateHasChanged));
        b.CloseComponent();
        b.CloseElement();

        b.OpenComponent<MudGrid>(11);
        b.AddComponentParameter(12, "Spacing", 3);
        b.AddComponentParameter(13, "Class", "align-end mt-2");
        b.AddAttribute(14, "ChildContent", (RenderFragment)(g =>
        {
            // Offers the _expenseTypes pairs; nothing is added to the invoice until the button
            // below calls AddExpense.
            g.AddContent(0, Fields.Cell(12, 5, "المصروف", false, Fields.Select(this, _expenseId, v => _expenseId = v, _expenseTypes)));
            g.AddContent(1, Fields.Cell(6, 3, "قيمة المصروف", false, Fields.Number(this, _expenseValue, v => _expenseValue = v)));
            g.OpenComponent<MudItem>(2);
            g.AddComponentParameter(3, "xs", 6);
            g.AddComponentParameter(4, "sm", 4);
            g.AddAttribute(5, "ChildContent", (RenderFragment)(i =>
            {
                i.OpenComponent<MudButton>(0);
                i.AddComponentParameter(1, "Variant", Variant.Outlined);
                i.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddExpense));
                i.AddAttribute(3, "ChildContent", (RenderFragment)(t => t.AddContent(4, "إضافة مصروف")));
                i.CloseComponent();
            }));
            g.CloseComponent();
        }));
        b.CloseComponent();

        // One closable chip per added expense; closing a chip removes that exact entry from
        // _model.PurchaseExpenses and so also from the expense total.
        foreach (var expense in _model.PurchaseExpenses)
        {
            b.OpenComponent<MudChip<string>>(15);
            b.AddComponentParameter(16, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () => _model.PurchaseExpenses.Remove(expense)));
            b.AddAttribute(17, "ChildContent", (RenderFragment)(t => t.AddContent(18, $"{expense.Expense.Value}: {Fmt.Money(expense.Value)}")));
            b.CloseComponent();
        }

        b.OpenComponent<MudText>(19);
        b.AddComponentParameter(20, "Typo", Typo.h6);
        b.AddComponentParameter(21, "Class", "mt-4");
        // Shows the item total and the expense total separately, both in the invoice currency as
        // entered.
        b.AddAttribute(22, "ChildContent", (RenderFragment)(t => t.AddContent(23,
            $"الإجمالي: {Fmt.Money(Total)} — المصروفات: {Fmt.Money(_model.PurchaseExpenses.Sum(e => e.Value))}")));
        b.CloseComponent();
    }

    /// <summary>
    /// Cancel closes the dialog as cancelled; Save is disabled while the form is loading or a save
    /// is running.
    /// </summary>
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

    /// <summary>
    /// Adds the chosen expense to the invoice; a type left unchosen or a value of zero or less only
    /// warns. The same type can be added more than once, each time as its own entry.
    /// </summary>
    private void AddExpense()
    {
        if (_expenseId == Guid.Empty || _expenseValue <= 0)
        {
            Snackbar.Add("اختر المصروف وأدخل قيمته", Severity.Warning);
            return;
        }
        _model.PurchaseExpenses.Add(new PurchaseExpenseForm
        {
            Expense = new KeyValueRef { Key = _expenseId, Value = _expenseTypes.First(e => e.Item1 == _expenseId).Item2 },
            Value = _expenseValue,
        });
        (_expenseId, _expenseValue) = (Guid.Empty, 0m);
    }

    /// <summary>
    /// Both checks only warn and return, so the dialog stays open with everything entered.
    /// </summary>
    private async Task SaveAsync()
    {
        if (_lines.Count == 0)
        {
            Snackbar.Add("أضف صنفاً واحداً على الأقل", Severity.Warning);
            return;
        }
        var currency = _preload.Currencies.FirstOrDefault(c => c.Id == _model.CurrencyId);
        // The currency is found by id in the preload because its exchange rate is needed below; an
        // id matching no currency counts as not chosen.
        if (_model.AccountId == Guid.Empty || currency is null || _model.PaymentMethodId == Guid.Empty || _model.InventoryId == Guid.Empty)
        {
            Snackbar.Add("اختر المورد والعملة وطريقة الدفع والمخزن", Severity.Warning);
            return;
        }
        // Prices are entered in the invoice's currency; the local ("Liby") values are at its rate.
        var rate = currency.ExchangeRate;
        // Each ItemLines row becomes one invoice line; with a price of 10 and a rate of 4.8,
        // LibyPrice is 48.
        _model.PurchaseInvoicedetails = _lines.Select(l => new PurchaseInvoiceLineForm
        {
            ItemId = l.Item.Id, ItemName = l.Item.Name, MeasureUnitId = l.Unit.MeasureUnitId, Quantity = l.Quantity,
            Price = l.Price, LibyPrice = l.Price * rate, ExpiryDate = l.ExpiryDate,
        }).ToList();
        // The invoice date and the supplier's invoice date are both set from the single date
        // field.
        _model.Date = _model.SupplierInvoiceDate = _date ?? DateTime.Now;
        _model.NewExchangeRate = rate;
        // TotalPrice and TotelNet get the same value, since the form has no discount step between
        // them.
        _model.TotalPrice = _model.TotelNet = Total;
        // With Total 15.5 and rate 4.8 this is 74.4; the type test below compares PaidValue with
        // this local figure, so paying 74.4 gives type 1 and paying 50 gives type 2.
        _model.TotalPurchaseLiby = Total * rate;
        // The expenses are totalled separately and are not added to TotalPrice or
        // TotalPurchaseLiby.
        _model.TotelExpenses = _model.PurchaseExpenses.Sum(e => e.Value);
        // Paid in full is a cash invoice (1), otherwise the rest stays owed to the supplier (2).
        _model.Type = _model.PaidValue >= _model.TotalPurchaseLiby ? 1 : 2;

        // _saving is set around the call so the Save button shows its busy label and is disabled
        // while the request runs.
        _saving = true;
        var r = await Api.CreateAsync(_model);
        _saving = false;
        if (r.IsSuccess)
        {
            Snackbar.Add("تم حفظ فاتورة المشتريات", Severity.Success);
            // On success the dialog closes with Ok(true); on failure it stays open with the error
            // so the user can retry.
            MudDialog.Close(DialogResult.Ok(true));
        }
        else Snackbar.Add(r.Error ?? "تعذّر حفظ الفاتورة", Severity.Error);
    }
}
