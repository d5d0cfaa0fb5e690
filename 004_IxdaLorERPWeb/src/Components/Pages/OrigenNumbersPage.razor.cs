/*
 * Serves the /origin-numbers page in the same way as MeasureUnitsPage. It sets the title and
 * passes ReferenceCrudPage an OrigenNumber route, its own icon and matching View, Add, Edit and
 * Delete permission names. The sequence numbers 0 through 13 match the other page frame for frame.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using IxdaLor.ERP.Web.Components.Shared;
namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/origin-numbers")]
public class OrigenNumbersPage : ComponentBase
{
    /// <summary>
    /// Bare SVG path markup with no wrapping groups, unlike the measure-unit icon, passed as Icon.
    /// </summary>
    private const string OriginIcon = "<path d=\"M20 10V8h-4V4h-2v4h-4V4H8v4H4v2h4v4H4v2h4v4h2v-4h4v4h2v-4h4v-2h-4v-4h4zm-6 4h-4v-4h4v4z\"/>";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        RenderFragment titleContent = titleBuilder => titleBuilder.AddMarkupContent(2, "أرقام المنشأ");

        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", titleContent);
        builder.CloseComponent();

        builder.AddMarkupContent(3, "\r\n\r\n");

        builder.OpenComponent<ReferenceCrudPage>(4);
        builder.AddComponentParameter(5, "Title", "أرقام المنشأ");
        builder.AddComponentParameter(6, "Description", "إدارة أرقام المنشأ");
        builder.AddComponentParameter(7, "EntityLabel", "رقم منشأ");
        // Route and all four permission names use the spelling OrigenNumber, while the page URL
        // above uses origin-numbers.
        builder.AddComponentParameter(8, "Route", "OrigenNumber");
        builder.AddComponentParameter(9, "Icon", OriginIcon);
        builder.AddComponentParameter(10, "ViewPerm", "ViewOrigenNumber");
        builder.AddComponentParameter(11, "AddPerm", "AddOrigenNumber");
        builder.AddComponentParameter(12, "EditPerm", "EditOrigenNumber");
        builder.AddComponentParameter(13, "DeletePerm", "DeleteOrigenNumber");
        builder.CloseComponent();
    }
}
