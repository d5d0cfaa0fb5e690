/*
 * Renders a MudBlazor dialog that collects one required name and saves it through the reference
 * API. The presence of Id picks between update and create, and it also sets the title icon and
 * title text. The render tree captures the MudForm into _form so that SaveAsync can validate
 * before calling the API. The _saving flag drives the save button's Disabled state and label. A
 * successful call shows a success snackbar and closes the dialog with Ok(true); a failure shows
 * the error and leaves the dialog open.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Reference;

namespace IxdaLor.ERP.Web.Components.Shared;

/// <summary>
/// Generic single-value add/edit dialog for the reference lists. Creates when
/// there's no Id, updates when there is, then closes with the OK result.
/// </summary>
public partial class ReferenceFormDialog : ComponentBase
{
    private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm-2 10h-4v4h-2v-4H7v-2h4V7h2v4h4v2z\"/>";
    private static readonly string NameIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17.63 5.84C17.27 5.330 16.67 5 16 5L5 5.01C3.9 5.01 3 5.9 3 7v10c0 1.1.9 1.99 2 1.99L16 19c.67 0 1.27-.33 1.63-.84L22 12l-4.37-6.16z\"/>".Replace("5.330", "5.33");
    private const string SaveIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>";

    /// <summary>
    /// Both services are supplied by dependency injection; Api performs the create and update calls
    /// against the list named by Route.
    /// </summary>
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IReferenceApi Api { get; set; } = default!;

    /// <summary>Route of the reference list, passed to the API.</summary>
    [Parameter] public string Route { get; set; } = string.Empty;

    /// <summary>Display name of the entity, used in the title and placeholder.</summary>
    [Parameter] public string EntityLabel { get; set; } = "عنصر";

    /// <summary>Null = add mode; a value = edit that row.</summary>
    [Parameter] public Guid? Id { get; set; }
    /// <summary>Editing an existing row when its id is given, adding otherwise.</summary>
    private bool IsEdit => Id.HasValue;

    /// <summary>Pre-filled name.</summary>
    [Parameter] public string? InitialName { get; set; }

    /// <summary>
    /// Supplied by the enclosing MudBlazor dialog host; Close and Cancel on it are the only ways
    /// this component ends the dialog.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;

    /// <summary>
    /// Assigned by the reference capture on the MudForm during rendering, so SaveAsync depends on
    /// the dialog having rendered at least once.
    /// </summary>
    private MudForm _form = default!;
    /// <summary>
    /// One NameForm instance is both edited by the text field and sent as the payload to
    /// CreateAsync or UpdateAsync.
    /// </summary>
    private NameForm _model = new();
    private bool _saving;

    /// <summary>
    /// InitialName is copied once at initialization; later changes to the parameter do not
    /// overwrite what the user typed.
    /// </summary>
    protected override void OnInitialized() => _model.Name = InitialName;

    /// <summary>
    /// Sequence numbers are fixed literals that Blazor's diff uses to match frames between renders,
    /// so any new frame needs its own unused number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenElement(2, "div");
            title.AddAttribute(3, "class", "d-flex align-center gap-2");
            title.OpenComponent<MudIcon>(4);
            title.AddComponentParameter(5, "Icon", IsEdit ? EditIcon : AddIcon);
            title.AddComponentParameter(6, "Color", Color.Primary);
            title.CloseComponent();
            title.OpenComponent<MudText>(7);
            title.AddComponentParameter(8, "Typo", Typo.h6);
            title.AddComponentParameter(9, "Style", "font-weight:700;");
            title.AddAttribute(10, "ChildContent", (RenderFragment)(text =>
                text.AddContent(11, IsEdit ? "تعديل " + EntityLabel : "إضافة " + EntityLabel)));
            title.CloseComponent();
            title.CloseElement();
        }));
        builder.AddAttribute(12, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudForm>(13);
            content.AddAttribute(14, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<FormField>(15);
                form.AddComponentParameter(16, "Label", "الاسم");
                form.AddComponentParameter(17, "Required", true);
                form.AddAttribute(18, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<MudTextField<string>>(19);
                    field.AddComponentParameter(20, "Variant", Variant.Outlined);
                    field.AddComponentParameter(21, "Margin", Margin.Dense);
                    field.AddComponentParameter(22, "Placeholder", "أدخل اسم " + EntityLabel);
                    field.AddComponentParameter(23, "Required", true);
                    field.AddComponentParameter(24, "RequiredError", "الاسم مطلوب");
                    field.AddComponentParameter(25, "Adornment", Adornment.Start);
                    field.AddComponentParameter(26, "AdornmentIcon", NameIcon);
                    field.AddComponentParameter(27, "AdornmentColor", Color.Primary);
                    field.AddComponentParameter(28, "AutoFocus", true);
                    // Manual two-way binding: the field reads _model.Name, and ValueChanged writes
                    // the edit back, with this component as receiver so it re-renders.
                    field.AddComponentParameter(29, "Value", _model.Name);
                    field.AddComponentParameter(30, "ValueChanged",
                        EventCallback.Factory.Create<string>(this, value => { _model.Name = value; }));
                    field.CloseComponent();
                }));
                form.CloseComponent();
            }));
            // Stores the rendered MudForm so SaveAsync can call Validate and read IsValid on it.
            content.AddComponentReferenceCapture(31, value => _form = (MudForm)value);
            content.CloseComponent();
        }));
        builder.AddAttribute(32, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(33);
            actions.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddComponentParameter(35, "Variant", Variant.Text);
            actions.AddAttribute(36, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(37, "إلغاء")));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(38);
            actions.AddComponentParameter(39, "Variant", Variant.Filled);
            actions.AddComponentParameter(40, "Color", Color.Primary);
            // The button's Disabled state and label follow _saving as it stands at each render;
            // SaveAsync holds it true only around the API call.
            actions.AddComponentParameter(41, "Disabled", _saving);
            actions.AddComponentParameter(42, "StartIcon", SaveIcon);
            actions.AddComponentParameter(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            actions.AddAttribute(44, "ChildContent", (RenderFragment)(text =>
                text.AddContent(45, _saving ? "جارٍ الحفظ..." : "حفظ")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Validates first, calls UpdateAsync or CreateAsync depending on IsEdit, and then reports the
    /// result through the snackbar.
    /// </summary>
    private async Task SaveAsync()
    {
        await _form.Validate();
        // An invalid form, such as an empty required name, returns without any API call; the field
        // shows its own RequiredError text.
        if (!_form.IsValid) return;

        _saving = true;
        // IsEdit is true only when Id has a value, so the non-null assertion holds on the update
        // branch.
        var result = IsEdit
            ? await Api.UpdateAsync(Route, Id!.Value, _model)
            : await Api.CreateAsync(Route, _model);
        _saving = false;

        if (result.IsSuccess)
        {
            Snackbar.Add(IsEdit ? "تم التعديل بنجاح" : "تمت الإضافة بنجاح", Severity.Success);
            // Closing with Ok(true) gives the caller a non-canceled dialog result, which is how it
            // tells a save apart from Cancel.
            MudDialog.Close(DialogResult.Ok(true));
        }
        else
        {
            // Falls back to a generic message when the result carries no Error text; the dialog
            // stays open so the user can retry.
            Snackbar.Add(result.Error ?? "تعذّر الحفظ", Severity.Error);
        }
    }

    private void Cancel() => MudDialog.Cancel();
}
