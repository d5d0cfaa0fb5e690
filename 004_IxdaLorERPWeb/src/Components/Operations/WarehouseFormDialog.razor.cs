/*
 * Adds or edits a warehouse in a dialog: initialization takes any passed-in model and loads the
 * departments as key/value pairs, then save validates the form, copies the chosen start date into
 * the model and calls create or update depending on whether an id was given, closing the dialog
 * with a true result on success.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using IxdaLor.ERP.Web.Contracts.Admin;
using IxdaLor.ERP.Web.Services.Admin;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Operations
{
    public partial class WarehouseFormDialog : ComponentBase
    {
        [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;
        [Parameter] public Guid? Id { get; set; }
        /// <summary>Editing an existing row when its id is given, adding otherwise.</summary>
        private bool IsEdit => Id.HasValue;
        [Parameter] public WarehouseForm? Existing { get; set; }

        [Inject] private ISnackbar Snackbar { get; set; } = default!;
        [Inject] private IDepartmentApi DepartmentApi { get; set; } = default!;
        [Inject] private IWarehouseApi Api { get; set; } = default!;

        private WarehouseForm _model = new();
        private MudForm _form = default!;
        private List<KeyValueDto> _departments = new();
        private bool _loading = true;
        private bool _saving;
        private DateTime? _start = DateTime.Now.Date;

        protected override async Task OnInitializedAsync()
        {
            // A given model replaces the blank default and supplies the initial start date.
            if (Existing != null) { _model = Existing; _start = Existing.StartDate; }
            var deps = await DepartmentApi.ListAsync();
            if (deps.IsSuccess && deps.Value is not null)
                _departments = deps.Value.Select(d => new KeyValueDto { Key = d.Key, Value = d.Value }).ToList();
            else Snackbar.Add(deps.Error ?? "تعذّر تحميل الفروع", Severity.Error);
            // Cleared even when the department load fails, so the form still shows with an empty
            // list.
            _loading = false;
        }

        private async Task SaveAsync()
        {
            await _form.Validate();
            // Stops before any API call when validation fails, leaving _saving untouched.
            if (!_form.IsValid) return;
            // A cleared date falls back to today, so StartDate is always set before saving.
            _model.StartDate = _start ?? DateTime.Now.Date;
            _saving = true;
            var res = IsEdit
                ? await Api.UpdateAsync(Id!.Value, _model)
                : await Api.CreateAsync(_model);
            _saving = false;
            if (res.IsSuccess)
            { Snackbar.Add(IsEdit ? "تم التعديل" : "تمت الإضافة", Severity.Success); MudDialog.Close(DialogResult.Ok(true)); }
            else Snackbar.Add(res.Error ?? "تعذّر الحفظ", Severity.Error);
        }

        private void Cancel() => MudDialog.Cancel();
    }
}
