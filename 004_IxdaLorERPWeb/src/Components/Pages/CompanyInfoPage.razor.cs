/*
 * Blazor page that loads the company's details through the injected API, lets the user edit them
 * in a form, and saves them back. BuildRenderTree builds the markup by hand inside an
 * AuthorizeView with the "ViewSetting" policy. Authorized users see a progress bar until loading
 * finishes, then a form whose save button sits in a nested AuthorizeView with the "EditSetting"
 * policy. Every text field and the logo picker write straight into the shared _model, and
 * SaveAsync sends that same instance to the API. The _loading, _saving and _loadFailed flags, set
 * by the async methods, decide what each render shows and whether saving is allowed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Services.Admin;

namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/company-info")]
public class CompanyInfoPage : ComponentBase
{
    /// <summary>
    /// SVG markup strings passed as icon content to PageHeader, text-field adornments, the upload
    /// label's MudIcon and the save button.
    /// </summary>
    private const string HeaderIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20,7h-5V4c0-1.1-0.9-2-2-2h-2C9.9,2,9,2.9,9,4v3H4C2.9,7,2,7.9,2,9v11c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V9 C22,7.9,21.1,7,20,7z M9,12c0.83,0,1.5,0.67,1.5,1.5S9.83,15,9,15s-1.5-0.67-1.5-1.5S8.17,12,9,12z M12,18H6v-0.75c0-1,2-1.5,3-1.5 s3,0.5,3,1.5V18z M13,9h-2V4h2V9z M18,16.5h-4V15h4V16.5z M18,13.5h-4V12h4V13.5z\"/></g>";
    private const string PhoneIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6.62 10.79c1.44 2.83 3.76 5.14 6.59 6.59l2.2-2.2c.27-.27.67-.36 1.02-.24 1.12.37 2.33.57 3.57.57.55 0 1 .45 1 1V20c0 .55-.45 1-1 1-9.39 0-17-7.61-17-17 0-.55.45-1 1-1h3.5c.55 0 1 .45 1 1 0 1.25.2 2.45.57 3.57.11.35.03.74-.25 1.02l-2.2 2.2z\"/>";
    private const string EmailIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 4H4c-1.1 0-1.99.9-1.99 2L2 18c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zm0 4l-8 5-8-5V6l8 5 8-5v2z\"/>";
    private const string AddressIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C8.13 2 5 5.13 5 9c0 5.25 7 13 7 13s7-7.75 7-13c0-3.87-3.13-7-7-7zm0 9.5c-1.38 0-2.5-1.12-2.5-2.5s1.12-2.5 2.5-2.5 2.5 1.12 2.5 2.5-1.12 2.5-2.5 2.5z\"/>";
    private const string ImageIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M21 19V5c0-1.1-.9-2-2-2H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2zM8.5 13.5l2.5 3.01L14.5 12l4.5 6H5l3.5-4.5z\"/>";
    private const string SaveIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>";

    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICompanyInfoApi Api { get; set; } = default!;

    /// <summary>
    /// The single model instance that every field setter mutates and SaveAsync submits;
    /// OnInitializedAsync replaces it only after a successful load.
    /// </summary>
    private CompanyInfoModel _model = new();
    /// <summary>
    /// Starts true so the first render, which happens before LoadAsync completes, shows the
    /// progress bar instead of an empty form.
    /// </summary>
    private bool _loading = true;
    private bool _saving;
    /// <summary>
    /// Set only by a failed load and never cleared, so once it is true the save button stays
    /// disabled for the life of the page.
    /// </summary>
    private bool _loadFailed;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(2, "معلومات المنشأة")));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(3);
        builder.AddComponentParameter(4, "Policy", "ViewSetting");
        // The AuthenticationState argument is ignored; the lambda just returns the method group as
        // the fragment, so both branches render the same way for any user.
        builder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderAuthorized));
        builder.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => RenderNotAuthorized));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder b)
    {
        b.OpenComponent<PageHeader>(0);
        b.AddComponentParameter(1, "Icon", HeaderIcon);
        b.AddComponentParameter(2, "Title", "معلومات المنشأة");
        b.AddComponentParameter(3, "Description", "اسم المنشأة وشعارها وبيانات التواصل — تظهر على الفواتير والتقارير");
        b.CloseComponent();

        // While loading, only the header and progress bar are emitted and the form is skipped, so
        // no field binds to the blank placeholder model.
        if (_loading)
        {
            b.OpenComponent<MudProgressLinear>(4);
            b.AddComponentParameter(5, "Indeterminate", true);
            b.AddComponentParameter(6, "Color", Color.Primary);
            b.AddComponentParameter(7, "Class", "mb-3");
            b.CloseComponent();
            return;
        }

        b.OpenComponent<MudPaper>(8);
        b.AddComponentParameter(9, "Elevation", 2);
        b.AddComponentParameter(10, "Class", "pa-5");
        b.AddComponentParameter(11, "Style", "max-width:820px;");
        // The form is passed as a child fragment so its fields render inside the paper, which caps
        // the width at 820px.
        b.AddAttribute(12, "ChildContent", (RenderFragment)RenderForm);
        b.CloseComponent();
    }

    private void RenderForm(RenderTreeBuilder b)
    {
        b.OpenComponent<MudGrid>(0);
        b.AddComponentParameter(1, "Spacing", 3);
        b.AddAttribute(2, "ChildContent", (RenderFragment)RenderFields);
        b.CloseComponent();

        // Viewing and editing are gated separately: users with view rights but not edit rights see
        // the fields but get no save button.
        b.OpenComponent<AuthorizeView>(3);
        b.AddComponentParameter(4, "Policy", "EditSetting");
        b.AddAttribute(5, "ChildContent", (RenderFragment<AuthenticationState>)(_ => RenderSaveButton));
        b.CloseComponent();
    }

    private void RenderFields(RenderTreeBuilder b)
    {
        // A value of 6 makes the field half-width on small and larger screens (MudBlazor's
        // 12-column grid), so these four pair up two per row; null leaves the note and logo full
        // width.
        RenderItem(b, 6, "اسم المنشأة",
            f => RenderTextField(f, _model.Name, v => { _model.Name = v; }));
        RenderItem(b, 6, "الهاتف",
            f => RenderTextField(f, _model.Phone, v => { _model.Phone = v; }, icon: PhoneIcon));
        RenderItem(b, 6, "البريد الإلكتروني",
            f => RenderTextField(f, _model.Email, v => { _model.Email = v; }, icon: EmailIcon, inputType: InputType.Email));
        RenderItem(b, 6, "العنوان",
            f => RenderTextField(f, _model.Address, v => { _model.Address = v; }, icon: AddressIcon));
        RenderItem(b, null, "ملاحظة أسفل الفاتورة",
            f => RenderTextField(f, _model.CompanyNote, v => { _model.CompanyNote = v; }, lines: 2));
        RenderItem(b, null, "شعار المنشأة", RenderLogo);
    }

    /// <summary>
    /// Wraps the content in a grid item that always spans all 12 columns on extra-small screens,
    /// adding the sm breakpoint only when given, and puts a labelled FormField around the content.
    /// </summary>
    private static void RenderItem(RenderTreeBuilder b, int? sm, string label, RenderFragment content)
    {
        b.OpenComponent<MudItem>(0);
        b.AddComponentParameter(1, "xs", 12);
        if (sm is not null)
            b.AddComponentParameter(2, "sm", sm.Value);
        b.AddAttribute(3, "ChildContent", (RenderFragment)(i =>
        {
            i.OpenComponent<FormField>(4);
            i.AddComponentParameter(5, "Label", label);
            i.AddAttribute(6, "ChildContent", content);
            i.CloseComponent();
        }));
        b.CloseComponent();
    }

    /// <summary>
    /// Optional parameters are added only when supplied, so MudTextField keeps its own defaults for
    /// lines, input type and adornment otherwise.
    /// </summary>
    private void RenderTextField(RenderTreeBuilder b, string? value, Action<string> setter,
        string? icon = null, InputType? inputType = null, int? lines = null)
    {
        b.OpenComponent<MudTextField<string>>(0);
        b.AddComponentParameter(1, "Variant", Variant.Outlined);
        b.AddComponentParameter(2, "Margin", Margin.Dense);
        if (lines is not null)
            b.AddComponentParameter(3, "Lines", lines.Value);
        if (inputType is not null)
            b.AddComponentParameter(4, "InputType", inputType.Value);
        if (icon is not null)
        {
            b.AddComponentParameter(5, "Adornment", Adornment.Start);
            b.AddComponentParameter(6, "AdornmentIcon", icon);
        }
        b.AddComponentParameter(7, "Value", value);
        // Creating the callback with this as receiver makes Blazor re-render this page after each
        // change, so the setter's update to _model shows up in dependent markup such as the logo
        // preview.
        b.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
        b.CloseComponent();
    }

    /// <summary>
    /// The preview avatar and the remove button appear only when Image holds a non-blank value; the
    /// upload label is always shown.
    /// </summary>
    private void RenderLogo(RenderTreeBuilder b)
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "d-flex align-center gap-4");

        if (!string.IsNullOrWhiteSpace(_model.Image))
        {
            b.OpenComponent<MudAvatar>(2);
            b.AddComponentParameter(3, "Rounded", true);
            b.AddComponentParameter(4, "Style", "width:72px;height:72px;");
            b.AddAttribute(5, "ChildContent", (RenderFragment)(a =>
            {
                a.OpenComponent<MudImage>(6);
                a.AddComponentParameter(7, "Src", LogoSrc(_model.Image));
                a.CloseComponent();
            }));
            b.CloseComponent();
        }

        // The hidden InputFile sits inside the label, so clicking the styled label opens the
        // browser's file picker.
        b.OpenElement(8, "label");
        b.AddAttribute(9, "class", "mud-button-root mud-button mud-button-outlined mud-button-outlined-primary");
        b.AddAttribute(10, "style", "cursor:pointer;");
        b.OpenComponent<MudIcon>(11);
        b.AddComponentParameter(12, "Icon", ImageIcon);
        b.AddComponentParameter(13, "Size", Size.Small);
        b.AddComponentParameter(14, "Class", "me-1");
        b.CloseComponent();
        b.AddContent(15, " اختر صورة");
        b.OpenComponent<InputFile>(16);
        b.AddComponentParameter(17, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnLogoSelected));
        b.AddComponentParameter(18, "accept", "image/*");
        b.AddComponentParameter(19, "style", "display:none;");
        b.CloseComponent();
        b.CloseElement();

        if (!string.IsNullOrWhiteSpace(_model.Image))
        {
            b.OpenComponent<MudButton>(20);
            b.AddComponentParameter(21, "Variant", Variant.Text);
            b.AddComponentParameter(22, "Color", Color.Error);
            // Clearing Image only changes the in-memory model; the server copy changes only when
            // SaveAsync runs.
            b.AddComponentParameter(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _model.Image = null; }));
            b.AddAttribute(24, "ChildContent", (RenderFragment)(t => t.AddContent(25, "إزالة")));
            b.CloseComponent();
        }

        b.CloseElement();
    }

    private void RenderSaveButton(RenderTreeBuilder b)
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "d-flex justify-end mt-4");
        b.OpenComponent<MudButton>(2);
        b.AddComponentParameter(3, "Variant", Variant.Filled);
        b.AddComponentParameter(4, "Color", Color.Primary);
        b.AddComponentParameter(5, "StartIcon", SaveIcon);
        b.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        // Disabled while a save is in flight to block double submits, and after a failed load so
        // the blank model is never saved.
        b.AddComponentParameter(7, "Disabled", _saving || _loadFailed);
        b.AddAttribute(8, "ChildContent", (RenderFragment)(t => t.AddContent(9, "حفظ")));
        b.CloseComponent();
        b.CloseElement();
    }

    private static void RenderNotAuthorized(RenderTreeBuilder b)
    {
        b.OpenComponent<MudAlert>(0);
        b.AddComponentParameter(1, "Severity", Severity.Warning);
        b.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(3, "ليست لديك صلاحية عرض معلومات المنشأة.")));
        b.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // _loading is cleared whatever the outcome, so the form renders after both success and
        // failure.
        var res = await Api.LoadAsync();
        _loading = false;
        // The loaded model is used only when the call succeeded and returned a value. Otherwise
        // the page keeps the blank model, and Save stays disabled so empty fields are never submitted.
        if (res.IsSuccess && res.Value is not null)
            _model = res.Value;
        else
        {
            _loadFailed = true;
            Snackbar.Add(res.Error ?? "تعذّر تحميل بيانات المنشأة", Severity.Error);
        }
    }

    private async Task SaveAsync()
    {
        // Blazor re-renders at the first await of an async handler, so setting this before calling
        // the API disables the button while the request runs.
        _saving = true;
        var res = await Api.SaveAsync(_model);
        // Reset whether the save succeeded or failed, so the user can retry after an error.
        _saving = false;
        if (res.IsSuccess)
            Snackbar.Add("تم حفظ بيانات المنشأة", Severity.Success);
        else
            Snackbar.Add(res.Error ?? "تعذّر الحفظ", Severity.Error);
    }

    private async Task OnLogoSelected(Microsoft.AspNetCore.Components.Forms.InputFileChangeEventArgs e)
    {
        var file = e.File;
        if (file is null) return;
        // The limit is 2 * 1024 * 1024 = 2,097,152 bytes; a larger file triggers a warning and
        // leaves the current image as it is.
        if (file.Size > 2 * 1024 * 1024)
        {
            Snackbar.Add("حجم الصورة يتجاوز 2 ميجابايت", Severity.Warning);
            return;
        }
        using var ms = new System.IO.MemoryStream();
        // The same limit is passed to OpenReadStream, whose default maximum is much smaller and
        // would otherwise reject files that passed the check above.
        await file.OpenReadStream(2 * 1024 * 1024).CopyToAsync(ms);
        // Stores a full data URL built from the browser-reported content type, e.g.
        // "data:image/png;base64,...". Base64 grows the data by 4/3, so a 2,097,152-byte file
        // becomes a 2,796,204-character payload.
        _model.Image = $"data:{file.ContentType};base64,{Convert.ToBase64String(ms.ToArray())}";
    }

    /// Accept both a full data-url (new uploads) and a raw base64 string.
    private static string LogoSrc(string? raw)
    {
        // Blank input yields an empty string; RenderLogo only calls this when Image is non-blank.
        if (string.IsNullOrWhiteSpace(raw)) return "";
        // Any string already starting with "data:" passes through unchanged; any other value is
        // treated as raw base64 and labelled as PNG, whatever its actual format.
        return raw.StartsWith("data:") ? raw : $"data:image/png;base64,{raw}";
    }
}
