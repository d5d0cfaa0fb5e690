/*
 * Shows a dialog that adds or edits an expense made of a name and a classification, building its
 * MudBlazor markup by hand in BuildRenderTree. OnInitialized copies Existing into _model, and the
 * text field and select write their changes back into _model through ValueChanged callbacks.
 * SaveAsync validates the MudForm captured during rendering, then calls Api.UpdateAsync when Id is
 * set or Api.CreateAsync otherwise. On success it closes the dialog with Ok(true); on failure it
 * shows the error in a snackbar. _saving disables the save button and switches its label while the
 * request is pending.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Services.Reference;
using IxdaLor.ERP.Web.Contracts.Reference;

namespace IxdaLor.ERP.Web.Components.Reference;

public partial class ExpenseFormDialog : ComponentBase
{
    private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm-2 10h-4v4h-2v-4H7v-2h4V7h2v4h4v2z\"/>";
    private const string ReceiptIcon = "<path d=\"M0,0h24v24H0V0z\" fill=\"none\"/><g><path d=\"M19.5,3.5L18,2l-1.5,1.5L15,2l-1.5,1.5L12,2l-1.5,1.5L9,2L7.5,3.5L6,2v14H3v3c0,1.66,1.34,3,3,3h12c1.66,0,3-1.34,3-3V2 L19.5,3.5z M19,19c0,0.55-0.45,1-1,1s-1-0.45-1-1v-3H8V5h11V19z\"/><rect height=\"2\" width=\"6\" x=\"9\" y=\"7\"/><rect height=\"2\" width=\"2\" x=\"16\" y=\"7\"/><rect height=\"2\" width=\"6\" x=\"9\" y=\"10\"/><rect height=\"2\" width=\"2\" x=\"16\" y=\"10\"/></g>";
    private const string SaveIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>";

    /// <summary>
    /// Cascaded by the dialog host; SaveAsync and Cancel close the dialog only through this
    /// instance.
    /// </summary>
    [CascadingParameter] private MudBlazor.IMudDialogInstance MudDialog { get; set; } = default!;
    [Parameter] public Guid? Id { get; set; }
    /// <summary>Editing an existing row when its id is given, adding otherwise.</summary>
    private bool IsEdit => Id.HasValue;
    /// <summary>
    /// Read only in OnInitialized to seed the form, so a later change to this parameter does not
    /// refresh _model. Edit mode is decided by Id alone, so an Id without Existing edits that row
    /// starting from an empty form.
    /// </summary>
    [Parameter] public ExpenseRow? Existing { get; set; }
    [Inject] private MudBlazor.ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IExpenseApi Api { get; set; } = default!;

    /// <summary>
    /// Holds the values being typed. For an edit it is a fresh copy, so the caller's Existing row
    /// stays unchanged if the dialog is cancelled or the save fails.
    /// </summary>
    private ExpenseForm _model = new();
    /// <summary>
    /// Assigned by the component reference capture inside DialogContent during rendering; SaveAsync
    /// depends on that render having happened.
    /// </summary>
    private MudBlazor.MudForm _form = default!;
    private bool _saving;

    /// <summary>
    /// Sequence numbers are fixed literals, which Blazor's diffing relies on to match nodes between
    /// renders; any new node needs its own unused literal, and gaps in the numbering are harmless.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenElement(2, "div");
            title.AddAttribute(3, "class", "d-flex align-center gap-2");
            title.OpenComponent<MudIcon>(4);
            // The title icon and the heading text below both switch on IsEdit, so add and edit
            // share one layout.
            title.AddComponentParameter(5, "Icon", IsEdit ? EditIcon : AddIcon);
            title.AddComponentParameter(6, "Color", Color.Primary);
            title.CloseComponent();
            title.OpenComponent<MudText>(8);
            title.AddComponentParameter(9, "Typo", Typo.h6);
            title.AddComponentParameter(10, "Style", "font-weight:700;");
            title.AddAttribute(11, "ChildContent", (RenderFragment)(text =>
                text.AddContent(12, IsEdit ? "تعديل مصروف" : "إضافة مصروف")));
            title.CloseComponent();
            title.CloseElement();
        }));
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
                    grid.AddComponentParameter(21, "sm", 7);
                    grid.AddAttribute(22, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<FormField>(23);
                        item.AddComponentParameter(24, "Label", "اسم المصروف");
                        item.AddComponentParameter(25, "Required", true);
                        item.AddAttribute(26, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<MudTextField<string>>(27);
                            field.AddComponentParameter(28, "Variant", Variant.Outlined);
                            field.AddComponentParameter(29, "Margin", Margin.Dense);
                            field.AddComponentParameter(30, "Placeholder", "مثال: نقل");
                            // Required and RequiredError are checked when SaveAsync calls
                            // _form.Validate, and the message appears under the field.
                            field.AddComponentParameter(31, "Required", true);
                            field.AddComponentParameter(32, "RequiredError", "الاسم مطلوب");
                            field.AddComponentParameter(33, "Adornment", Adornment.Start);
                            field.AddComponentParameter(34, "AdornmentIcon", ReceiptIcon);
                            field.AddComponentParameter(35, "AdornmentColor", Color.Primary);
                            // Immediate pushes every keystroke through ValueChanged, so
                            // _model.Name is current even if Save is clicked without leaving the
                            // field first.
                            field.AddComponentParameter(36, "Immediate", true);
                            // Value plus ValueChanged forms the two-way binding by hand: the field
                            // shows _model.Name and writes edits back through the lambda.
                            field.AddComponentParameter(37, "Value", _model.Name);
                            field.AddComponentParameter(38, "ValueChanged",
                                EventCallback.Factory.Create<string>(this, value => _model.Name = value));
                            field.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(40);
                    grid.AddComponentParameter(41, "xs", 12);
                    grid.AddComponentParameter(42, "sm", 5);
                    grid.AddAttribute(43, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<FormField>(44);
                        item.AddComponentParameter(45, "Label", "التصنيف");
                        item.AddComponentParameter(46, "Required", true);
                        item.AddAttribute(47, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<MudSelect<ExpenseClassification>>(48);
                            field.AddComponentParameter(49, "Variant", Variant.Outlined);
                            field.AddComponentParameter(50, "Margin", Margin.Dense);
                            field.AddComponentParameter(51, "Dense", true);
                            field.AddComponentParameter(52, "AnchorOrigin", Origin.BottomCenter);
                            // Same manual two-way binding for the classification; the select
                            // starts on whatever value _model already holds.
                            field.AddComponentParameter(53, "Value", _model.Classification);
                            field.AddComponentParameter(54, "ValueChanged",
                                EventCallback.Factory.Create<ExpenseClassification>(this, value => _model.Classification = value));
                            field.AddAttribute(55, "ChildContent", (RenderFragment)(options =>
                            {
                                // Two options are offered, and each maps a fixed label to one
                                // ExpenseClassification member.
                                options.OpenComponent<MudSelectItem<ExpenseClassification>>(56);
                                options.AddComponentParameter(57, "Value", ExpenseClassification.GeneralExpenses);
                                options.AddAttribute(58, "ChildContent", (RenderFragment)(label =>
                                    label.AddMarkupContent(59, "مصروفات عامة")));
                                options.CloseComponent();

                                options.OpenComponent<MudSelectItem<ExpenseClassification>>(61);
                                options.AddComponentParameter(62, "Value", ExpenseClassification.ShippingExpenses);
                                options.AddAttribute(63, "ChildContent", (RenderFragment)(label =>
                                    label.AddMarkupContent(64, "مصاريف الشحن")));
                                options.CloseComponent();
                            }));
                            field.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                form.CloseComponent();
            }));
            // Registered on the MudForm between its open and close, so _form points at the live
            // form after each render.
            content.AddComponentReferenceCapture(65, value => _form = (MudForm)value);
            content.CloseComponent();
        }));
        builder.AddAttribute(66, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(67);
            actions.AddComponentParameter(68, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddComponentParameter(69, "Variant", Variant.Text);
            actions.AddAttribute(70, "ChildContent", (RenderFragment)(text =>
                text.AddMarkupContent(71, "إلغاء")));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(73);
            actions.AddComponentParameter(74, "Variant", Variant.Filled);
            actions.AddComponentParameter(75, "Color", Color.Primary);
            // Blazor re-renders when the click handler first yields at an await, so the button
            // shows disabled while the API call is pending, which blocks a second click.
            actions.AddComponentParameter(76, "Disabled", _saving);
            actions.AddComponentParameter(77, "StartIcon", SaveIcon);
            actions.AddComponentParameter(78, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            actions.AddAttribute(79, "ChildContent", (RenderFragment)(text =>
                text.AddContent(80, _saving ? "جارٍ الحفظ..." : "حفظ")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // Without Existing, _model keeps the empty instance from its field initializer, which is
        // the add case.
        if (Existing is not null)
        {
            _model = new ExpenseForm
            {
                Name = Existing.Name,
                Classification = Existing.Classification
            };
        }
    }

    private async Task SaveAsync()
    {
        // Validate runs the field rules first; if any fail, IsValid is false and the method
        // returns before touching _saving or the API.
        await _form.Validate();
        if (!_form.IsValid) return;
        // Set before the awaited call so the pending render shows the disabled button and the
        // in-progress label.
        _saving = true;

        // Id!.Value is reached only when IsEdit is true, which means Id.HasValue; both calls send
        // the same _model.
        var result = IsEdit
            ? await Api.UpdateAsync(Id!.Value, _model)
            : await Api.CreateAsync(_model);

        // Cleared on both success and failure, so the user can retry after an error.
        _saving = false;

        if (result.IsSuccess)
        {
            Snackbar.Add(IsEdit ? "تم التعديل بنجاح" : "تمت الإضافة بنجاح", MudBlazor.Severity.Success);
            // Closes with a non-cancelled result carrying true, which tells the opener that a row
            // was saved.
            MudDialog.Close(MudBlazor.DialogResult.Ok(true));
        }
        else
        {
            // The API's error text is shown when present; a null Error falls back to a fixed
            // message. The dialog stays open so the user can correct the input and try again.
            Snackbar.Add(result.Error ?? "تعذّر الحفظ", MudBlazor.Severity.Error);
        }
    }

    /// <summary>
    /// Produces a cancelled dialog result without calling the API, so nothing is saved.
    /// </summary>
    private void Cancel() => MudDialog.Cancel();
}
