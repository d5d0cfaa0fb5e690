/*
 * Renders the /lockers page by setting the browser tab title and handing everything else to the
 * shared ReferenceCrudPage component. It passes display texts, the "Locker" route key, an SVG icon
 * markup string and four permission names for viewing, adding, editing and deleting. The page
 * holds no state or logic of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using IxdaLor.ERP.Web.Components.Shared;

namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/lockers")]
public class LockersPage : ComponentBase
{
    private const string WarehouseIcon =
        "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,21V7L12,3L2,7v14h5v-9h10v9H22z M11,19H9v2h2V19z M13,16h-2v2h2V16z M15,19h-2v2h2V19z\"/></g>";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // PageTitle takes its text as a RenderFragment, which is why the title is wrapped in a
        // lambda rather than passed as a plain string parameter.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "الخزائن")));
        builder.CloseComponent();

        builder.OpenComponent<ReferenceCrudPage>(3);
        builder.AddComponentParameter(4, "Title", "الخزائن");
        builder.AddComponentParameter(5, "Description", "إدارة الخزائن والمخازن");
        builder.AddComponentParameter(6, "EntityLabel", "خزنة");
        builder.AddComponentParameter(7, "Route", "Locker");
        builder.AddComponentParameter(8, "Icon", WarehouseIcon);
        builder.AddComponentParameter(9, "ViewPerm", "ViewLocker");
        builder.AddComponentParameter(10, "AddPerm", "AddLocker");
        builder.AddComponentParameter(11, "EditPerm", "EditLocker");
        builder.AddComponentParameter(12, "DeletePerm", "DeleteLocker");
        builder.CloseComponent();
    }
}
