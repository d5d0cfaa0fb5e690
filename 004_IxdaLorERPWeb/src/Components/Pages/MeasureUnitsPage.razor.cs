/*
 * Serves the /measure-units page. It sets the page title, then hands all listing and editing to
 * the shared ReferenceCrudPage component. That component gets fixed labels, a Route value, an icon
 * and four permission names. The render tree is built by hand, so each frame keeps a fixed
 * sequence number across renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using IxdaLor.ERP.Web.Components.Shared;
namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/measure-units")]
public class MeasureUnitsPage : ComponentBase
{
    /// <summary>
    /// SVG inner markup with groups and paths but no outer svg element, passed as the Icon
    /// parameter; as a const, every render supplies the same value.
    /// </summary>
    private const string UnitIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M14,11V8c4.56-0.58,8-3.1,8-6H2c0,2.9,3.44,5.42,8,6l0,3c-3.68,0.73-8,3.61-8,11h6v-2H4.13c0.93-6.83,6.65-7.2,7.87-7.2 s6.94,0.37,7.87,7.2H16v2h6C22,14.61,17.68,11.73,14,11z M12,22c-1.1,0-2-0.9-2-2c0-0.55,0.22-1.05,0.59-1.41 C11.39,17.79,16,16,16,16s-1.79,4.61-2.59,5.41C13.05,21.78,12.55,22,12,22z\"/></g>";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The fragment emits its text at sequence 2 inside its own builder, which is why the outer
        // sequence goes from 1 straight to 3.
        RenderFragment titleContent = titleBuilder => titleBuilder.AddMarkupContent(2, "وحدات القياس");

        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", titleContent);
        builder.CloseComponent();

        // A whitespace-only frame between the title component and the CRUD component.
        builder.AddMarkupContent(3, "\r\n\r\n");

        builder.OpenComponent<ReferenceCrudPage>(4);
        builder.AddComponentParameter(5, "Title", "وحدات القياس");
        builder.AddComponentParameter(6, "Description", "إدارة وحدات القياس");
        builder.AddComponentParameter(7, "EntityLabel", "وحدة");
        // Route and the four permission names below all use MeasureUnit; the permission names
        // differ only by their View, Add, Edit or Delete prefix.
        builder.AddComponentParameter(8, "Route", "MeasureUnit");
        builder.AddComponentParameter(9, "Icon", UnitIcon);
        builder.AddComponentParameter(10, "ViewPerm", "ViewMeasureUnit");
        builder.AddComponentParameter(11, "AddPerm", "AddMeasureUnit");
        builder.AddComponentParameter(12, "EditPerm", "EditMeasureUnit");
        builder.AddComponentParameter(13, "DeletePerm", "DeleteMeasureUnit");
        builder.CloseComponent();
    }
}
