/*
 * Shows a dialog for entering a new receipt or payment voucher, built directly with
 * RenderTreeBuilder. On initialization it fetches preload data for the voucher type: target
 * accounts, payment accounts, banks and a starting number. It then replaces the progress bar with
 * a form whose inputs write into private fields or straight into _model. SaveAsync checks the
 * required selections and the amount rule, copies the field values into _model and posts it
 * through IVoucherApi. The dialog closes with an Ok result only when that call succeeds, and
 * Cancel closes it as cancelled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Operations;

/// <summary>نموذج سند قبض/صرف.</summary>
public class VoucherFormDialog : ComponentBase
{
    /// <summary>
    /// These are inline SVG path markup strings handed to MudIcon and MudButton as icon content,
    /// and IsReceive chooses between the first two for the title.
    /// </summary>
    private const string ReceiveIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 5.41L18.59 4 7 15.59V9H5v10h10v-2H8.41z\"/>";
    private const string PayIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 5v2h6.59L4 18.59 5.41 20 17 8.41V15h2V5z\"/>";
    private const string SaveIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>";

    /// <summary>
    /// The enclosing MudBlazor dialog host supplies this instance, and Close and Cancel go through
    /// it to end the dialog and return a result to whoever opened it.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance? MudDialog { get; set; }
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IVoucherApi Api { get; set; } = null!;

    /// <summary>2 = قبض، غير ذلك = صرف.</summary>
    [Parameter] public int Type { get; set; } = 2;

    /// <summary>
    /// True only when Type is 2; any other value gets the pay title and account label and has no
    /// reserved switch.
    /// </summary>
    private bool IsReceive => Type == 2;

    /// <summary>
    /// Number, CheckNumber, Note and IsReserved are written into it directly by their inputs, while
    /// the remaining values are copied in only at save time.
    /// </summary>
    private VoucherForm _model = new();
    /// <summary>
    /// Starts as an empty instance so the selects and the search have something to enumerate, and
    /// it is replaced only when the preload call succeeds.
    /// </summary>
    private VoucherPreload _preload = new();
    private DateTime? _date = DateTime.Now;
    /// <summary>
    /// Stays true until OnInitializedAsync finishes, whether or not the preload succeeded; while it
    /// is true the content shows a progress bar and the save button stays disabled.
    /// </summary>
    private bool _loading = true;

    private VoucherAccountOption? _targetAccount;
    private Guid? _paymentAccountId;
    private Guid? _bankId;
    /// <summary>
    /// The amounts are held outside _model so OnValueChanged can compare paid with the old value
    /// before overwriting it, and so SaveAsync can validate all three together.
    /// </summary>
    private decimal _value;
    private decimal _paid;
    private decimal _discount;

    private MudForm _form = null!;
    private bool _saving;

    /// <summary>
    /// Plugs three render fragments into the MudDialog title, content and actions slots.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)RenderTitle);
        builder.AddAttribute(2, "DialogContent", (RenderFragment)RenderContent);
        builder.AddAttribute(3, "DialogActions", (RenderFragment)RenderActions);
        builder.CloseComponent();
    }

    private void RenderTitle(RenderTreeBuilder b)
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "d-flex align-center gap-2");
        b.OpenComponent<MudIcon>(2);
        b.AddComponentParameter(3, "Icon", IsReceive ? ReceiveIcon : PayIcon);
        b.AddComponentParameter(4, "Color", Color.Primary);
        b.CloseComponent();
        b.OpenComponent<MudText>(5);
        b.AddComponentParameter(6, "Typo", Typo.h6);
        b.AddComponentParameter(7, "Style", "font-weight:700;");
        b.AddAttribute(8, "ChildContent", (RenderFragment)(t => t.AddContent(0, IsReceive ? "سند قبض جديد" : "سند صرف جديد")));
        b.CloseComponent();
        b.CloseElement();
    }

    private void RenderContent(RenderTreeBuilder b)
    {
        // Returns before the form is emitted, so no input exists and _form is not captured until
        // loading ends.
        if (_loading)
        {
            b.OpenComponent<MudProgressLinear>(0);
            b.AddComponentParameter(1, "Indeterminate", true);
            b.AddComponentParameter(2, "Color", Color.Primary);
            b.CloseComponent();
            return;
        }

        b.OpenComponent<MudForm>(3);
        b.AddAttribute(4, "ChildContent", (RenderFragment)RenderFormBody);
        b.AddComponentReferenceCapture(5, r => _form = (MudForm)r);
        b.CloseComponent();
    }

    private void RenderFormBody(RenderTreeBuilder b)
    {
        b.OpenComponent<MudGrid>(0);
        b.AddComponentParameter(1, "Spacing", 3);
        b.AddAttribute(2, "ChildContent", (RenderFragment)RenderGridItems);
        b.CloseComponent();

        // The reserved-cheque switch appears only for receive vouchers, and for pay vouchers this
        // dialog leaves IsReserved untouched.
        if (IsReceive)
        {
            b.OpenElement(3, "div");
            b.AddAttribute(4, "class", "d-flex mt-2 px-1");
            b.OpenComponent<MudSwitch<bool>>(5);
            b.AddComponentParameter(6, "Label", "قبض محجوز (صك برسم التحصيل)");
            b.AddComponentParameter(7, "Color", Color.Primary);
            b.AddComponentParameter(8, "Value", _model.IsReserved);
            b.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => _model.IsReserved = v));
            b.CloseComponent();
            b.CloseElement();
        }
    }

    private void RenderGridItems(RenderTreeBuilder b)
    {
        // Each call passes a distinct region number, column widths for extra-small and small
        // screens, a label and a required marker; SaveAsync still runs its own required checks.
        AddField(b, 0, 6, 3, "الرقم", false, f =>
        {
            f.OpenComponent<MudNumericField<int>>(0);
            f.AddComponentParameter(1, "Variant", Variant.Outlined);
            f.AddComponentParameter(2, "Margin", Margin.Dense);
            f.AddComponentParameter(3, "HideSpinButtons", true);
            f.AddComponentParameter(4, "Value", _model.Number);
            f.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<int>(this, v => _model.Number = v));
            f.CloseComponent();
        });

        AddField(b, 1, 6, 3, "التاريخ", true, f =>
        {
            f.OpenComponent<MudDatePicker>(0);
            f.AddComponentParameter(1, "Variant", Variant.Outlined);
            f.AddComponentParameter(2, "Margin", Margin.Dense);
            f.AddComponentParameter(3, "Date", _date);
            f.AddComponentParameter(4, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, v => _date = v));
            f.CloseComponent();
        });

        // The label flips with IsReceive, and suggestions come from SearchTargetAsync over the
        // preloaded list rather than from a server call.
        AddField(b, 2, 12, 6, IsReceive ? "الحساب الدافع (المستلَم منه)" : "الحساب المستفيد (المصروف له)", true, f =>
        {
            f.OpenComponent<MudAutocomplete<VoucherAccountOption>>(0);
            f.AddComponentParameter(1, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<VoucherAccountOption>>>(SearchTargetAsync));
            f.AddComponentParameter(2, "ToStringFunc", new Func<VoucherAccountOption, string>(a => a?.Name ?? string.Empty));
            f.AddComponentParameter(3, "MaxItems", (int?)30);
            f.AddComponentParameter(4, "Dense", true);
            f.AddComponentParameter(5, "Clearable", true);
            f.AddComponentParameter(6, "Variant", Variant.Outlined);
            f.AddComponentParameter(7, "Margin", Margin.Dense);
            f.AddComponentParameter(8, "Placeholder", "ابحث عن الحساب...");
            f.AddComponentParameter(9, "Value", _targetAccount);
            f.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<VoucherAccountOption>(this, v => _targetAccount = v));
            f.CloseComponent();
        });

        AddField(b, 3, 12, 6, "طريقة الدفع / الخزينة", true, f =>
        {
            f.OpenComponent<MudSelect<Guid?>>(0);
            f.AddComponentParameter(1, "Variant", Variant.Outlined);
            f.AddComponentParameter(2, "Margin", Margin.Dense);
            f.AddComponentParameter(3, "Dense", true);
            f.AddComponentParameter(4, "Placeholder", "اختر الحساب");
            f.AddComponentParameter(5, "Value", _paymentAccountId);
            f.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, v => _paymentAccountId = v));
            // Adds one option per preloaded payment account, keyed by its Id, and the list is
            // empty when the preload failed.
            f.AddAttribute(7, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var p in _preload.PaymentAccounts)
                {
                    items.OpenComponent<MudSelectItem<Guid?>>(0);
                    items.AddComponentParameter(1, "Value", (Guid?)p.Id);
                    items.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(0, p.Name)));
                    items.CloseComponent();
                }
            }));
            f.CloseComponent();
        });

        AddField(b, 4, 12, 6, "البنك (للصكوك)", false, f =>
        {
            f.OpenComponent<MudSelect<Guid?>>(0);
            f.AddComponentParameter(1, "Variant", Variant.Outlined);
            f.AddComponentParameter(2, "Margin", Margin.Dense);
            f.AddComponentParameter(3, "Dense", true);
            f.AddComponentParameter(4, "Clearable", true);
            f.AddComponentParameter(5, "Placeholder", "بلا بنك");
            f.AddComponentParameter(6, "Value", _bankId);
            f.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, v => _bankId = v));
            // Banks are enumerated as key/value pairs: the key becomes the option value and the
            // value becomes its display text.
            f.AddAttribute(8, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var bank in _preload.Banks)
                {
                    items.OpenComponent<MudSelectItem<Guid?>>(0);
                    items.AddComponentParameter(1, "Value", (Guid?)bank.Key);
                    items.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(0, bank.Value)));
                    items.CloseComponent();
                }
            }));
            f.CloseComponent();
        });

        // Only the value field routes through OnValueChanged, so editing it can also move _paid,
        // while paid and discount just store what is typed.
        AddField(b, 5, 6, 4, "قيمة السند", true, f =>
            AddAmountField(f, _value, EventCallback.Factory.Create<decimal>(this, OnValueChanged)));

        AddField(b, 6, 6, 4, "المدفوع", false, f =>
            AddAmountField(f, _paid, EventCallback.Factory.Create<decimal>(this, v => _paid = v)));

        AddField(b, 7, 6, 4, "الخصم", false, f =>
            AddAmountField(f, _discount, EventCallback.Factory.Create<decimal>(this, v => _discount = v)));

        AddField(b, 8, 12, 6, "رقم الصك", false, f =>
            AddTextField(f, _model.CheckNumber, EventCallback.Factory.Create<string>(this, v => _model.CheckNumber = v)));

        AddField(b, 9, 12, 6, "ملاحظات", false, f =>
            AddTextField(f, _model.Note, EventCallback.Factory.Create<string>(this, v => _model.Note = v)));
    }

    /// <summary>عنصر شبكة يحوي حقلاً بعنوان.</summary>
    private static void AddField(RenderTreeBuilder b, int region, int xs, int sm, string label, bool required, RenderFragment input)
    {
        // Opening a region gives each call its own sequence-number space, so the same fixed
        // numbers inside can repeat across the ten calls without confusing the diff between
        // renders.
        b.OpenRegion(region);
        b.OpenComponent<MudItem>(0);
        b.AddComponentParameter(1, "xs", xs);
        b.AddComponentParameter(2, "sm", sm);
        b.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<FormField>(0);
            item.AddComponentParameter(1, "Label", label);
            // Required is passed only when true, which leaves FormField's own default in place
            // otherwise.
            if (required) item.AddComponentParameter(2, "Required", true);
            item.AddAttribute(3, "ChildContent", input);
            item.CloseComponent();
        }));
        b.CloseComponent();
        b.CloseRegion();
    }

    private static void AddAmountField(RenderTreeBuilder f, decimal value, EventCallback<decimal> changed)
    {
        f.OpenComponent<MudNumericField<decimal>>(0);
        f.AddComponentParameter(1, "Value", value);
        f.AddComponentParameter(2, "ValueChanged", changed);
        // Min 0 keeps the input from going negative, and Format 0.## shows up to two decimals
        // without trailing zeros, so 12.50 displays as 12.5.
        f.AddComponentParameter(3, "Min", 0m);
        f.AddComponentParameter(4, "Format", "0.##");
        f.AddComponentParameter(5, "Variant", Variant.Outlined);
        f.AddComponentParameter(6, "Margin", Margin.Dense);
        f.AddComponentParameter(7, "HideSpinButtons", true);
        f.CloseComponent();
    }

    private static void AddTextField(RenderTreeBuilder f, string? value, EventCallback<string> changed)
    {
        f.OpenComponent<MudTextField<string>>(0);
        f.AddComponentParameter(1, "Variant", Variant.Outlined);
        f.AddComponentParameter(2, "Margin", Margin.Dense);
        f.AddComponentParameter(3, "Value", value);
        f.AddComponentParameter(4, "ValueChanged", changed);
        f.CloseComponent();
    }

    private void RenderActions(RenderTreeBuilder b)
    {
        b.OpenComponent<MudButton>(0);
        b.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        b.AddComponentParameter(2, "Variant", Variant.Text);
        b.AddAttribute(3, "ChildContent", (RenderFragment)(t => t.AddContent(0, "إلغاء")));
        b.CloseComponent();

        b.OpenComponent<MudButton>(4);
        b.AddComponentParameter(5, "Variant", Variant.Filled);
        b.AddComponentParameter(6, "Color", Color.Primary);
        // Disabled while loading and while a save is in flight, which keeps a second click from
        // posting the same voucher twice.
        b.AddComponentParameter(7, "Disabled", _saving || _loading);
        b.AddComponentParameter(8, "StartIcon", SaveIcon);
        b.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        b.AddAttribute(10, "ChildContent", (RenderFragment)(t => t.AddContent(0, _saving ? "جارٍ الحفظ..." : "حفظ")));
        b.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        var r = await Api.PreloadAsync(Type);
        if (r.IsSuccess && r.Value is not null)
        {
            _preload = r.Value;
            // The form starts with the number the preload returns as MaxNumber, and the user can
            // still change it.
            _model.Number = _preload.MaxNumber;
            // Defaults to the first payment account, or to null when the list is empty, in which
            // case SaveAsync warns until one is chosen.
            _paymentAccountId = _preload.PaymentAccounts.FirstOrDefault()?.Id;
        }
        else
        {
            // On failure the empty preload stays, so the form still opens once _loading clears,
            // but the selects and the search have no entries.
            Snackbar.Add(r.Error ?? "تعذّر تحميل بيانات النموذج", Severity.Error);
        }
        _loading = false;
    }

    /// <summary>تغيّر القيمة: إن كان المدفوع مساوياً للقيمة أو صفراً يتزامن المدفوع معها.</summary>
    private void OnValueChanged(decimal v)
    {
        // Paid follows the value while it still mirrors it: with value 100 and paid 100, a new
        // value of 150 gives paid 150. A paid of 0 also follows, so changing the value from 0 to
        // 80 gives paid 80. A separately entered paid, such as 40 against 100, is kept when the
        // value changes.
        if (_paid == _value) _paid = v;
        else if (_paid == 0) _paid = v;
        // Value is updated last because the checks above compare paid against the old value.
        _value = v;
    }

    /// <summary>بحث محلي في الحسابات المستهدفة (Autocomplete).</summary>
    private Task<IEnumerable<VoucherAccountOption>> SearchTargetAsync(string term, CancellationToken ct)
    {
        // Searches only the preloaded list and does not consult the cancellation token.
        IEnumerable<VoucherAccountOption> src = _preload.TargetAccounts;
        // A blank or whitespace term returns the first 30 accounts unfiltered; otherwise names are
        // matched case-insensitively and accounts with a null name are dropped.
        if (!string.IsNullOrWhiteSpace(term))
            src = src.Where(a => a.Name?.Contains(term, StringComparison.OrdinalIgnoreCase) == true);
        return Task.FromResult(src.Take(30));
    }

    private async Task SaveAsync()
    {
        // The checks run in this order and stop at the first failure with a warning, leaving
        // _model unchanged.
        if (_targetAccount is null) { Snackbar.Add("اختر الحساب", Severity.Warning); return; }
        if (_paymentAccountId is null) { Snackbar.Add("اختر طريقة الدفع", Severity.Warning); return; }
        if (_value <= 0) { Snackbar.Add("أدخل قيمة السند", Severity.Warning); return; }
        // Paid plus discount may equal the value but not exceed it: value 100, paid 70 and
        // discount 30 passes, while paid 80 and discount 30 makes 110 and is rejected.
        if (_paid + _discount > _value)
        { Snackbar.Add("المدفوع + الخصم أكبر من قيمة السند", Severity.Warning); return; }

        _model.Type = Type;
        // A cleared date picker falls back to the moment of saving.
        _model.Date = _date ?? DateTime.Now;
        _model.Value = _value;
        _model.Paid = _paid;
        _model.Discount = _discount;
        _model.TargetAccountId = _targetAccount.Id;
        _model.PaymentAccountId = _paymentAccountId.Value;
        _model.BankId = _bankId;
        // _saving is set before the await, so the render that runs while CreateAsync is pending
        // shows the saving label and disables the button.
        _saving = true;
        var r = await Api.CreateAsync(_model);
        _saving = false;
        if (r.IsSuccess)
        {
            Snackbar.Add("تم حفظ السند", Severity.Success);
            // Closing with Ok(true) only on success lets the opener tell a saved voucher apart
            // from a cancel, and on failure the dialog stays open with the entered data.
            MudDialog!.Close(DialogResult.Ok(true));
        }
        else
        {
            Snackbar.Add(r.Error ?? "تعذّر حفظ السند", Severity.Error);
        }
    }

    /// <summary>
    /// Ends the dialog with a cancelled result and sends nothing to the API.
    /// </summary>
    private void Cancel() => MudDialog!.Cancel();
}
