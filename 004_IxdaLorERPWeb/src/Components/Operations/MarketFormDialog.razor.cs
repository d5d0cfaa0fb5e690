/*
 * Renders a MudBlazor dialog for adding or editing a market through an overridden BuildRenderTree.
 * OnInitialized fills the form state from Existing or from SuggestedNumber. Each input writes back
 * into _model, _startDate or _streetId through its ValueChanged callback. SaveAsync validates the
 * MudForm captured during rendering and insists on a street chosen in LocationPicker. It then
 * copies the street and start date into the model, calls create or update on the injected API, and
 * closes the dialog with true on success.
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
/// نافذة إضافة/تعديل سوق. تَجمع المعلومات الأساسية + الموقع (مرتبط بالمناطق والشوارع)
/// + الائتمان.
/// </summary>
public partial class MarketFormDialog : ComponentBase
{
    /// <summary>مرجع نافذة MudDialog السائدة.</summary>
    [CascadingParameter] private IMudDialogInstance? MudDialog { get; set; }

    /// <summary>معرّف السوق للتعديل (null = إنشاء).</summary>
    [Parameter] public Guid? Id { get; set; }
    /// <summary>Editing an existing row when its id is given, adding otherwise.</summary>
    private bool IsEdit => Id.HasValue;

    /// <summary>البيانات الحالية (للتعديل).</summary>
    [Parameter] public MarketDetail? Existing { get; set; }

    /// <summary>الرقم المقترح عند الإنشاء.</summary>
    [Parameter] public int SuggestedNumber { get; set; }

    /// <summary>
    /// Snackbar carries the missing-street warning and the save outcome messages, and Api performs
    /// the create or update call.
    /// </summary>
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IMarketApi Api { get; set; } = default!;

    /// <summary>
    /// In edit mode OnInitialized replaces this with Existing, so the form opens with the stored
    /// values and the same object is what gets sent to Api.
    /// </summary>
    private MarketForm _model = new();
    /// <summary>
    /// The only location value this component keeps, written by LocationPicker's StreetIdChanged
    /// callback; SaveAsync refuses to save while it is null or Guid.Empty.
    /// </summary>
    private Guid? _streetId;
    /// <summary>
    /// Starts at the current time, and the date picker can clear it to null; SaveAsync then falls
    /// back to DateTime.Now.
    /// </summary>
    private DateTime? _startDate = DateTime.Now;
    /// <summary>
    /// Assigned by the reference capture in RenderContent, so it only points at the form after the
    /// first render, before which the save button cannot be clicked.
    /// </summary>
    private MudForm _form = default!;
    /// <summary>
    /// True while the API request is pending; it disables the save button and swaps its label.
    /// </summary>
    private bool _saving;

    /// <summary>
    /// Runs once before the first render. Prefill follows Existing, while title and API choice
    /// follow Id through IsEdit, so the two parameters are independent. Without Existing, a
    /// SuggestedNumber of zero or below leaves Number at its default.
    /// </summary>
    protected override void OnInitialized()
    {
        if (Existing is not null)
        {
            _model = Existing; // يعيد استخدام الحقول المطابقة
            // A default start date, DateTime.MinValue, counts as unset; a stored record with no
            // date opens showing today instead.
            _startDate = Existing.StartDate == default ? DateTime.Now : Existing.StartDate;
            // Guid.Empty is mapped to null, so the picker shows no street and saving stays blocked
            // until one is picked.
            _streetId = Existing.StreetId == Guid.Empty ? null : Existing.StreetId;
        }
        else if (SuggestedNumber > 0)
        {
            _model.Number = SuggestedNumber;
        }
    }

    private async Task SaveAsync()
    {
        // Validate is awaited before IsValid is read; in this form only the name field sets
        // Required, so an empty name stops the save here.
        await _form.Validate();
        if (!_form.IsValid) return;
        // LocationPicker gets no Required rule from this component, so the street is checked by
        // hand and the user is told to pick the location down to street level.
        if (_streetId is null || _streetId == Guid.Empty)
        {
            Snackbar.Add("اختر الموقع (حتى مستوى الشارع)", Severity.Warning);
            return;
        }
        // Street and date live in separate fields rather than in _model, so they are copied in
        // only at save time.
        _model.StreetId = _streetId.Value;
        _model.StartDate = _startDate ?? DateTime.Now;

        // Because SaveAsync runs through an EventCallback, the component re-renders at the first
        // incomplete await, so the button shows disabled during the request.
        _saving = true;
        // Id has a value in the update branch because IsEdit is true there.
        ApiResult<MarketDetail> result = IsEdit
            ? await Api.UpdateAsync(Id!.Value, _model)
            : await Api.CreateAsync(_model);
        _saving = false;

        if (result.IsSuccess)
        {
            Snackbar.Add(IsEdit ? "تم التعديل" : "تمت الإضافة", Severity.Success);
            // The caller receives Ok(true) to learn that a row was saved; Cancel yields a canceled
            // result instead.
            MudDialog.Close(DialogResult.Ok(true));
        }
        else
        {
            // Falls back to a generic "could not save" message when the API returns no error text.
            Snackbar.Add(result.Error ?? "تعذّر الحفظ", Severity.Error);
        }
    }

    private void Cancel() => MudDialog.Cancel();

    /// <summary>
    /// Fills the dialog's title, content and action slots with the three fragments, then emits the
    /// style that defines the .section-title class used by RenderSectionTitle.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)RenderTitle);
        builder.AddAttribute(2, "DialogContent", (RenderFragment)RenderContent);
        builder.AddAttribute(3, "DialogActions", (RenderFragment)RenderActions);
        builder.CloseComponent();
        builder.AddMarkupContent(4, "<style>.section-title{display:flex;align-items:center;font-weight:700;color:var(--mud-palette-primary);}</style>");
    }

    /// <summary>
    /// The icon and heading switch on IsEdit: a pencil with the edit title, or a storefront with
    /// the add title.
    /// </summary>
    private void RenderTitle(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center gap-2");
        builder.OpenComponent<MudIcon>(2);
        builder.AddComponentParameter(3, "Icon", IsEdit ? Icons.Material.Filled.Edit : Icons.Material.Filled.Storefront);
        builder.AddComponentParameter(4, "Color", Color.Primary);
        builder.CloseComponent();
        builder.OpenComponent<MudText>(5);
        builder.AddComponentParameter(6, "Typo", Typo.h6);
        builder.AddComponentParameter(7, "Style", "font-weight:700;");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(0, IsEdit ? "تعديل سوق" : "إضافة سوق")));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudForm>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderFormBody);
        // The capture runs on each render, keeping _form pointed at the live MudForm instance that
        // SaveAsync validates.
        builder.AddComponentReferenceCapture(2, form => _form = (MudForm)form);
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out three sections: basic data, location and credit, followed by the VIP and active
    /// switches. Each helper call opens its own region, so the helper can number its frames from
    /// zero while the sequence passed in keeps its place in this method's order.
    /// </summary>
    private void RenderFormBody(RenderTreeBuilder builder)
    {
        RenderSectionTitle(builder, 0, Icons.Material.Filled.Badge, "البيانات الأساسية");

        builder.OpenComponent<MudGrid>(1);
        builder.AddComponentParameter(2, "Spacing", 3);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(grid =>
        {
            RenderField(grid, 0, 8, "اسم السوق", true, field =>
            {
                field.OpenComponent<MudTextField<string>>(0);
                field.AddComponentParameter(1, "Variant", Variant.Outlined);
                field.AddComponentParameter(2, "Margin", Margin.Dense);
                field.AddComponentParameter(3, "Required", true);
                field.AddComponentParameter(4, "RequiredError", "الاسم مطلوب");
                field.AddComponentParameter(5, "Adornment", Adornment.Start);
                field.AddComponentParameter(6, "AdornmentIcon", Icons.Material.Filled.Storefront);
                field.AddComponentParameter(7, "AdornmentColor", Color.Primary);
                field.AddComponentParameter(8, "Immediate", true);
                field.AddComponentParameter(9, "Value", _model.Name);
                field.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Name = value));
                field.CloseComponent();
            });
            // Number is an int field with a floor of 0, shown without spin buttons.
            RenderField(grid, 1, 4, "الرقم", false,
                NumericInput<int>(_model.Number, value => _model.Number = value, 0));
            RenderField(grid, 2, 6, "اسم المالك", false,
                TextInput(_model.OwnerName, value => _model.OwnerName = value));
            // The select stores integers 1, 2 and 3, each mapped to one of the three
            // classification labels below.
            RenderField(grid, 3, 6, "التصنيف", false, field =>
            {
                field.OpenComponent<MudSelect<int>>(0);
                field.AddComponentParameter(1, "Variant", Variant.Outlined);
                field.AddComponentParameter(2, "Margin", Margin.Dense);
                field.AddComponentParameter(3, "Dense", true);
                field.AddComponentParameter(4, "Value", _model.Classification);
                field.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _model.Classification = value));
                field.AddAttribute(6, "ChildContent", (RenderFragment)(items =>
                {
                    RenderSelectItem(items, 0, 1, "جملة الجملة");
                    RenderSelectItem(items, 1, 2, "جملة");
                    RenderSelectItem(items, 2, 3, "قطاعي");
                }));
                field.CloseComponent();
            });
            RenderField(grid, 4, 6, "الهاتف", false,
                TextInput(_model.PhoneNumber, value => _model.PhoneNumber = value, Icons.Material.Filled.Phone));
            RenderField(grid, 5, 6, "هاتف ثانٍ", false,
                TextInput(_model.SecondPhoneNumber, value => _model.SecondPhoneNumber = value));
            RenderField(grid, 6, 6, "البريد الإلكتروني", false,
                TextInput(_model.Email, value => _model.Email = value, Icons.Material.Filled.Email));
            // The picker binds to _startDate rather than the model, which only receives the date
            // in SaveAsync.
            RenderField(grid, 7, 6, "تاريخ البداية", false, field =>
            {
                field.OpenComponent<MudDatePicker>(0);
                field.AddComponentParameter(1, "Variant", Variant.Outlined);
                field.AddComponentParameter(2, "Margin", Margin.Dense);
                field.AddComponentParameter(3, "Date", _startDate);
                field.AddComponentParameter(4, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => _startDate = value));
                field.CloseComponent();
            });
        }));
        builder.CloseComponent();

        RenderDivider(builder, 4);
        RenderSectionTitle(builder, 5, Icons.Material.Filled.LocationOn, "الموقع");

        // Initial city and area come from Existing only when their ids are non-empty. Only the
        // street id is bound both ways, so city and area picks are not written into _model here.
        builder.OpenComponent<LocationPicker>(6);
        builder.AddComponentParameter(7, "InitialCityId",
            Existing is not null && Existing.CityId != Guid.Empty ? Existing.CityId : (Guid?)null);
        builder.AddComponentParameter(8, "InitialLocationId",
            Existing is not null && Existing.AreaId != Guid.Empty ? Existing.AreaId : (Guid?)null);
        builder.AddComponentParameter(9, "StreetId", _streetId);
        builder.AddComponentParameter(10, "StreetIdChanged", EventCallback.Factory.Create<Guid?>(this, value => _streetId = value));
        builder.CloseComponent();

        RenderDivider(builder, 11);
        RenderSectionTitle(builder, 12, Icons.Material.Filled.CreditScore, "الائتمان");

        builder.OpenComponent<MudGrid>(13);
        builder.AddComponentParameter(14, "Spacing", 3);
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(grid =>
        {
            RenderField(grid, 0, 4, "حد الائتمان المسموح", false,
                NumericInput<decimal>(_model.AllowedValue, value => _model.AllowedValue = value, 0m, "0.##"));
            RenderField(grid, 1, 4, "أقصى مدة سداد (يوم)", false,
                NumericInput<int>(_model.MaximumPaymentPeriod, value => _model.MaximumPaymentPeriod = value, 0));
            // Passing null for sm makes the notes field span the full row at every width, with two
            // text lines.
            RenderField(grid, 2, null, "ملاحظات", false,
                TextInput(_model.Note, value => _model.Note = value, lines: 2));
        }));
        builder.CloseComponent();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "d-flex flex-wrap gap-6 mt-3 px-1");
        RenderSwitch(builder, 18, "مميّز (VIP)", _model.IsVIP, value => _model.IsVIP = value);
        RenderSwitch(builder, 19, "نشط", _model.IsActive, value => _model.IsActive = value);
        builder.CloseElement();
    }

    /// <summary>
    /// Renders cancel and save buttons; save is disabled and relabelled while _saving is true,
    /// which blocks a second request.
    /// </summary>
    private void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddComponentParameter(2, "Variant", Variant.Text);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(button => button.AddContent(0, "إلغاء")));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(4);
        builder.AddComponentParameter(5, "Variant", Variant.Filled);
        builder.AddComponentParameter(6, "Color", Color.Primary);
        builder.AddComponentParameter(7, "Disabled", _saving);
        builder.AddComponentParameter(8, "StartIcon", Icons.Material.Filled.Save);
        builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(button => button.AddContent(0, _saving ? "جارٍ الحفظ..." : "حفظ")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Static because it reads no component state. The region isolates its fixed sequences from the
    /// caller's numbering.
    /// </summary>
    private static void RenderSectionTitle(RenderTreeBuilder builder, int sequence, string icon, string title)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "section-title mb-2");
        builder.OpenComponent<MudIcon>(2);
        builder.AddComponentParameter(3, "Icon", icon);
        builder.AddComponentParameter(4, "Size", Size.Small);
        builder.AddComponentParameter(5, "Class", "me-1");
        builder.CloseComponent();
        builder.OpenElement(6, "span");
        builder.AddContent(7, title);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private static void RenderDivider(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudDivider>(0);
        builder.AddComponentParameter(1, "Class", "my-4");
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each field takes the full row (xs 12) on narrow screens and sm columns of the 12-column grid
    /// from the small breakpoint up when sm is given. The required flag is only passed to
    /// FormField; actual validation comes from the input's own Required parameter.
    /// </summary>
    private static void RenderField(RenderTreeBuilder builder, int sequence, int? sm, string label, bool required, RenderFragment input)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        if (sm.HasValue)
        {
            builder.AddComponentParameter(2, "sm", sm.Value);
        }
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<FormField>(0);
            item.AddComponentParameter(1, "Label", label);
            if (required)
            {
                item.AddComponentParameter(2, "Required", true);
            }
            item.AddAttribute(3, "ChildContent", input);
            item.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Emits one option whose stored value is the int given and whose visible text is the label.
    /// </summary>
    private static void RenderSelectItem(RenderTreeBuilder builder, int sequence, int value, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudSelectItem<int>>(0);
        builder.AddComponentParameter(1, "Value", value);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(item => item.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Not static because EventCallback.Factory.Create needs this component as receiver, so the
    /// dialog re-renders after the switch changes.
    /// </summary>
    private void RenderSwitch(RenderTreeBuilder builder, int sequence, string label, bool value, Action<bool> setter)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudSwitch<bool>>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Color", Color.Primary);
        builder.AddComponentParameter(3, "Value", value);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, setter));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The returned fragment captures the value passed at call time. RenderFormBody rebuilds it on
    /// every render, so it always shows the current model value. Optional parameters fall back to
    /// no adornment and the default line count; skipped branches keep their fixed sequence numbers,
    /// which diffing relies on.
    /// </summary>
    private RenderFragment TextInput(string? value, Action<string> setter, string? adornmentIcon = null, int lines = 0) => builder =>
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Outlined);
        builder.AddComponentParameter(2, "Margin", Margin.Dense);
        if (adornmentIcon is not null)
        {
            builder.AddComponentParameter(3, "Adornment", Adornment.Start);
            builder.AddComponentParameter(4, "AdornmentIcon", adornmentIcon);
        }
        if (lines > 0)
        {
            builder.AddComponentParameter(5, "Lines", lines);
        }
        builder.AddComponentParameter(6, "Value", value);
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
        builder.CloseComponent();
    };

    /// <summary>
    /// Shared by the int and decimal fields; min sets the lower bound, a format is applied only
    /// when given, and spin buttons are always hidden.
    /// </summary>
    private RenderFragment NumericInput<T>(T value, Action<T> setter, T min, string? format = null) => builder =>
    {
        builder.OpenComponent<MudNumericField<T>>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Outlined);
        builder.AddComponentParameter(2, "Margin", Margin.Dense);
        builder.AddComponentParameter(3, "Min", min);
        if (format is not null)
        {
            builder.AddComponentParameter(4, "Format", format);
        }
        builder.AddComponentParameter(5, "HideSpinButtons", true);
        builder.AddComponentParameter(6, "Value", value);
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<T>(this, setter));
        builder.CloseComponent();
    };
}
