/*
 * Renders the sign-in screen as a centered card and signs the user in through AuthSession. The
 * card holds username and password fields, an error alert and two buttons. Field edits flow into
 * _username and _password through ValueChanged callbacks. A click on the submit button, or Enter
 * in the password field, calls SubmitAsync, which validates the MudForm captured during rendering
 * and calls LoginAsync. It then either navigates away or stores a message in _error for the next
 * render. _busy guards against overlapping submissions and drives the button's disabled state and
 * spinner.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/login")]
[Layout(typeof(Components.Layout.EmptyLayout))]
public class Login : ComponentBase
{
    private const string LockIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M18 8h-1V6c0-2.76-2.24-5-5-5S7 3.24 7 6v2H6c-1.1 0-2 .9-2 2v10c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V10c0-1.1-.9-2-2-2zm-6 9c-1.1 0-2-.9-2-2s.9-2 2-2 2 .9 2 2-.9 2-2 2zm3.1-9H8.9V6c0-1.71 1.39-3.1 3.1-3.1 1.71 0 3.1 1.39 3.1 3.1v2z\"/>";

    private const string PersonIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 12c2.21 0 4-1.79 4-4s-1.79-4-4-4-4 1.79-4 4 1.79 4 4 4zm0 2c-2.67 0-8 1.34-8 4v2h16v-2c0-2.66-5.33-4-8-4z\"/>";

    private const string KeyIcon =
        "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M21,10h-8.35C11.83,7.67,9.61,6,7,6c-3.31,0-6,2.69-6,6s2.69,6,6,6c2.61,0,4.83-1.67,5.65-4H13l2,2l2-2l2,2l4-4.04L21,10z M7,15c-1.65,0-3-1.35-3-3c0-1.65,1.35-3,3-3s3,1.35,3,3C10,13.65,8.65,15,7,15z\"/></g>";

    private const string LoginStyle =
        "<style>\r\n    .login-wrap {\r\n        min-height: 100vh;\r\n        display: flex;\r\n        align-items: center;\r\n        justify-content: center;\r\n        background: linear-gradient(135deg, #1565C0 0%, #0D47A1 100%);\r\n        padding: 16px;\r\n    }\r\n</style>";

    [Inject] private AuthSession Session { get; set; } = null!;
    [Inject] private NavigationManager Navigation { get; set; } = null!;
    /// <summary>
    /// Filled from the ReturnUrl query parameter and null when it is absent. It is read only after
    /// a successful login that does not require a password change.
    /// </summary>
    [SupplyParameterFromQuery] public string? ReturnUrl { get; set; }

    /// <summary>
    /// These hold the current field text. The text fields read them as Value and write them back
    /// through ValueChanged, so they are exactly what LoginAsync receives.
    /// </summary>
    private string _username = string.Empty;
    private string _password = string.Empty;

    /// <summary>
    /// Assigned by the reference capture in RenderCard once the form has rendered. SubmitAsync
    /// dereferences it, which works because no click or key event can arrive before that first
    /// render.
    /// </summary>
    private MudForm _form = null!;
    /// <summary>
    /// A non-empty value makes RenderForm show an error alert. It is cleared only when a submission
    /// passes validation, so a failed validation leaves an earlier error on screen.
    /// </summary>
    private string? _error;
    private bool _busy;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "تسجيل الدخول")));
        builder.CloseComponent();

        // MudBlazor components need a theme provider and a popover provider rendered above them.
        // This page renders both itself, using the shared AppTheme.Theme.
        builder.OpenComponent<MudThemeProvider>(3);
        builder.AddComponentParameter(4, "Theme", AppTheme.Theme);
        builder.CloseComponent();

        builder.OpenComponent<MudPopoverProvider>(5);
        builder.CloseComponent();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "login-wrap");
        builder.OpenComponent<MudPaper>(8);
        builder.AddComponentParameter(9, "Elevation", 4);
        builder.AddComponentParameter(10, "Class", "pa-8");
        builder.AddComponentParameter(11, "Style", "width:100%;max-width:420px;");
        builder.AddAttribute(12, "ChildContent", (RenderFragment)RenderCard);
        builder.CloseComponent();
        builder.CloseElement();

        // Emitted as raw markup so the login-wrap class used on the outer div gets its
        // full-height, centered, gradient layout.
        builder.AddMarkupContent(13, LoginStyle);
    }

    /// <summary>
    /// Each RenderFragment has its own sequence-number space, so numbering restarts at 0 here, in
    /// RenderForm and in RenderSubmitContent.
    /// </summary>
    private void RenderCard(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column align-center mb-6");

        builder.OpenComponent<MudIcon>(2);
        builder.AddComponentParameter(3, "Icon", LockIcon);
        builder.AddComponentParameter(4, "Color", Color.Primary);
        builder.AddComponentParameter(5, "Size", Size.Large);
        builder.CloseComponent();

        builder.OpenComponent<MudText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.h5);
        builder.AddComponentParameter(8, "Class", "mt-2");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(10, "نظام الأفق")));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(11);
        builder.AddComponentParameter(12, "Typo", Typo.body2);
        builder.AddComponentParameter(13, "Color", Color.Secondary);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, "تسجيل الدخول")));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenComponent<MudForm>(16);
        builder.AddAttribute(17, "ChildContent", (RenderFragment)RenderForm);
        // The capture runs after the form component is created and gives SubmitAsync the instance
        // it needs to call Validate and read IsValid.
        builder.AddComponentReferenceCapture(18, form => _form = (MudForm)form);
        builder.CloseComponent();
    }

    private void RenderForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", "اسم المستخدم");
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "Margin", Margin.Dense);
        builder.AddComponentParameter(4, "Required", true);
        builder.AddComponentParameter(5, "RequiredError", "اسم المستخدم مطلوب");
        builder.AddComponentParameter(6, "Adornment", Adornment.Start);
        builder.AddComponentParameter(7, "AdornmentIcon", PersonIcon);
        builder.AddComponentParameter(8, "Immediate", true);
        builder.AddComponentParameter(9, "Class", "mb-4");
        // Value plus ValueChanged form a manual two-way binding. Immediate pushes each keystroke
        // into _username rather than waiting for the field to lose focus.
        builder.AddComponentParameter(10, "Value", _username);
        builder.AddComponentParameter(11, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => _username = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(12);
        builder.AddComponentParameter(13, "Label", "كلمة المرور");
        builder.AddComponentParameter(14, "Variant", Variant.Outlined);
        builder.AddComponentParameter(15, "Margin", Margin.Dense);
        builder.AddComponentParameter(16, "InputType", InputType.Password);
        builder.AddComponentParameter(17, "Required", true);
        builder.AddComponentParameter(18, "RequiredError", "كلمة المرور مطلوبة");
        builder.AddComponentParameter(19, "Adornment", Adornment.Start);
        builder.AddComponentParameter(20, "AdornmentIcon", KeyIcon);
        // Immediate keeps _password current on every keystroke, so Enter submits through OnKeyDown
        // using the value just typed.
        builder.AddComponentParameter(48, "Immediate", true);
        builder.AddComponentParameter(21, "OnKeyDown",
            EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
        builder.AddComponentParameter(22, "Class", "mb-2");
        builder.AddComponentParameter(23, "Value", _password);
        builder.AddComponentParameter(24, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => _password = value));
        builder.CloseComponent();

        // An empty string is treated the same as null, so the alert is left out entirely rather
        // than rendered empty.
        if (!string.IsNullOrEmpty(_error))
        {
            builder.OpenComponent<MudAlert>(25);
            builder.AddComponentParameter(26, "Severity", Severity.Error);
            builder.AddComponentParameter(27, "Dense", true);
            builder.AddComponentParameter(28, "Class", "mb-3");
            builder.AddAttribute(29, "ChildContent", (RenderFragment)(alert => alert.AddContent(30, _error)));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudButton>(31);
        builder.AddComponentParameter(32, "Variant", Variant.Filled);
        builder.AddComponentParameter(33, "Color", Color.Primary);
        builder.AddComponentParameter(34, "FullWidth", true);
        builder.AddComponentParameter(35, "Size", Size.Large);
        // This disables mouse clicks only. The Enter-key path reaches SubmitAsync without passing
        // through the button, so SubmitAsync checks _busy itself.
        builder.AddComponentParameter(36, "Disabled", _busy);
        builder.AddComponentParameter(37, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, SubmitAsync));
        builder.AddComponentParameter(38, "Class", "mt-2");
        builder.AddAttribute(39, "ChildContent", (RenderFragment)RenderSubmitContent);
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(40);
        builder.AddComponentParameter(41, "Variant", Variant.Text);
        builder.AddComponentParameter(42, "Color", Color.Default);
        builder.AddComponentParameter(43, "FullWidth", true);
        builder.AddComponentParameter(44, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigation.NavigateTo("/forgot-password")));
        builder.AddComponentParameter(45, "Class", "mt-2");
        builder.AddAttribute(46, "ChildContent", (RenderFragment)(button => button.AddContent(47, "نسيت كلمة المرور؟")));
        builder.CloseComponent();
    }

    /// <summary>
    /// While _busy is set, the button shows a small spinner beside its busy label. Otherwise it
    /// shows the normal label, and the early return keeps the two from appearing together.
    /// </summary>
    private void RenderSubmitContent(RenderTreeBuilder builder)
    {
        if (_busy)
        {
            builder.OpenComponent<MudProgressCircular>(0);
            builder.AddComponentParameter(1, "Size", Size.Small);
            builder.AddComponentParameter(2, "Indeterminate", true);
            builder.AddComponentParameter(3, "Class", "me-2");
            builder.CloseComponent();
            builder.AddMarkupContent(4, "<span>جارٍ الدخول...</span>");
            return;
        }

        builder.AddMarkupContent(5, "<span>دخول</span>");
    }

    /// <summary>
    /// Both the main Enter key and the keypad Enter submit, and every other key is ignored.
    /// </summary>
    private async Task OnKeyDown(KeyboardEventArgs e)
    {
        if (e.Key is "Enter" or "NumpadEnter")
            await SubmitAsync();
    }

    private async Task SubmitAsync()
    {
        // The guard stops re-entry when Enter is pressed again, or a click arrives, while a login
        // call is still pending.
        if (_busy) return;

        // Validate runs the Required rules on both fields and shows their RequiredError texts. An
        // invalid form returns here without calling the session or clearing _error.
        await _form.Validate();
        if (!_form.IsValid) return;

        _busy = true;
        _error = null;

        var result = await Session.LoginAsync(_username, _password);

        // _busy is reset before branching, so both the success and failure paths leave the button
        // enabled.
        _busy = false;

        if (result.IsSuccess)
        {
            // A required password change takes precedence, and ReturnUrl is dropped in that case.
            if (Session.MustChangePassword)
                Navigation.NavigateTo("/change-password");
            else
            {
                // A null or whitespace ReturnUrl goes to the root. Otherwise the value is
                // unescaped once more and passed through ResolveLocalTarget. For example,
                // "%2Forders%3Fid%3D5" becomes "/orders?id=5", which then resolves onto the base
                // URI.
                var target = string.IsNullOrWhiteSpace(ReturnUrl) ? "/" : ResolveLocalTarget(Uri.UnescapeDataString(ReturnUrl));
                Navigation.NavigateTo(target);
            }
        }
        else
        {
            // If the session reports failure without a message, a fixed fallback message is shown
            // instead.
            _error = result.Error ?? "فشل تسجيل الدخول";
        }
    }

    /// <summary>
    /// Keeps navigation on the application's own origin. Any URI that cannot be built or that
    /// points elsewhere collapses to "/", and an accepted target is returned as an absolute URI.
    /// </summary>
    private string ResolveLocalTarget(string target)
    {
        var baseUri = new Uri(Navigation.BaseUri);
        // Relative targets such as "/orders" are combined with the base URI. An absolute target
        // keeps its own scheme and host, so it is caught by the comparison below.
        if (!Uri.TryCreate(baseUri, target, out var resolved))
            return "/";

        // GetLeftPart(Authority) yields scheme, host and port, compared without regard to case. A
        // protocol-relative "//otherhost/x" or an absolute URI on another host differs here and
        // returns "/".
        return string.Equals(resolved.GetLeftPart(UriPartial.Authority), baseUri.GetLeftPart(UriPartial.Authority), StringComparison.OrdinalIgnoreCase)
            ? resolved.AbsoluteUri
            : "/";
    }
}
