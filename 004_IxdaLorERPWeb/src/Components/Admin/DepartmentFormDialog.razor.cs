/*
 * Loads a department into the form when an id is given and later updates it, or creates one
 * otherwise. Saving validates, calls the matching API method, shows a snackbar, and closes the
 * dialog with a true result only on success.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using IxdaLor.ERP.Web.Contracts.Admin;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Admin;

namespace IxdaLor.ERP.Web.Components.Admin;

public partial class DepartmentFormDialog : ComponentBase
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;
    [Parameter] public Guid? Id { get; set; }
    /// <summary>Editing an existing row when its id is given, adding otherwise.</summary>
    private bool IsEdit => Id.HasValue;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDepartmentApi Api { get; set; } = default!;

    private DepartmentForm _model = new();
    private MudForm _form = default!;
    private bool _saving;

    protected override async Task OnInitializedAsync()
    {
        if (IsEdit)
        {
            // Only the result's Value is read; a null department leaves Name null and IsMain
            // false.
            var department = (await Api.GetAsync(Id!.Value)).Value;
            _model.Name = department?.Name;
            _model.IsMain = department?.IsMain ?? false;
        }
    }

    private async Task SaveAsync()
    {
        await _form.Validate();
        // Failed validation stops before any API call, leaving the dialog open.
        if (!_form.IsValid) return;

        // Cleared once the call returns, before the result is checked.
        _saving = true;
        var result = IsEdit
            ? await Api.UpdateAsync(Id!.Value, _model)
            : await Api.CreateAsync(_model);
        _saving = false;

        if (result.IsSuccess)
        {
            Snackbar.Add(IsEdit ? "تم التعديل" : "تمت الإضافة", Severity.Success);
            MudDialog.Close(DialogResult.Ok(true));
        }
        else
            Snackbar.Add(result.Error ?? "تعذّر الحفظ", Severity.Error);
    }

    private void Cancel() => MudDialog.Cancel();
}
