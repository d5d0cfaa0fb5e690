/*
 * Renders a page heading as one flex row: a large primary-coloured icon, then a block holding the
 * title and an optional description, then whatever child content the caller supplies. A spacer
 * between the text block and the child content takes up the free width, so the caller's buttons
 * sit at the far end of the row.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace IxdaLor.ERP.Web.Components.Shared;

/// <summary>
/// رأس الصفحة الموحّد: أيقونة + عنوان + شرح + مساحة إجراءات (ChildContent) يُدفع لليسار تلقائياً (RTL).
/// </summary>
public class PageHeader : ComponentBase
{
    [Parameter][EditorRequired] public string Icon { get; set; } = string.Empty;
    [Parameter][EditorRequired] public string Title { get; set; } = string.Empty;
    [Parameter] public string? Description { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match each frame across renders.
    /// The lambdas that fill the MudText contents are separate fragments with their own frames.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center mb-4");

        builder.OpenComponent<MudIcon>(2);
        builder.AddComponentParameter(3, "Icon", Icon);
        builder.AddComponentParameter(4, "Color", Color.Primary);
        builder.AddComponentParameter(5, "Size", Size.Large);
        // "me-3" is a margin on the logical end side, so the gap between icon and title follows
        // the text direction.
        builder.AddComponentParameter(6, "Class", "me-3");
        builder.CloseComponent();

        builder.OpenElement(7, "div");
        builder.OpenComponent<MudText>(8);
        builder.AddComponentParameter(9, "Typo", Typo.h5);
        builder.AddComponentParameter(10, "Style", "font-weight:700;");
        builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(b => b.AddContent(12, Title)));
        builder.CloseComponent();
        // A null, empty or whitespace-only description adds no second line, so the header
        // collapses to the title alone.
        if (!string.IsNullOrWhiteSpace(Description))
        {
            builder.OpenComponent<MudText>(13);
            builder.AddComponentParameter(14, "Typo", Typo.body2);
            builder.AddComponentParameter(15, "Color", Color.Secondary);
            builder.AddComponentParameter(16, "ChildContent", (RenderFragment)(b => b.AddContent(17, Description)));
            builder.CloseComponent();
        }
        builder.CloseElement();

        // MudSpacer grows to fill the row. Without it, ChildContent would sit right after the
        // title instead of at the row's end.
        builder.OpenComponent<MudSpacer>(18);
        builder.CloseComponent();
        builder.AddContent(19, ChildContent);

        builder.CloseElement();
    }
}
