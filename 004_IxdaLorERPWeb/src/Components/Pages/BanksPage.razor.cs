/*
 * Gives the banks screen a browser title and hands everything else to the shared
 * ReferenceCrudPage. The page configures it for banks through labels, the Bank route key, icon
 * markup and one permission name each for view, add, edit and delete.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using IxdaLor.ERP.Web.Components.Shared;

namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/banks")]
public class BanksPage : ComponentBase
{
    private const string BankIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><rect height=\"7\" width=\"3\" x=\"4\" y=\"10\"/><rect height=\"7\" width=\"3\" x=\"10.5\" y=\"10\"/><rect height=\"3\" width=\"20\" x=\"2\" y=\"19\"/><rect height=\"7\" width=\"3\" x=\"17\" y=\"10\"/><polygon points=\"12,1 2,6 2,8 22,8 22,6\"/></g></g>";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(0, "البنوك")));
        builder.CloseComponent();

        // All list, form and permission behaviour comes from ReferenceCrudPage, and this page
        // supplies only its parameters. Changing the route key or a permission name changes what
        // that component uses for banks.
        builder.OpenComponent<ReferenceCrudPage>(2);
        builder.AddAttribute(3, "Title", "البنوك");
        builder.AddAttribute(4, "Description", "إدارة البنوك");
        builder.AddAttribute(5, "EntityLabel", "بنك");
        builder.AddAttribute(6, "Route", "Bank");
        builder.AddAttribute(7, "Icon", BankIcon);
        builder.AddAttribute(8, "ViewPerm", "ViewBank");
        builder.AddAttribute(9, "AddPerm", "AddBank");
        builder.AddAttribute(10, "EditPerm", "EditBank");
        builder.AddAttribute(11, "DeletePerm", "DeleteBank");
        builder.CloseComponent();
    }
}
