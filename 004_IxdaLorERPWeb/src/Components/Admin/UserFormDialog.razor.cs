/*
 * Shows a MudBlazor dialog that adds a new user or edits an existing one, built by hand with
 * RenderTreeBuilder rather than Razor markup. On initialization it loads the group and department
 * lists and a suggested number, and in edit mode the user's details, showing a spinner until both
 * loads finish. Each input reads from and writes back to the shared _model through Value and
 * ValueChanged. Saving validates the captured MudForm, then calls create or update. On success it
 * closes the dialog with an Ok(true) result; on failure it keeps the dialog open and shows an
 * error snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Admin;
using IxdaLor.ERP.Web.Services.Admin;

namespace IxdaLor.ERP.Web.Components.Admin
{
    public partial class UserFormDialog : ComponentBase
    {

        /// <summary>
        /// Supplied by the dialog that hosts this component, and used only to close it after a save
        /// or to cancel it.
        /// </summary>
        [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;

        /// <summary>
        /// A null Id means add mode. The Id also decides whether GetAsync is called and whether
        /// saving calls UpdateAsync or CreateAsync.
        /// </summary>
        [Parameter] public Guid? Id { get; set; }
        /// <summary>Editing an existing row when its id is given, adding otherwise.</summary>
        private bool IsEdit => Id.HasValue;

        [Inject] private ISnackbar Snackbar { get; set; } = default!;
        [Inject] private IUserApi Api { get; set; } = default!;

        /// <summary>
        /// Assigned only by the reference capture in RenderContent, so it exists only after the
        /// form has rendered. That happens once _loading is false, which is also when the save
        /// button becomes enabled.
        /// </summary>
        private MudForm _form = default!;

        /// <summary>
        /// In edit mode this is replaced with a new instance once the details arrive. The render
        /// lambdas read _model at render time, so they pick up the replacement.
        /// </summary>
        private UserForm _model = new();
        private List<KeyValueDto> _groups = new();
        private List<KeyValueDto> _departments = new();

        /// <summary>
        /// Starts true so the first render shows the spinner instead of a form bound to empty
        /// lists.
        /// </summary>
        private bool _loading = true;
        private bool _saving;

        /// <summary>
        /// Sequence numbers must stay fixed per position in the code, because the renderer diffs
        /// frames by them. That is why they are literal constants.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddComponentParameter(1, "TitleContent", (RenderFragment)RenderTitle);
            builder.AddComponentParameter(2, "DialogContent", (RenderFragment)RenderContent);
            builder.AddComponentParameter(3, "DialogActions", (RenderFragment)RenderActions);
            builder.CloseComponent();
        }

        private void RenderTitle(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-center gap-2");

            builder.OpenComponent<MudIcon>(2);
            builder.AddComponentParameter(3, "Icon", IsEdit ? Icons.Material.Filled.Edit : Icons.Material.Filled.PersonAdd);
            builder.AddComponentParameter(4, "Color", Color.Primary);
            builder.CloseComponent();

            builder.OpenComponent<MudText>(5);
            builder.AddComponentParameter(6, "Typo", Typo.h6);
            builder.AddComponentParameter(7, "Style", "font-weight:700;");
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(text => text.AddContent(0, IsEdit ? "تعديل مستخدم" : "إضافة مستخدم")));
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void RenderContent(RenderTreeBuilder builder)
        {
            // While loading, the form is not emitted at all, so _form has not been captured yet.
            if (_loading)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "d-flex justify-center pa-6");
                builder.OpenComponent<MudProgressCircular>(2);
                builder.AddComponentParameter(3, "Indeterminate", true);
                builder.AddComponentParameter(4, "Color", Color.Primary);
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            // These numbers continue from the spinner branch (0–4), so the two branches never
            // reuse a sequence number for different frames.
            builder.OpenComponent<MudForm>(5);
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(form =>
            {
                form.OpenComponent<MudGrid>(0);
                form.AddComponentParameter(1, "Spacing", 3);
                form.AddComponentParameter(2, "ChildContent", (RenderFragment)(grid =>
                {
                    // Widths are out of a 12-column grid. Name (8) and number (4) share one row on
                    // small screens and up; password, group and department take 6 each. On
                    // extra-small screens every field spans 12.
                    RenderField(grid, 0, 8, "اسم المستخدم", true, RenderNameInput);
                    // Passing null leaves FormField's Required parameter unset, so its default
                    // applies.
                    RenderField(grid, 1, 4, "الرقم", null, RenderNumberInput);
                    // When editing, the password is optional and its label changes accordingly.
                    // The details loaded for editing never fill in the password, so the field
                    // starts empty.
                    RenderField(grid, 2, 6, IsEdit ? "كلمة المرور (اتركها فارغة للإبقاء)" : "كلمة المرور", !IsEdit, RenderPasswordInput);
                    RenderField(grid, 3, 6, "المجموعة (الصلاحيات)", true,
                        select => RenderSelect(select, "اختر المجموعة", "المجموعة مطلوبة", _groups, _model.GroupId, v => _model.GroupId = v));
                    RenderField(grid, 4, 6, "الفرع", true,
                        select => RenderSelect(select, "اختر الفرع", "الفرع مطلوب", _departments, _model.DepartmentId, v => _model.DepartmentId = v));
                }));
                form.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(7, reference => _form = (MudForm)reference);
            builder.CloseComponent();
        }

        /// <summary>
        /// OpenRegion gives each call its own sequence scope, so the fixed inner numbers 0–3 do not
        /// collide across the five fields.
        /// </summary>
        private static void RenderField(RenderTreeBuilder builder, int sequence, int sm, string label, bool? required, RenderFragment input)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 12);
            builder.AddComponentParameter(2, "sm", sm);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<FormField>(0);
                item.AddComponentParameter(1, "Label", label);
                // Required is added only when a value was given, so a null leaves FormField's own
                // default in place.
                if (required.HasValue)
                {
                    item.AddComponentParameter(2, "Required", required.Value);
                }
                item.AddComponentParameter(3, "ChildContent", input);
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void RenderNameInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddComponentParameter(1, "Variant", Variant.Outlined);
            builder.AddComponentParameter(2, "Margin", Margin.Dense);
            builder.AddComponentParameter(3, "Required", true);
            builder.AddComponentParameter(4, "RequiredError", "الاسم مطلوب");
            builder.AddComponentParameter(5, "Adornment", Adornment.Start);
            builder.AddComponentParameter(6, "AdornmentIcon", Icons.Material.Filled.Person);
            builder.AddComponentParameter(7, "AdornmentColor", Color.Primary);
            // With Immediate set, _model.Name updates on each keystroke rather than when the field
            // loses focus.
            builder.AddComponentParameter(8, "Immediate", true);
            builder.AddComponentParameter(9, "Value", _model.Name);
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _model.Name = v));
            builder.CloseComponent();
        }

        private void RenderNumberInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudNumericField<int>>(0);
            builder.AddComponentParameter(1, "Variant", Variant.Outlined);
            builder.AddComponentParameter(2, "Margin", Margin.Dense);
            // Blocks negative numbers. The value suggested from MaxNumber can still be edited.
            builder.AddComponentParameter(3, "Min", 0);
            builder.AddComponentParameter(4, "Immediate", true);
            builder.AddComponentParameter(5, "Value", _model.Number);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<int>(this, v => _model.Number = v));
            builder.CloseComponent();
        }

        private void RenderPasswordInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddComponentParameter(1, "Variant", Variant.Outlined);
            builder.AddComponentParameter(2, "Margin", Margin.Dense);
            builder.AddComponentParameter(3, "InputType", InputType.Password);
            // Required only when adding, matching the label and the optional edit-mode password.
            builder.AddComponentParameter(4, "Required", !IsEdit);
            builder.AddComponentParameter(5, "RequiredError", "كلمة المرور مطلوبة");
            builder.AddComponentParameter(6, "Adornment", Adornment.Start);
            builder.AddComponentParameter(7, "AdornmentIcon", Icons.Material.Filled.Key);
            builder.AddComponentParameter(8, "Value", _model.Password);
            builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _model.Password = v));
            builder.CloseComponent();
        }

        private void RenderSelect(RenderTreeBuilder builder, string placeholder, string requiredError, List<KeyValueDto> items, Guid value, Action<Guid> setValue)
        {
            builder.OpenComponent<MudSelect<Guid>>(0);
            builder.AddComponentParameter(1, "Variant", Variant.Outlined);
            builder.AddComponentParameter(2, "Margin", Margin.Dense);
            builder.AddComponentParameter(3, "Dense", true);
            builder.AddComponentParameter(4, "Placeholder", placeholder);
            // Guid.Empty counts as nothing chosen, and it is also what GroupId and DepartmentId
            // hold until the user picks one. For that value the validator returns requiredError,
            // so form validation fails.
            builder.AddComponentParameter(5, "Validation", new Func<Guid, string?>(v => v == Guid.Empty ? requiredError : null));
            builder.AddComponentParameter(6, "Value", value);
            // Wrapping setValue in an EventCallback bound to this component re-renders the dialog
            // after each selection.
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<Guid>(this, setValue));
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(options =>
            {
                // If the preload failed, the list is empty. The select then has no options, and
                // its validation can never pass.
                foreach (var item in items)
                {
                    options.OpenComponent<MudSelectItem<Guid>>(0);
                    options.AddComponentParameter(1, "Value", item.Key);
                    options.AddComponentParameter(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, item.Value)));
                    options.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        private void RenderActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(0, "إلغاء")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(4);
            builder.AddComponentParameter(5, "Variant", Variant.Filled);
            builder.AddComponentParameter(6, "Color", Color.Primary);
            // Disabled while a request is in flight, which prevents double submission, and also
            // while the initial data is still loading.
            builder.AddComponentParameter(7, "Disabled", _saving || _loading);
            builder.AddComponentParameter(8, "StartIcon", Icons.Material.Filled.Save);
            builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(text => text.AddContent(0, _saving ? "جارٍ الحفظ..." : "حفظ")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Both requests are started before either is awaited, so in edit mode they run
        /// concurrently instead of one after the other.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var preloadTask = Api.PreloadAsync();
            // In add mode there is no detail request; the null task skips the whole detail block
            // below.
            var detailTask = IsEdit ? Api.GetAsync(Id!.Value) : null;

            var preload = await preloadTask;
            if (preload.IsSuccess && preload.Value is not null)
            {
                _groups = preload.Value.Groups;
                _departments = preload.Value.Departments;
                if (!IsEdit)
                {
                    // The next free number is suggested only for a new user: the Api's MaxNumber
                    // is already the highest number + 1, so if the highest is 41, the field starts
                    // at 42. The user can still change it, and the field's Min allows values down to 0.
                    _model.Number = preload.Value.MaxNumber;
                }
            }
            else
            {
                // Uses the API's message when there is one, otherwise a generic failure text.
                // Either way the dialog stays usable.
                Snackbar.Add(preload.Error ?? "تعذّر تحميل البيانات", Severity.Error);
            }

            if (detailTask is not null)
            {
                // The details are awaited even when the preload failed, so an edit can still show
                // the user's values with empty select lists.
                var detail = await detailTask;

                if (detail.IsSuccess && detail.Value is not null)
                {
                    // Only these four fields are copied from the details. Password keeps
                    // UserForm's default, and the preloaded Number suggestion is not applied in
                    // edit mode.
                    _model = new UserForm
                    {
                        Name = detail.Value.Name,
                        Number = detail.Value.Number,
                        GroupId = detail.Value.GroupId,
                        DepartmentId = detail.Value.DepartmentId
                    };
                }
                else
                {
                    Snackbar.Add(detail.Error ?? "تعذّر تحميل المستخدم", Severity.Error);
                }
            }

            // Once this method completes, Blazor re-renders and the spinner is replaced by the
            // form.
            _loading = false;
        }

        private async Task SaveAsync()
        {
            // Runs every field's validation, including the Guid.Empty check on both selects,
            // before IsValid is read.
            await _form.Validate();

            if (!_form.IsValid)
            {
                return;
            }

            // Drives the disabled state and the "saving" label of the save button.
            _saving = true;

            var r = IsEdit
                 ? await Api.UpdateAsync(Id!.Value, _model)
                 : await Api.CreateAsync(_model);

            // Cleared before the result is checked, so after a failed save the button is enabled
            // again for a retry.
            _saving = false;

            if (r.IsSuccess)
            {
                Snackbar.Add(IsEdit ? "تم التعديل" : "تمت الإضافة", Severity.Success);
                // Ok(true) tells the caller that something was saved. Cancel ends the dialog with
                // a canceled result instead.
                MudDialog.Close(DialogResult.Ok(true));
            }
            else
            {
                Snackbar.Add(r.Error ?? "تعذّر الحفظ", Severity.Error);
            }
        }

        private void Cancel() => MudDialog.Cancel();
    }
}
