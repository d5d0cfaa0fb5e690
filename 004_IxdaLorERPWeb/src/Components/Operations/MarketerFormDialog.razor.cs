/*
 * Dialog form that creates or updates a marketer record through IMarketerApi. OnInitialized seeds
 * the fields from Existing or a suggested number, and OnLocationsChanged refreshes the
 * marketing-area choices whenever the location picker reports them. SaveAsync validates, requires
 * a street and a marketing area, copies those picks into the model, then updates or creates
 * depending on whether Id is set. On success the dialog closes with true; on failure it stays open
 * and shows the error.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Operations;

public partial class MarketerFormDialog : ComponentBase
{
    [CascadingParameter] IMudDialogInstance MudDialog { get; set; } = default!;
    [Parameter] public Guid? Id { get; set; }
    /// <summary>Editing an existing row when its id is given, adding otherwise.</summary>
    private bool IsEdit => Id.HasValue;
    [Parameter] public MarketerDetail? Existing { get; set; }
    [Parameter] public int SuggestedNumber { get; set; }

    [Inject] ISnackbar Snackbar { get; set; } = default!;
    [Inject] IMarketerApi Api { get; set; } = default!;

    private MarketerForm _model = new();
    private DateTime? _startDate = DateTime.Now;
    private Guid? _streetId;
    private Guid? _marketingAreaId;
    private List<KeyValueOption> _marketingAreas = new();

    private MudForm _form = default!;
    private bool _saving;

    protected override void OnInitialized()
    {
        if (Existing is not null)
        {
            _model = Existing;
            // Empty stored values are normalized: a default start date becomes now, and an empty
            // street id becomes null so the location picker shows nothing chosen.
            _startDate = Existing.StartDate == default ? DateTime.Now : Existing.StartDate;
            _streetId = Existing.StreetId == Guid.Empty ? null : Existing.StreetId;
            // When the record's area id is empty, the key of its MarketingArea option is used
            // instead, which may itself be null.
            _marketingAreaId = Existing.MarketingAreaId == Guid.Empty ? Existing.MarketingArea?.Key : Existing.MarketingAreaId;
        }
        else if (SuggestedNumber > 0)
        {
            _model.Number = SuggestedNumber;
        }
    }

    /// <summary>يعبّأ منطقة المسوّق مع إعادة اختيار الافتراضية إن تغيّر الموقع.</summary>
    private void OnLocationsChanged(List<KeyValueOption> locations)
    {
        _marketingAreas = locations;

        // A chosen area missing from the new list is cleared, so the default pick below runs.
        if (_marketingAreaId.HasValue && !_marketingAreas.Any(a => a.Key == _marketingAreaId))
            _marketingAreaId = null;

        if (!_marketingAreaId.HasValue)
        {
            var beyan = _marketingAreas.FirstOrDefault(a => a.Key == new Guid("0dc3881c-42f4-128e-852c-08d89ef25689"));
            // The option matching the fixed id wins, else the first option; with an empty list the
            // id stays null and SaveAsync will warn.
            _marketingAreaId = beyan?.Key ?? _marketingAreas.FirstOrDefault()?.Key;
        }

        StateHasChanged();
    }

    private async Task SaveAsync()
    {
        await _form.Validate();
        if (!_form.IsValid) return;

        // Street and area live outside _model, so MudForm validation does not cover them and they
        // are checked here.
        if (_streetId is null || _streetId == Guid.Empty)
        {
            Snackbar.Add("اختر الموقع (حتى مستوى الشارع)", Severity.Warning);
            return;
        }

        if (_marketingAreaId is null || _marketingAreaId == Guid.Empty)
        {
            Snackbar.Add("اختر منطقة التسويق", Severity.Warning);
            return;
        }

        _model.StreetId = _streetId.Value;
        _model.MarketingAreaId = _marketingAreaId.Value;
        _model.StartDate = _startDate ?? DateTime.Now;

        _saving = true;
        // Id alone chooses update or create, whether or not Existing was supplied.
        ApiResult<MarketerDetail> result = IsEdit
            ? await Api.UpdateAsync(Id!.Value, _model)
            : await Api.CreateAsync(_model);
        _saving = false;

        if (result.IsSuccess)
        {
            Snackbar.Add(IsEdit ? "تم التعديل" : "تمت الإضافة", Severity.Success);
            MudDialog.Close(DialogResult.Ok(true));
        }
        else
        {
            Snackbar.Add(result.Error ?? "تعذّر الحفظ", Severity.Error);
        }
    }

    private void Cancel() => MudDialog.Cancel();
}
