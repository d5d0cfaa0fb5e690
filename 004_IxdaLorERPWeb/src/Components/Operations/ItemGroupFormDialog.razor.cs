/*
 * Dialog for adding or editing an item group: it starts from a supplied form when given, validates
 * on save, calls the update or create API depending on whether an Id was passed, then reports the
 * result in a snackbar.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Operations;

public partial class ItemGroupFormDialog : ComponentBase
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;
    [Parameter] public Guid? Id { get; set; }
    /// <summary>Editing an existing row when its id is given, adding otherwise.</summary>
    private bool IsEdit => Id.HasValue;
    [Parameter] public ItemGroupForm? Existing { get; set; }

    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IItemGroupApi Api { get; set; } = default!;

    private ItemGroupForm _model = new(); private MudForm _form = default!; private bool _saving;

    protected override void OnInitialized() { if (Existing is not null) _model = Existing; }

    private async Task SaveAsync()
    {
        // An invalid form returns before any API call, so the dialog stays open.
        await _form.Validate(); if (!_form.IsValid) return;
        _saving = true;
        // Id is non-null here because IsEdit requires it.
        var res = IsEdit ? await Api.UpdateAsync(Id!.Value, _model) : await Api.CreateAsync(_model);
        _saving = false;
        // Only success closes the dialog with a true result; on failure it stays open and shows
        // the API error, or a generic message when that is null.
        if (res.IsSuccess) { Snackbar.Add(IsEdit ? "تم التعديل" : "تمت الإضافة", Severity.Success); MudDialog.Close(DialogResult.Ok(true)); }
        else Snackbar.Add(res.Error ?? "تعذّر الحفظ", Severity.Error);
    }
    private void Cancel() => MudDialog.Cancel();
}
