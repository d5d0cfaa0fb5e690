/*
 * Renders a password-change page by building its render tree by hand, inside MudBlazor's theme and
 * popover providers. The form fields are kept in private strings that each text field updates
 * through its ValueChanged callback. SubmitAsync checks that the new and confirmed passwords
 * match, sends a ChangePasswordRequest through IAuthApi, applies any returned token to the
 * AuthSession and navigates to "/". Session.MustChangePassword switches the labels and intro text,
 * and also what cancel does: it either logs out and goes to /login, or simply returns to "/".
 * Errors from the local check or the API are stored in _error and appear as an alert on the next
 * render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Contracts.Auth;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Services.Auth;

namespace IxdaLor.ERP.Web.Components.Pages;

[Microsoft.AspNetCore.Components.Layout(typeof(IxdaLor.ERP.Web.Components.Layout.EmptyLayout))]
[Route("/change-password")]
public class ChangePassword : ComponentBase
{
    /// <summary>
    /// Each icon constant is raw SVG inner markup, passed as the string Icon or AdornmentIcon
    /// parameter.
    /// </summary>
    private const string KeyIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M21,10h-8.35C11.83,7.67,9.61,6,7,6c-3.31,0-6,2.69-6,6s2.69,6,6,6c2.61,0,4.83-1.67,5.65-4H13l2,2l2-2l2,2l4-4.04L21,10z M7,15c-1.65,0-3-1.35-3-3c0-1.65,1.35-3,3-3s3,1.35,3,3C10,13.65,8.65,15,7,15z\"/></g>";
    private const string LockIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M18 8h-1V6c0-2.76-2.24-5-5-5S7 3.24 7 6v2H6c-1.1 0-2 .9-2 2v10c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V10c0-1.1-.9-2-2-2zm-6 9c-1.1 0-2-.9-2-2s.9-2 2-2 2 .9 2 2-.9 2-2 2zm3.1-9H8.9V6c0-1.71 1.39-3.1 3.1-3.1 1.71 0 3.1 1.39 3.1 3.1v2z\"/>";
    private const string MailIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 4H4c-1.1 0-1.99.9-1.99 2L2 18c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zm0 4l-8 5-8-5V6l8 5 8-5v2z\"/>";

    /// <summary>
    /// Emitted as raw markup after the wrapper div. It defines the login-wrap class that div uses:
    /// full viewport height, centred flex content and a gradient background.
    /// </summary>
    private const string PageStyle = "<style>\r\n    .login-wrap {\r\n        min-height: 100vh;\r\n        display: flex;\r\n        align-items: center;\r\n        justify-content: center;\r\n        background: linear-gradient(135deg, #1565C0 0%, #0D47A1 100%);\r\n        padding: 16px;\r\n    }\r\n</style>";

    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] private AuthSession Session { get; set; } = default!;
    [Inject] private IAuthApi AuthApi { get; set; } = default!;

    /// <summary>
    /// These start as empty strings rather than null, so each field's Value is never null and the
    /// equality check in SubmitAsync compares real text.
    /// </summary>
    private string _currentPassword = string.Empty;
    private string _newPassword = string.Empty;
    private string _confirmPassword = string.Empty;
    private string _email = string.Empty;

    /// <summary>
    /// When this is null or empty, no alert is rendered. SubmitAsync sets it and clears it.
    /// </summary>
    private string? _error;
    /// <summary>
    /// While true, the submit button is disabled and shows a spinner, and SubmitAsync returns at
    /// once.
    /// </summary>
    private bool _busy;

    /// <summary>
    /// Sequence numbers here are fixed literals from 0 to 12, so the diff matches frames across
    /// renders. The form has its own numbering inside its fragment.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(0, "تغيير كلمة المرور")));
        builder.CloseComponent();

        builder.OpenComponent<MudThemeProvider>(2);
        builder.AddComponentParameter(3, "Theme", AppTheme.Theme);
        builder.CloseComponent();

        builder.OpenComponent<MudPopoverProvider>(4);
        builder.CloseComponent();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "login-wrap");
        builder.OpenComponent<MudPaper>(7);
        builder.AddComponentParameter(8, "Elevation", 4);
        builder.AddComponentParameter(9, "Class", "pa-8");
        builder.AddComponentParameter(10, "Style", "width:100%;max-width:460px;");
        // RenderForm is passed as a RenderFragment, so it runs as the MudPaper's child content and
        // its sequence numbers start again at 0.
        builder.AddAttribute(11, "ChildContent", (RenderFragment)RenderForm);
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(12, PageStyle);
    }

    private void RenderForm(RenderTreeBuilder b)
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "d-flex flex-column align-center mb-6");

        b.OpenComponent<MudIcon>(2);
        b.AddComponentParameter(3, "Icon", KeyIcon);
        b.AddComponentParameter(4, "Color", Color.Primary);
        b.AddComponentParameter(5, "Size", Size.Large);
        b.CloseComponent();

        b.OpenComponent<MudText>(6);
        b.AddComponentParameter(7, "Typo", Typo.h5);
        b.AddComponentParameter(8, "Class", "mt-2");
        b.AddAttribute(9, "ChildContent", (RenderFragment)(t => t.AddContent(0, "تغيير كلمة المرور")));
        b.CloseComponent();

        b.OpenComponent<MudText>(10);
        b.AddComponentParameter(11, "Typo", Typo.body2);
        b.AddComponentParameter(12, "Color", Color.Secondary);
        // The lambda reads MustChangePassword at render time, so the intro text follows the
        // session state on every render.
        b.AddAttribute(13, "ChildContent", (RenderFragment)(t => t.AddContent(0,
            Session.MustChangePassword
                ? "أُعيد ضبط كلمة مرورك بكلمة مؤقّتة. اختر كلمة جديدة للمتابعة."
                : "اختر كلمة مرور جديدة لحسابك.")));
        b.CloseComponent();

        b.CloseElement();

        // Each field gets a single outer sequence number (14, 15, 16, 22). RenderTextField wraps
        // it in a region, so the inner numbers 0–10 don't collide between calls.
        RenderTextField(b, 14,
            Session.MustChangePassword ? "كلمة المرور المؤقّتة" : "كلمة المرور الحالية",
            null, InputType.Password, LockIcon, "mb-4",
            _currentPassword, v => _currentPassword = v);

        RenderTextField(b, 15, "كلمة المرور الجديدة", null, InputType.Password, KeyIcon, "mb-4",
            _newPassword, v => _newPassword = v);

        RenderTextField(b, 16, "تأكيد كلمة المرور", null, InputType.Password, KeyIcon, "mb-2",
            _confirmPassword, v => _confirmPassword = v);

        b.OpenComponent<MudText>(17);
        b.AddComponentParameter(18, "Typo", Typo.caption);
        b.AddComponentParameter(19, "Color", Color.Secondary);
        b.AddComponentParameter(20, "Class", "d-block mb-4");
        b.AddAttribute(21, "ChildContent", (RenderFragment)(t => t.AddContent(0, "كلمة المرور لا تقل عن 4 خانات (أرقام أو حروف).")));
        b.CloseComponent();

        RenderTextField(b, 22, "بريد الاسترداد",
            "يُستعمل فقط إن لم يكن لحسابك بريد مسجَّل، وإليه يُرسل رمز الاسترداد. تغيير بريد مسجَّل يتم من شاشة المستخدمين.",
            InputType.Email, MailIcon, "mb-4",
            _email, v => _email = v);

        // The alert frames 23–27 exist only while an error is set. The diff treats their
        // appearance and removal as an insertion or deletion.
        if (!string.IsNullOrEmpty(_error))
        {
            b.OpenComponent<MudAlert>(23);
            b.AddComponentParameter(24, "Severity", Severity.Error);
            b.AddComponentParameter(25, "Dense", true);
            b.AddComponentParameter(26, "Class", "mb-3");
            b.AddAttribute(27, "ChildContent", (RenderFragment)(t => t.AddContent(0, _error)));
            b.CloseComponent();
        }

        b.OpenComponent<MudButton>(28);
        b.AddComponentParameter(29, "Variant", Variant.Filled);
        b.AddComponentParameter(30, "Color", Color.Primary);
        b.AddComponentParameter(31, "FullWidth", true);
        b.AddComponentParameter(32, "Size", Size.Large);
        b.AddComponentParameter(33, "Disabled", _busy);
        // Creating the callback with this as receiver makes Blazor re-render the component after
        // SubmitAsync's synchronous part and again when its task completes. This is how the busy
        // spinner and the error show up.
        b.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitAsync));
        b.AddComponentParameter(35, "Class", "mt-2");
        b.AddAttribute(36, "ChildContent", (RenderFragment)RenderSubmitContent);
        b.CloseComponent();

        b.OpenComponent<MudButton>(37);
        b.AddComponentParameter(38, "Variant", Variant.Text);
        b.AddComponentParameter(39, "Color", Color.Default);
        b.AddComponentParameter(40, "FullWidth", true);
        b.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelAsync));
        b.AddComponentParameter(42, "Class", "mt-2");
        b.AddAttribute(43, "ChildContent", (RenderFragment)(t => t.AddContent(0, Session.MustChangePassword ? "تسجيل الخروج" : "إلغاء")));
        b.CloseComponent();
    }

    /// <summary>
    /// The two branches use different sequence numbers (0–4 against 5), so switching between the
    /// spinner and the plain label diffs cleanly.
    /// </summary>
    private void RenderSubmitContent(RenderTreeBuilder b)
    {
        if (_busy)
        {
            b.OpenComponent<MudProgressCircular>(0);
            b.AddComponentParameter(1, "Size", Size.Small);
            b.AddComponentParameter(2, "Indeterminate", true);
            b.AddComponentParameter(3, "Class", "me-2");
            b.CloseComponent();
            b.AddMarkupContent(4, "<span>جارٍ الحفظ...</span>");
            return;
        }

        b.AddMarkupContent(5, "<span>حفظ</span>");
    }

    /// <summary>
    /// The optional HelperText frame is added only when helperText is non-null; only the recovery
    /// email field passes one. Value is a snapshot taken at render time, and setValue writes back
    /// to the matching private field on each change.
    /// </summary>
    private void RenderTextField(RenderTreeBuilder b, int sequence, string label, string? helperText,
        InputType inputType, string icon, string cssClass, string value, Action<string> setValue)
    {
        b.OpenRegion(sequence);
        b.OpenComponent<MudTextField<string>>(0);
        b.AddComponentParameter(1, "Label", label);
        if (helperText is not null)
            b.AddComponentParameter(2, "HelperText", helperText);
        b.AddComponentParameter(3, "Variant", Variant.Outlined);
        b.AddComponentParameter(4, "Margin", Margin.Dense);
        b.AddComponentParameter(5, "InputType", inputType);
        b.AddComponentParameter(6, "Adornment", Adornment.Start);
        b.AddComponentParameter(7, "AdornmentIcon", icon);
        b.AddComponentParameter(8, "Class", cssClass);
        b.AddComponentParameter(9, "Value", value);
        b.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, v => setValue(v)));
        b.CloseComponent();
        b.CloseRegion();
    }

    private async Task SubmitAsync()
    {
        // Blocks a second submit while a request is still in flight.
        if (_busy) return;
        // Clears any previous message so that a stale error disappears on success or is replaced
        // on a new failure.
        _error = null;

        // Equality is the only local check. For example, "abcd" against "abce" sets the mismatch
        // error and sends no request.
        if (_newPassword != _confirmPassword)
        {
            _error = "كلمتا المرور غير متطابقتين.";
            return;
        }

        // Set before the await. The callback's intermediate render then shows the disabled button
        // with its spinner during the call.
        _busy = true;
        // The same CancellationToken default is passed, so the request is not cancellable from
        // this page.
        var result = await AuthApi.ChangePasswordAsync(new ChangePasswordRequest
        {
            CurrentPassword = _currentPassword,
            NewPassword = _newPassword,
            ConfirmNewPassword = _confirmPassword,
            Email = string.IsNullOrWhiteSpace(_email) ? null : _email.Trim()
        }, default);
        _busy = false;

        // On failure the API's error text is shown, and the entered values stay in the fields for
        // another try.
        if (!result.IsSuccess)
        {
            _error = result.Error;
            return;
        }

        // The returned string is applied to the session only when it is non-blank. This happens
        // before navigation, so the next page sees the updated session.
        if (!string.IsNullOrWhiteSpace(result.Value))
            await Session.ApplyRefreshedTokenAsync(result.Value);

        // forceLoad: false keeps navigation inside the running app, so the in-memory session state
        // persists.
        Navigation.NavigateTo("/", forceLoad: false);
    }

    private async Task CancelAsync()
    {
        // Under a forced change, cancelling logs the user out and sends them to /login instead of
        // letting them go back to "/".
        if (Session.MustChangePassword)
        {
            await Session.LogoutAsync();
            Navigation.NavigateTo("/login", forceLoad: false);
        }
        else
        {
            Navigation.NavigateTo("/", forceLoad: false);
        }
    }
}
