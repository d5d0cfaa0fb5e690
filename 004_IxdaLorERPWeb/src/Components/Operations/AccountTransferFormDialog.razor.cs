/*
 * Shows a MudBlazor dialog that records a transfer from a debit account to a credit account.
 * OnInitializedAsync loads the account options, reads the user id claim and fetches the preload
 * number into the shared _model while _loading keeps a spinner on screen. BuildRenderTree joins
 * the title, content and action fragments; each field reads from _model or _date and writes back
 * through its ValueChanged callback. SaveAsync runs the form's validation and then its own checks,
 * copies the date, calls CreateAsync and closes the dialog with Ok(true) on success, while Cancel
 * dismisses it.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Operations;

public class AccountTransferFormDialog : ComponentBase
{
    /// <summary>
    /// Cascaded by the hosting dialog service; SaveAsync closes it with a result and Cancel
    /// dismisses it.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private AuthenticationStateProvider AuthState { get; set; } = null!;
    [Inject] private IAccountApi AccountApi { get; set; } = null!;
    [Inject] private IAccountTransferApi Api { get; set; } = null!;

    /// <summary>
    /// The one object sent to CreateAsync, so every field callback writes straight into it.
    /// </summary>
    private readonly AccountTransferForm _model = new();
    /// <summary>
    /// Assigned by the reference capture in RenderContent, which only runs once loading is done, so
    /// SaveAsync depends on the Save button staying disabled until then.
    /// </summary>
    private MudForm _form = null!;
    /// <summary>
    /// Key is the account id the autocomplete stores and Value is the name it shows; it stays empty
    /// when loading fails, so searches then find nothing.
    /// </summary>
    private List<KeyValueOption> _accounts = [];
    /// <summary>
    /// Held apart from _model because the picker binds a nullable DateTime; SaveAsync copies it
    /// into _model.Date.
    /// </summary>
    private DateTime? _date = DateTime.Now.Date;

    /// <summary>
    /// Starts true so the first render shows the spinner rather than an empty form.
    /// </summary>
    private bool _loading = true;
    private bool _saving;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)RenderTitle);
        builder.AddAttribute(2, "DialogContent", (RenderFragment)RenderContent);
        builder.AddAttribute(3, "DialogActions", (RenderFragment)RenderActions);
        builder.CloseComponent();
    }

    private void RenderTitle(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center gap-2");
        builder.OpenComponent<MudIcon>(2);
        builder.AddComponentParameter(3, "Icon", Icons.Material.Filled.SwapHoriz);
        builder.AddComponentParameter(4, "Color", Color.Primary);
        builder.CloseComponent();
        builder.OpenComponent<MudText>(5);
        builder.AddComponentParameter(6, "Typo", Typo.h6);
        builder.AddComponentParameter(7, "Style", "font-weight:700;");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(0, "إضافة تحويل بين حسابين")));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        // Returning early means MudForm is never created while loading, so _form stays unassigned.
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

        // The sequence numbers continue past the spinner branch's 0 to 4, so the diff treats the
        // form and the spinner as different subtrees.
        builder.OpenComponent<MudForm>(5);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderFields);
        builder.AddComponentReferenceCapture(7, form => _form = (MudForm)form);
        builder.CloseComponent();
    }

    private void RenderFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "Spacing", 3);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
        {
            grid.AddContent(0, AccountItem("من حساب (مدين)", _model.DebitAccountId, value => _model.DebitAccountId = value));
            grid.AddContent(1, AccountItem("إلى حساب (دائن)", _model.CreditAccountId, value => _model.CreditAccountId = value));
            grid.AddContent(2, FieldItem(6, "القيمة", true, RenderValueField));
            grid.AddContent(3, FieldItem(6, "التاريخ", false, RenderDateField));
            grid.AddContent(4, FieldItem(null, "ملاحظة", false, RenderNoteField));
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each field is full width on xs (12) and uses sm when given, so 6 puts two fields on a row
    /// while the note, passed null, keeps full width; required only sets FormField's Required flag.
    /// </summary>
    private static RenderFragment FieldItem(int? sm, string label, bool required, RenderFragment content) => builder =>
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 12);
        if (sm.HasValue) builder.AddComponentParameter(2, "sm", sm.Value);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<FormField>(0);
            item.AddComponentParameter(1, "Label", label);
            if (required) item.AddComponentParameter(2, "Required", true);
            item.AddAttribute(3, "ChildContent", content);
            item.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// The autocomplete's value is the account Guid, shown as text through AccountName; value is
    /// read at render time and setValue writes the choice back, which triggers a re-render with the
    /// new id.
    /// </summary>
    private RenderFragment AccountItem(string label, Guid value, Action<Guid> setValue) => FieldItem(6, label, true, builder =>
    {
        builder.OpenComponent<MudAutocomplete<Guid>>(0);
        builder.AddComponentParameter(1, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<Guid>>>(SearchAccounts));
        builder.AddComponentParameter(2, "ToStringFunc", new Func<Guid, string>(AccountName));
        builder.AddComponentParameter(3, "Variant", Variant.Outlined);
        builder.AddComponentParameter(4, "Margin", Margin.Dense);
        builder.AddComponentParameter(5, "Dense", true);
        builder.AddComponentParameter(6, "MaxItems", (int?)25);
        builder.AddComponentParameter(7, "Placeholder", "ابحث عن الحساب");
        builder.AddComponentParameter(8, "ResetValueOnEmptyText", false);
        builder.AddComponentParameter(9, "CoerceValue", false);
        builder.AddComponentParameter(10, "Adornment", Adornment.End);
        builder.AddComponentParameter(11, "AdornmentIcon", Icons.Material.Filled.Search);
        builder.AddComponentParameter(12, "Value", value);
        builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<Guid>(this, setValue));
        builder.CloseComponent();
    });

    private void RenderValueField(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudNumericField<decimal>>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Outlined);
        builder.AddComponentParameter(2, "Margin", Margin.Dense);
        // With a step of 0.01 and format "0.##", 12.5 shows as "12.5" and 12 as "12"; Immediate
        // pushes each keystroke into _model.Value.
        builder.AddComponentParameter(3, "Step", 0.01m);
        builder.AddComponentParameter(4, "Format", "0.##");
        builder.AddComponentParameter(5, "Immediate", true);
        builder.AddComponentParameter(6, "Adornment", Adornment.Start);
        builder.AddComponentParameter(7, "AdornmentIcon", Icons.Material.Filled.Payments);
        builder.AddComponentParameter(8, "Value", _model.Value);
        builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => _model.Value = value));
        builder.CloseComponent();
    }

    private void RenderDateField(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDatePicker>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Outlined);
        builder.AddComponentParameter(2, "Margin", Margin.Dense);
        builder.AddComponentParameter(3, "Date", _date);
        builder.AddComponentParameter(4, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => _date = value));
        builder.CloseComponent();
    }

    private void RenderNoteField(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Outlined);
        builder.AddComponentParameter(2, "Margin", Margin.Dense);
        builder.AddComponentParameter(3, "Lines", 2);
        builder.AddComponentParameter(4, "Value", _model.Note);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Note = value));
        builder.CloseComponent();
    }

    private void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddComponentParameter(2, "Variant", Variant.Text);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, "إلغاء")));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(4);
        builder.AddComponentParameter(5, "Variant", Variant.Filled);
        builder.AddComponentParameter(6, "Color", Color.Primary);
        // Disabling during _saving stops a second CreateAsync while one is pending, and during
        // _loading stops a click before _form exists.
        builder.AddComponentParameter(7, "Disabled", _saving || _loading);
        builder.AddComponentParameter(8, "StartIcon", Icons.Material.Filled.Save);
        builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(text => text.AddContent(0, _saving ? "جارٍ الحفظ..." : "حفظ")));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        var accountsResult = await AccountApi.ListAsync();
        // On failure the message, or the fallback text, is shown and _accounts stays empty;
        // loading carries on either way.
        if (accountsResult.IsSuccess && accountsResult.Value is not null) _accounts = accountsResult.Value;
        else Snackbar.Add(accountsResult.Error ?? "تعذّر تحميل الحسابات", Severity.Error);

        var principal = (await AuthState.GetAuthenticationStateAsync()).User;
        var idText = principal.FindFirst(ClaimTypes.NameIdentifier)?.Value;
        // A missing or non-Guid NameIdentifier claim leaves _model.UserId untouched.
        if (Guid.TryParse(idText, out var id)) _model.UserId = id;

        // The next transfer number comes from the preload's MaxNumber, as the Api requires one above 0.
        var preload = await Api.PreloadAsync();
        if (preload.IsSuccess && preload.Value is not null) _model.Number = preload.Value.MaxNumber;
        else Snackbar.Add(preload.Error ?? "تعذّر تحميل بيانات النموذج", Severity.Error);

        // Set only after the awaits finish, so the form, and its _form reference, does not render
        // until accounts, the user id and the number are ready.
        _loading = false;
    }

    /// <summary>
    /// A blank search returns every account and other text keeps names containing it, ignoring case
    /// and skipping null names; for example "cash" matches "Petty Cash". The result is capped at 25
    /// ids to match MaxItems.
    /// </summary>
    private Task<IEnumerable<Guid>> SearchAccounts(string? value, CancellationToken ct)
    {
        IEnumerable<KeyValueOption> source = !string.IsNullOrWhiteSpace(value)
            ? _accounts.Where(a => a.Value != null && a.Value.Contains(value, StringComparison.OrdinalIgnoreCase))
            : _accounts;
        return Task.FromResult(source.Take(25).Select(a => a.Key));
    }

    /// <summary>
    /// Unknown ids, such as Guid.Empty before anything is chosen, give an empty string, so the
    /// field shows blank.
    /// </summary>
    private string AccountName(Guid id)
        => _accounts.FirstOrDefault(a => a.Key == id)?.Value ?? string.Empty;

    private async Task SaveAsync()
    {
        // Validate must finish before IsValid is read, since it refreshes that flag.
        await _form.Validate();
        if (!_form.IsValid) return;

        // Guid.Empty is read as no account chosen for that side.
        if (_model.DebitAccountId == Guid.Empty || _model.CreditAccountId == Guid.Empty)
        {
            Snackbar.Add("اختر الحسابين", Severity.Warning);
            return;
        }

        // A transfer with the same account on both sides is rejected before any call is made.
        if (_model.DebitAccountId == _model.CreditAccountId)
        {
            Snackbar.Add("لا يمكن التحويل لنفس الحساب", Severity.Warning);
            return;
        }

        // Zero or negative amounts, such as 0 or -5, are rejected here and not sent to the Api.
        if (_model.Value <= 0)
        {
            Snackbar.Add("أدخل قيمة أكبر من صفر", Severity.Warning);
            return;
        }

        // A cleared picker gives null, so the current date and time is used instead.
        _model.Date = _date ?? DateTime.Now;
        // Set before the await so the render after the handler's synchronous part shows the
        // disabled button and the saving label during the call.
        _saving = true;
        var result = await Api.CreateAsync(_model);
        _saving = false;

        if (result.IsSuccess)
        {
            Snackbar.Add("تم إنشاء التحويل", Severity.Success);
            // Callers get Ok(true); on failure the dialog stays open with the entered data so the
            // user can retry.
            MudDialog.Close(DialogResult.Ok(true));
        }
        else
        {
            Snackbar.Add(result.Error ?? "تعذّر الحفظ", Severity.Error);
        }
    }

    private void Cancel() => MudDialog.Cancel();
}
