/*
 * Prompts for a single text value, starting from the Value parameter, and closes the dialog with
 * the trimmed text when confirmed, or cancels it. It does no saving itself. Confirmation comes
 * either from the save button or from pressing Enter in the field. The save button is disabled
 * while the text is blank. Confirm checks the text again because the Enter path does not pass
 * through the button.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace IxdaLor.ERP.Web.Components.Shared;

/// <summary>
/// Minimal text prompt dialog. Pure UI — the caller decides how to persist
/// the trimmed value it returns.
/// </summary>
public class TextPromptDialog : ComponentBase
{
    private const string ConfirmIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>";

    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;

    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public string Label { get; set; } = "الاسم";
    /// <summary>
    /// Starting text, copied once into _value when the component initializes.
    /// </summary>
    [Parameter] public string? Value { get; set; }

    /// <summary>
    /// Working copy edited by the text field and read by Confirm and by the save button's Disabled
    /// check.
    /// </summary>
    private string? _value;

    protected override void OnInitialized() => _value = Value;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(2);
            title.AddComponentParameter(3, "Typo", Typo.h6);
            title.AddComponentParameter(4, "Style", "font-weight:700;");
            title.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(6, Title)));
            title.CloseComponent();
        }));
        builder.AddAttribute(7, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<FormField>(8);
            content.AddComponentParameter(9, "Label", Label);
            content.AddComponentParameter(10, "Required", true);
            content.AddAttribute(11, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<MudTextField<string>>(12);
                field.AddComponentParameter(13, "Variant", Variant.Outlined);
                field.AddComponentParameter(14, "Margin", Margin.Dense);
                field.AddComponentParameter(15, "AutoFocus", true);
                // Immediate makes ValueChanged fire on each keystroke rather than on blur, so
                // _value is current when Enter is handled and the button state follows typing.
                field.AddComponentParameter(16, "Immediate", true);
                field.AddComponentParameter(17, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
                field.AddComponentParameter(18, "Value", _value);
                field.AddComponentParameter(19, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => { _value = value; }));
                field.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(20, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(21);
            actions.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MudDialog.Cancel()));
            actions.AddComponentParameter(23, "Variant", Variant.Text);
            actions.AddAttribute(24, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(25, "إلغاء")));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(26);
            actions.AddComponentParameter(27, "Variant", Variant.Filled);
            actions.AddComponentParameter(28, "Color", Color.Primary);
            actions.AddComponentParameter(29, "StartIcon", ConfirmIcon);
            actions.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            // Recomputed on every render; text made only of whitespace counts as empty.
            actions.AddComponentParameter(31, "Disabled", string.IsNullOrWhiteSpace(_value));
            actions.AddAttribute(32, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(33, "حفظ")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void Confirm()
    {
        // Needed because OnKeyDown calls Confirm whatever the button's state. For example, "   "
        // does nothing, while "  abc " closes the dialog with "abc".
        if (string.IsNullOrWhiteSpace(_value)) return;
        MudDialog.Close(DialogResult.Ok(_value.Trim()));
    }

    private void OnKeyDown(KeyboardEventArgs e)
    {
        // Only the Enter key confirms; every other key is ignored here.
        if (e.Key == "Enter") Confirm();
    }
}
