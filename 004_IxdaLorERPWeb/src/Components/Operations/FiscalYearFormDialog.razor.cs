/*
 * Builds an add-fiscal-year dialog by hand with a RenderTreeBuilder: a form with a required code
 * text field and two date pickers, plus Cancel and Save buttons. The code binds to _model.Code,
 * while the dates live in _start and _end and are copied into _model only when saving. Save
 * validates the captured MudForm, checks the date range, posts _model through
 * IFiscalYearApi.CreateAsync, and then either closes the cascaded dialog with a true result or
 * shows the error in a snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Operations;

/// <summary>
/// Has no .razor markup of its own, so every element and component is emitted in BuildRenderTree.
/// </summary>
public class FiscalYearFormDialog : ComponentBase
{
    /// <summary>
    /// SVG markup passed straight to MudIcon.Icon in the title; it is not a MudBlazor icon name.
    /// </summary>
    private const string CalendarIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18h-2v-2h2V18z\"/></g>";
    private const string SaveIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>";

    /// <summary>
    /// Supplied by MudBlazor's dialog host as a cascading value, so Close and Cancel work only when
    /// this component is opened through the dialog service.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    /// <summary>
    /// The only call into the backend; its ApiResult decides whether the dialog closes.
    /// </summary>
    [Inject] private IFiscalYearApi Api { get; set; } = default!;

    /// <summary>
    /// Readonly, so one instance lives as long as the dialog; a failed save leaves its values in
    /// place for another try.
    /// </summary>
    private readonly FiscalYearForm _model = new();
    private MudForm _form = default!;
    /// <summary>
    /// Defaults to the whole of next calendar year: if the current year is N, the range starts on 1
    /// January of N+1 and ends on 31 December of N+1. The values are nullable because the pickers
    /// can clear them.
    /// </summary>
    private DateTime? _start = new(DateTime.Now.Year + 1, 1, 1);
    private DateTime? _end = new(DateTime.Now.Year + 1, 12, 31);
    /// <summary>
    /// Read by the Save button for both its Disabled state and its caption, and set only around the
    /// CreateAsync call.
    /// </summary>
    private bool _saving;

    /// <summary>
    /// Sequence numbers must stay fixed for each call site, because the renderer diffs by them;
    /// renumbering or reusing them while editing breaks how updates are matched.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);

        builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenElement(2, "div");
            title.AddAttribute(3, "class", "d-flex align-center gap-2");
            title.OpenComponent<MudIcon>(4);
            title.AddComponentParameter(5, "Icon", CalendarIcon);
            title.AddComponentParameter(6, "Color", Color.Primary);
            title.CloseComponent();
            title.OpenComponent<MudText>(8);
            title.AddComponentParameter(9, "Typo", Typo.h6);
            title.AddComponentParameter(10, "Style", "font-weight:700;");
            title.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(12, "إضافة سنة مالية")));
            title.CloseComponent();
            title.CloseElement();
        }));

        // The reference capture at the end of this fragment is what fills _form, so SaveAsync
        // needs the form to have rendered at least once.
        builder.AddAttribute(13, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudForm>(14);
            content.AddAttribute(15, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<MudGrid>(16);
                form.AddComponentParameter(17, "Spacing", 3);
                form.AddAttribute(18, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(19);
                    grid.AddComponentParameter(20, "xs", 12);
                    grid.AddComponentParameter(21, "sm", 4);
                    grid.AddAttribute(22, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<FormField>(23);
                        item.AddComponentParameter(24, "Label", "الرمز");
                        item.AddComponentParameter(25, "Required", true);
                        item.AddAttribute(26, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<MudTextField<string>>(27);
                            field.AddComponentParameter(28, "Variant", Variant.Outlined);
                            field.AddComponentParameter(29, "Margin", Margin.Dense);
                            field.AddComponentParameter(30, "Placeholder", "مثال: FY2027");
                            field.AddComponentParameter(31, "Required", true);
                            field.AddComponentParameter(32, "RequiredError", "الرمز مطلوب");
                            // Immediate pushes each keystroke into _model.Code instead of waiting
                            // for blur, so the Required check sees the current text when Save is
                            // clicked.
                            field.AddComponentParameter(33, "Immediate", true);
                            field.AddComponentParameter(34, "Value", _model.Code);
                            field.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Code = value));
                            field.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(37);
                    grid.AddComponentParameter(38, "xs", 6);
                    grid.AddComponentParameter(39, "sm", 4);
                    grid.AddAttribute(40, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<FormField>(41);
                        item.AddComponentParameter(42, "Label", "من تاريخ");
                        item.AddComponentParameter(43, "Required", true);
                        item.AddAttribute(44, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<MudDatePicker>(45);
                            field.AddComponentParameter(46, "Variant", Variant.Outlined);
                            field.AddComponentParameter(47, "Margin", Margin.Dense);
                            // Two-way binding written out by hand: Date reads _start and
                            // DateChanged writes it back. The form's required-field validation
                            // does not cover the dates, so SaveAsync checks them itself.
                            field.AddComponentParameter(48, "Date", _start);
                            field.AddComponentParameter(49, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => _start = value));
                            field.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(51);
                    grid.AddComponentParameter(52, "xs", 6);
                    grid.AddComponentParameter(53, "sm", 4);
                    grid.AddAttribute(54, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<FormField>(55);
                        item.AddComponentParameter(56, "Label", "إلى تاريخ");
                        item.AddComponentParameter(57, "Required", true);
                        item.AddAttribute(58, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<MudDatePicker>(59);
                            field.AddComponentParameter(60, "Variant", Variant.Outlined);
                            field.AddComponentParameter(61, "Margin", Margin.Dense);
                            field.AddComponentParameter(62, "Date", _end);
                            field.AddComponentParameter(63, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => _end = value));
                            field.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                form.CloseComponent();
            }));
            // Must follow the component's attributes and child content, because the builder only
            // accepts a reference capture after all of the component's attributes.
            content.AddComponentReferenceCapture(64, reference => _form = (MudForm)reference);
            content.CloseComponent();
        }));

        builder.AddAttribute(65, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(66);
            actions.AddComponentParameter(67, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddComponentParameter(68, "Variant", Variant.Text);
            actions.AddAttribute(69, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(70, "إلغاء")));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(72);
            actions.AddComponentParameter(73, "Variant", Variant.Filled);
            actions.AddComponentParameter(74, "Color", Color.Primary);
            // Disabling while _saving is meant to prevent a second CreateAsync from a repeated
            // click.
            actions.AddComponentParameter(75, "Disabled", _saving);
            actions.AddComponentParameter(76, "StartIcon", SaveIcon);
            actions.AddComponentParameter(77, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            actions.AddAttribute(78, "ChildContent", (RenderFragment)(text => text.AddContent(79, _saving ? "جارٍ الحفظ..." : "حفظ")));
            actions.CloseComponent();
        }));

        builder.CloseComponent();
    }

    /// <summary>
    /// The steps run in this order: form validation, then the date check, then the API call, so an
    /// invalid form or bad range never reaches the backend.
    /// </summary>
    private async Task SaveAsync()
    {
        // Validate runs the field rules (here the required code), and IsValid is read only after
        // it completes.
        await _form.Validate();
        if (!_form.IsValid) return;
        // The end must be strictly after the start. For example, picking the same day for both
        // fails the check and shows a warning, and a cleared picker (null) does the same. The
        // dialog stays open in both cases.
        if (_start is null || _end is null || _end <= _start) { Snackbar.Add("تحقّق من التاريخين (النهاية بعد البداية)", Severity.Warning); return; }

        // The dates reach the model only here, after the null check, so .Value cannot throw.
        _model.StartDate = _start.Value; _model.EndDate = _end.Value;
        _saving = true;
        // _saving is set just before the awaited call and cleared once it returns, whether the
        // result reports success or not.
        ApiResult<object> res = await Api.CreateAsync(_model);
        _saving = false;

        // On success the dialog closes with DialogResult.Ok(true) for the caller to await. On
        // failure the server's Error text is shown, or a fixed message when it is null, and the
        // dialog stays open.
        if (res.IsSuccess) { Snackbar.Add("تمت إضافة السنة المالية", Severity.Success); MudDialog.Close(DialogResult.Ok(true)); }
        else Snackbar.Add(res.Error ?? "تعذّر الحفظ", Severity.Error);
    }

    /// <summary>
    /// Closes the dialog as canceled without calling the API, discarding anything typed.
    /// </summary>
    private void Cancel() => MudDialog.Cancel();
}
