/*
 * Dialog for adding or editing a customer: OnInitialized seeds the model from Existing, and
 * SaveAsync validates the form, copies the picked start date into the model, then calls update or
 * create on the customer API. Success closes the dialog with a true result; failure leaves it open
 * and shows the error.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Services.Operations;
namespace IxdaLor.ERP.Web.Components.Operations;

public partial class CustomerFormDialog
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICustomerApi Api { get; set; } = default!;
    [Parameter] public Guid? Id { get; set; }
    /// <summary>Editing an existing row when its id is given, adding otherwise.</summary>
    private bool IsEdit => Id.HasValue;
    [Parameter] public CustomerForm? Existing { get; set; }

    private MudForm _form = default!;
    private bool _saving;
    private CustomerForm _model = new();
    /// <summary>
    /// Held apart from the model because the date picker binds to a nullable value.
    /// </summary>
    private DateTime? _startDate = DateTime.Now;


    protected override void OnInitialized()
    {
        if (Existing is not null)
        {
            _model = Existing;
            _startDate = Existing.StartDate;
        }
    }

    private async Task SaveAsync()
    {
        await _form.Validate();
        // IsValid is only meaningful after Validate has run.
        if (!_form.IsValid) return;

        // A cleared picker falls back to the current local time.
        _model.StartDate = _startDate ?? DateTime.Now;

        _saving = true;
        var result = IsEdit
            ? await Api.UpdateAsync(Id!.Value, _model)
            : await Api.CreateAsync(_model);
        _saving = false;

        if (result.IsSuccess)
        {
            Snackbar.Add(IsEdit ? "تم التعديل" : "تمت الإضافة", Severity.Success);
            // A true result lets the opener tell a save from a cancel.
            MudDialog.Close(DialogResult.Ok(true));
        }
        else
        {
            // A generic message is shown when the API gives no error text.
            Snackbar.Add(result.Error ?? "تعذّر الحفظ", Severity.Error);
        }
    }
    private void Cancel() => MudDialog.Cancel();
}
