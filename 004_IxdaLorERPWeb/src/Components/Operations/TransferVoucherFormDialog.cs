/*
 * A MudBlazor dialog for creating a transfer voucher, with source and target accounts, an amount,
 * a paid amount, a number, a date and a note. On initialisation it asks the API for preload data
 * for the voucher type, which supplies the account choices and a starting number, and it shows a
 * progress bar until that call returns. The render tree is built by hand in code: the title, the
 * content and the action buttons are separate fragments, and the fields sit in a grid. Save runs
 * the local checks in a fixed order, copies the held values into the form model, posts it through
 * the API, and closes the dialog with an OK result only when the API reports success.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Operations
{
    /// <summary>
    /// سند مناقلة (قبض أو صرف) مع اختيار حسابين:
    /// من حساب (المُحوَّل منه) وإلى حساب (المُحوَّل إليه).
    /// </summary>
    public class TransferVoucherFormDialog : ComponentBase
    {
        private const string TransferIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M22 12c0-5.52-4.48-10-10-10S2 6.48 2 12s4.48 10 10 10 10-4.48 10-10zm-7-5.5l3.5 3.5-3.5 3.5V11h-4V9h4V6.5zm-6 11L5.5 14 9 10.5V13h4v2H9v2.5z\"/>";
        private const string SaveIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>";

        [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;
        [Inject] private ISnackbar Snackbar { get; set; } = null!;
        [Inject] private ITransferVoucherApi Api { get; set; } = null!;

        /// <summary>
        /// Voucher type, defaulting to 1. It is sent to the preload call and copied into the model
        /// on save, and only the value 2 switches the title to the receive wording.
        /// </summary>
        [Parameter] public int Type { get; set; } = 1;

        /// <summary>
        /// Number and Note are bound straight onto the model, while the other inputs live in the
        /// fields below and are copied into the model only inside SaveAsync.
        /// </summary>
        private TransferVoucherForm _model = new();
        private TransferVoucherPreload _preload = new();
        /// <summary>
        /// The date is set when the dialog is constructed, so a dialog left open keeps that moment
        /// unless the user changes it.
        /// </summary>
        private DateTime? _date = DateTime.Now;
        /// <summary>
        /// Starts true so the first render shows the progress bar instead of a form whose account
        /// lists are not loaded yet.
        /// </summary>
        private bool _loading = true;

        private Guid? _targetAccountId;   // المُحوَّل إليه
        private Guid? _paymentAccountId;  // المُحوَّل منه
        private decimal _value;
        /// <summary>
        /// The paid amount is tied to _value through OnValueChanged until the user gives it a
        /// different non-zero amount.
        /// </summary>
        private decimal _paid;
        private MudForm _form = null!;
        private bool _saving;

        private bool IsReceive => Type == 2;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Blazor diffs by sequence number inside each fragment, so the numbers must stay
            // constant per call site, and nested lambdas may reuse small numbers.
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
            {
                title.OpenElement(2, "div");
                title.AddAttribute(3, "class", "d-flex align-center gap-2");
                title.OpenComponent<MudIcon>(4);
                title.AddComponentParameter(5, "Icon", TransferIcon);
                title.AddComponentParameter(6, "Color", Color.Primary);
                title.CloseComponent();
                title.OpenComponent<MudText>(8);
                title.AddComponentParameter(9, "Typo", Typo.h6);
                title.AddComponentParameter(10, "Style", "font-weight:700;");
                title.AddAttribute(11, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(12, IsReceive ? "سند مناقلة قبض" : "سند مناقلة صرف")));
                title.CloseComponent();
                title.CloseElement();
            }));
            builder.AddAttribute(13, "DialogContent", (RenderFragment)BuildContent);
            builder.AddAttribute(138, "DialogActions", (RenderFragment)BuildActions);
            builder.CloseComponent();
        }

        private void BuildContent(RenderTreeBuilder builder)
        {
            // Returning early skips the MudForm, so _form is not assigned until the first render
            // after loading ends.
            if (_loading)
            {
                builder.OpenComponent<MudProgressLinear>(14);
                builder.AddComponentParameter(15, "Indeterminate", true);
                builder.AddComponentParameter(16, "Color", Color.Primary);
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudForm>(17);
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<MudGrid>(19);
                form.AddComponentParameter(20, "Spacing", 3);
                form.AddAttribute(21, "ChildContent", (RenderFragment)BuildFields);
                form.CloseComponent();
            }));
            // Stores the rendered MudForm instance in _form each time the form is rendered.
            builder.AddComponentReferenceCapture(137, reference => _form = (MudForm)reference);
            builder.CloseComponent();
        }

        private void BuildFields(RenderTreeBuilder builder)
        {
            // Arguments are the xs and sm column spans on MudGrid's 12-column grid. For example, 6
            // and 3 give half width on extra-small screens and a quarter from small screens up.
            AddField(builder, 6, 3, "الرقم", false, input =>
            {
                input.OpenComponent<MudNumericField<int>>(0);
                input.AddComponentParameter(1, "Variant", Variant.Outlined);
                input.AddComponentParameter(2, "Margin", Margin.Dense);
                input.AddComponentParameter(3, "HideSpinButtons", true);
                input.AddComponentParameter(4, "Value", _model.Number);
                input.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<int>(this, v => { _model.Number = v; }));
                input.CloseComponent();
            });

            AddField(builder, 6, 3, "التاريخ", true, input =>
            {
                input.OpenComponent<MudDatePicker>(0);
                input.AddComponentParameter(1, "Variant", Variant.Outlined);
                input.AddComponentParameter(2, "Margin", Margin.Dense);
                input.AddComponentParameter(3, "Date", _date);
                input.AddComponentParameter(4, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, v => { _date = v; }));
                input.CloseComponent();
            });

            // Both account pickers take their items from the same PaymentAccounts list, so the
            // same account can be picked twice; SaveAsync rejects that case.
            AddField(builder, 12, 6, "من حساب (المُحوَّل منه)", true,
                AccountSelect(_paymentAccountId, v => { _paymentAccountId = v; }));

            AddField(builder, 12, 6, "إلى حساب (المُحوَّل إليه)", true,
                AccountSelect(_targetAccountId, v => { _targetAccountId = v; }));

            AddField(builder, 6, 4, "القيمة", true, input =>
            {
                input.OpenComponent<MudNumericField<decimal>>(0);
                input.AddComponentParameter(1, "Value", _value);
                // Routed through OnValueChanged rather than a plain setter so the paid amount can
                // follow the value.
                input.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<decimal>(this, OnValueChanged));
                input.AddComponentParameter(3, "Min", 0m);
                input.AddComponentParameter(4, "Format", "0.##");
                input.AddComponentParameter(5, "Variant", Variant.Outlined);
                input.AddComponentParameter(6, "Margin", Margin.Dense);
                input.AddComponentParameter(7, "HideSpinButtons", true);
                input.CloseComponent();
            });

            AddField(builder, 6, 4, "المدفوع", false, input =>
            {
                input.OpenComponent<MudNumericField<decimal>>(0);
                input.AddComponentParameter(1, "Min", 0m);
                input.AddComponentParameter(2, "Format", "0.##");
                input.AddComponentParameter(3, "Variant", Variant.Outlined);
                input.AddComponentParameter(4, "Margin", Margin.Dense);
                input.AddComponentParameter(5, "HideSpinButtons", true);
                input.AddComponentParameter(6, "Value", _paid);
                input.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { _paid = v; }));
                input.CloseComponent();
            });

            AddField(builder, 12, 4, "ملاحظات", false, input =>
            {
                input.OpenComponent<MudTextField<string>>(0);
                input.AddComponentParameter(1, "Variant", Variant.Outlined);
                input.AddComponentParameter(2, "Margin", Margin.Dense);
                input.AddComponentParameter(3, "Value", _model.Note);
                input.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, v => { _model.Note = v; }));
                input.CloseComponent();
            });
        }

        /// <summary>
        /// Wraps one input in a grid item and a labelled FormField. The Required parameter is set
        /// only when required is true; otherwise FormField keeps its own default.
        /// </summary>
        private static void AddField(RenderTreeBuilder builder, int xs, int sm, string label, bool required, RenderFragment input)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", xs);
            builder.AddComponentParameter(2, "sm", sm);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<FormField>(4);
                item.AddComponentParameter(5, "Label", label);
                if (required) item.AddComponentParameter(6, "Required", true);
                item.AddAttribute(7, "ChildContent", input);
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The current value is captured when the fragment is built, and the fragment is rebuilt on
        /// every render, so the select always receives the latest field value.
        /// </summary>
        private RenderFragment AccountSelect(Guid? value, Action<Guid?> setValue) => select =>
        {
            select.OpenComponent<MudSelect<Guid?>>(0);
            select.AddComponentParameter(1, "Variant", Variant.Outlined);
            select.AddComponentParameter(2, "Margin", Margin.Dense);
            select.AddComponentParameter(3, "Dense", true);
            select.AddComponentParameter(4, "Placeholder", "اختر الحساب");
            select.AddComponentParameter(5, "Value", value);
            // Creating the callback against this makes the component re-render after the setter
            // runs, so the chosen account shows up in the select.
            select.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, setValue));
            select.AddAttribute(7, "ChildContent", (RenderFragment)(items =>
            {
                foreach (var p in _preload.PaymentAccounts)
                {
                    items.OpenComponent<MudSelectItem<Guid?>>(8);
                    // The cast matches the item type to the select's Guid? type parameter, so a
                    // selected item sets the same value type the select holds.
                    items.AddComponentParameter(9, "Value", (Guid?)p.Id);
                    items.AddAttribute(10, "ChildContent", (RenderFragment)(text => text.AddContent(11, p.Name)));
                    items.CloseComponent();
                }
            }));
            select.CloseComponent();
        };

        private void BuildActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(139);
            builder.AddComponentParameter(140, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MudDialog.Cancel()));
            builder.AddComponentParameter(141, "Variant", Variant.Text);
            builder.AddAttribute(142, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(143, "إلغاء")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(145);
            builder.AddComponentParameter(146, "Variant", Variant.Filled);
            builder.AddComponentParameter(147, "Color", Color.Primary);
            // Save stays disabled while the preload is still running or a save is in progress,
            // which blocks a second submit during the API call.
            builder.AddComponentParameter(148, "Disabled", _saving || _loading);
            builder.AddComponentParameter(149, "StartIcon", SaveIcon);
            builder.AddComponentParameter(150, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            builder.AddAttribute(151, "ChildContent", (RenderFragment)(text => text.AddContent(152, _saving ? "جارٍ الحفظ..." : "حفظ")));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // A failed preload only shows an error and leaves the default-constructed preload in
            // place. Loading still ends afterwards, so the form renders either way.
            var r = await Api.PreloadAsync(Type);
            if (r.IsSuccess && r.Value is not null)
            {
                _preload = r.Value;
                // The voucher number starts at the preload's MaxNumber, and the user can still
                // edit it.
                _model.Number = _preload.MaxNumber;
            }
            else
            {
                Snackbar.Add(r.Error ?? "تعذّر تحميل بيانات النموذج", Severity.Error);
            }
            _loading = false;
        }

        // payment follows value while it hasn't been edited independently.
        private void OnValueChanged(decimal v)
        {
            // Worked example: with value 100 and paid 100, typing 150 moves paid to 150. With paid
            // set to 40, the same change leaves paid at 40. With paid at 0, paid becomes 150.
            if (_paid == _value || _paid == 0m) _paid = v;
            _value = v;
        }

        /// <summary>
        /// Each check returns after its own warning, so the user sees only the first problem found,
        /// in this order: source account, target account, identical accounts, non-positive value,
        /// paid above value.
        /// </summary>
        private async Task SaveAsync()
        {
            if (_paymentAccountId is null)
            {
                Snackbar.Add("اختر الحساب المُحوَّل منه", Severity.Warning);
                return;
            }
            if (_targetAccountId is null)
            {
                Snackbar.Add("اختر الحساب المُحوَّل إليه", Severity.Warning);
                return;
            }
            if (_paymentAccountId == _targetAccountId)
            {
                Snackbar.Add("الحسابان متطابقان — اختر حسابين مختلفين", Severity.Warning);
                return;
            }
            if (_value <= 0m)
            {
                Snackbar.Add("أدخل قيمة المناقلة", Severity.Warning);
                return;
            }
            // Paid may equal the value or be zero. For example, value 100 with paid 120 is
            // rejected, while paid 100 or 0 passes.
            if (_paid > _value)
            {
                Snackbar.Add("المدفوع أكبر من قيمة المناقلة", Severity.Warning);
                return;
            }

            _model.Type = Type;
            // A cleared date picker gives null, and in that case the save time is used.
            _model.Date = _date ?? DateTime.Now;
            _model.Value = _value;
            _model.Paid = _paid;
            // The earlier null checks guarantee that both account ids have values before .Value is
            // read.
            _model.TargetAccountId = _targetAccountId.Value;
            _model.PaymentAccountId = _paymentAccountId.Value;

            // Blazor re-renders when the awaited call yields, so the button shows the saving text
            // and stays disabled until the API responds.
            _saving = true;
            var r = await Api.CreateAsync(_model);
            _saving = false;

            if (r.IsSuccess)
            {
                Snackbar.Add("تم حفظ سند المناقلة", Severity.Success);
                // The dialog closes with an OK result only on success. On failure it stays open
                // with the entered values kept, so the user can try again.
                MudDialog.Close(DialogResult.Ok(true));
            }
            else
            {
                Snackbar.Add(r.Error ?? "تعذّر حفظ السند", Severity.Error);
            }
        }
    }
}
