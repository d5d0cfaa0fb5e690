/*
 * Holds the name typed into a dialog, starting from InitialName, and closes the cascaded dialog
 * with that name as its Ok result only after the MudForm validates. Enter and NumpadEnter keys
 * reuse the same Submit path. Cancel closes the dialog with no data.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace IxdaLor.ERP.Web.Components.Reference;

/// <summary>
/// Single-name input dialog for category add/edit. Enter submits, MudForm validates.
/// Returns the name through DialogResult.
/// </summary>
public partial class CategoryNameDialog : ComponentBase
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;
    [Parameter] public string Title { get; set; } = "الاسم";
    [Parameter] public string? InitialName { get; set; }

    private MudForm _form = null!;
    private string _name = null!;

    protected override void OnInitialized() => _name = InitialName!;

    private async Task OnKeyDown(KeyboardEventArgs e)
    {
        if (e.Key is "Enter" or "NumpadEnter") await Submit();
    }

    private async Task Submit()
    {
        await _form.Validate();
        // An invalid form leaves the dialog open, so the caller's result is not returned yet.
        if (!_form.IsValid) return;
        MudDialog.Close(DialogResult.Ok(_name));
    }

    private void Cancel() => MudDialog.Cancel();
}
