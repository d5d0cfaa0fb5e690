/*
 * Shows the details of one EventStoreRow in a dialog. When the component initializes, it formats
 * the row's Payload as indented JSON once and caches the result in _prettyPayload for rendering.
 * Meta and MetaCopy build icon, label and value rows directly with RenderTreeBuilder. MetaCopy
 * also adds a copy button that calls CopyAsync, which writes the value to the browser clipboard
 * through JS interop and reports the outcome in a snackbar. Event must be supplied before
 * initialization, because OnInitialized reads its Payload.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Rendering;
using IxdaLor.ERP.Web.Contracts.Admin;

namespace IxdaLor.ERP.Web.Components.Admin;

public partial class EventDetailDialog : ComponentBase
{
    [CascadingParameter] private MudBlazor.IMudDialogInstance MudDialog { get; set; } = null!;
    [Parameter] public EventStoreRow Event { get; set; } = null!;
    [Parameter] public string? BranchName { get; set; }

    private string _prettyPayload = string.Empty;

    /// <summary>
    /// OnInitialized runs only once per instance, so a later change to Event does not refresh the
    /// cached payload text.
    /// </summary>
    protected override void OnInitialized() => _prettyPayload = Pretty(Event.Payload);

    private static string Pretty(string json)
    {
        // A null or blank payload is shown as an em dash placeholder rather than an empty block.
        if (string.IsNullOrWhiteSpace(json)) return "—";
        try
        {
            using var doc = System.Text.Json.JsonDocument.Parse(json);
            return System.Text.Json.JsonSerializer.Serialize(doc.RootElement,
                new System.Text.Json.JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }
        catch { return json; }
    }

    [Inject] private MudBlazor.ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IJSRuntime JS { get; set; } = null!;

    private async Task CopyAsync(string text)
    {
        try
        {
            // Any interop failure, such as a missing clipboard API or a denied permission, is
            // caught and shown as a warning snackbar instead of escaping to the UI.
            await JS.InvokeVoidAsync("navigator.clipboard.writeText", text);
            Snackbar.Add("تم النسخ", MudBlazor.Severity.Success);
        }
        catch
        {
            Snackbar.Add("تعذّر النسخ", MudBlazor.Severity.Warning);
        }
    }

    /// <summary>قيمة خام (بدون تظليل) مع نسخ.</summary>
    private RenderFragment MetaCopy(string label, string value, string icon) => builder =>
    {
        // The sequence numbers are fixed constants for each call site, as Blazor's diffing
        // expects.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center gap-2 py-1");
        builder.OpenComponent<MudBlazor.MudIcon>(2);
        builder.AddComponentParameter(3, "Icon", icon);
        builder.AddComponentParameter(4, "Size", MudBlazor.Size.Small);
        builder.AddComponentParameter(5, "Color", MudBlazor.Color.Secondary);
        builder.CloseComponent();
        builder.OpenElement(6, "div");
        // min-width:0 lets this flex child shrink, so a long value does not push the copy button
        // out of the row.
        builder.AddAttribute(7, "style", "min-width:0;");
        builder.OpenComponent<MudBlazor.MudText>(8);
        builder.AddComponentParameter(9, "Typo", MudBlazor.Typo.caption);
        builder.AddComponentParameter(10, "Color", MudBlazor.Color.Secondary);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(0, label)));
        builder.CloseComponent();
        builder.OpenComponent<MudBlazor.MudText>(12);
        builder.AddComponentParameter(13, "Typo", MudBlazor.Typo.body2);
        // The value is rendered left-to-right in monospace, so identifiers read correctly inside a
        // right-to-left layout.
        builder.AddComponentParameter(14, "dir", "ltr");
        builder.AddComponentParameter(15, "Style", "font-weight:600;font-family:monospace;");
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(0, value)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenComponent<MudBlazor.MudIconButton>(17);
        builder.AddComponentParameter(18, "Icon", MudBlazor.Icons.Material.Filled.ContentCopy);
        builder.AddComponentParameter(19, "Size", MudBlazor.Size.Small);
        builder.AddComponentParameter(20, "Color", MudBlazor.Color.Default);
        // The lambda captures value, so the button copies exactly the text displayed in this row.
        builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyAsync(value)));
        builder.CloseComponent();
        builder.CloseElement();
    };

    private RenderFragment Meta(string label, string value, string icon) => builder =>
    {
        // This builds the same row as MetaCopy, but without the copy button and without the
        // monospace, left-to-right and shrink styling.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center gap-2 py-1");
        builder.OpenComponent<MudBlazor.MudIcon>(2);
        builder.AddComponentParameter(3, "Icon", icon);
        builder.AddComponentParameter(4, "Size", MudBlazor.Size.Small);
        builder.AddComponentParameter(5, "Color", MudBlazor.Color.Secondary);
        builder.CloseComponent();
        builder.OpenElement(6, "div");
        builder.OpenComponent<MudBlazor.MudText>(7);
        builder.AddComponentParameter(8, "Typo", MudBlazor.Typo.caption);
        builder.AddComponentParameter(9, "Color", MudBlazor.Color.Secondary);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(content => content.AddContent(0, label)));
        builder.CloseComponent();
        builder.OpenComponent<MudBlazor.MudText>(11);
        builder.AddComponentParameter(12, "Typo", MudBlazor.Typo.body2);
        builder.AddComponentParameter(13, "Style", "font-weight:600;");
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(0, value)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    };
}
