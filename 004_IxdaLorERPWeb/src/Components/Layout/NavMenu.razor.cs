using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using System.Linq;
using IxdaLor.ERP.Web.Infrastructure;

namespace IxdaLor.ERP.Web.Components.Layout {
    /// <summary>
    /// Provides the navigation menu UI for the Blazor application, dynamically generating navigation links based on screen registry and user authorization.
    /// </summary>
    /// <remarks>The NavMenu component constructs a hierarchical navigation structure using MudBlazor's
    /// navigation components. It organizes navigation links into groups as defined in the application's screen
    /// registry, and displays each link based on the user's access policy. This enables a flexible and secure
    /// navigation experience where available links adapt to user permissions and application modules. The component is
    /// intended for use within Blazor layouts and integrates with MudBlazor UI controls for consistent styling
    /// and behavior.</remarks>
    public class NavMenu : ComponentBase {
        /// <summary>
        /// Sequence numbers belong to source positions, not to rendered output. The loops reuse the
        /// same numbers on every pass, and Blazor diffs siblings by them, so keep them constant
        /// literals.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
            // Begin nav menu
            __builder.OpenComponent<MudBlazor.MudNavMenu>(0);
            __builder.AddComponentParameter(1, nameof(MudBlazor.MudNavMenu.Rounded), true);
            __builder.AddComponentParameter(2, nameof(MudBlazor.MudNavMenu.Margin), MudBlazor.Margin.Dense);
            __builder.AddComponentParameter(3, nameof(MudBlazor.MudNavMenu.Color), MudBlazor.Color.Primary);

            // ChildContent
            __builder.AddAttribute(4, nameof(MudBlazor.MudNavMenu.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((__childBuilder) => {
                // Home
                __childBuilder.OpenComponent<MudBlazor.MudNavLink>(5);
                __childBuilder.AddComponentParameter(6, nameof(MudBlazor.MudNavLink.Href), "/");
                // All marks Home active only on the exact root path. With Prefix, "/" would prefix
                // every route and stay highlighted everywhere.
                __childBuilder.AddComponentParameter(7, nameof(MudBlazor.MudNavLink.Match), Microsoft.AspNetCore.Components.Routing.NavLinkMatch.All);
                __childBuilder.AddComponentParameter(8, nameof(MudBlazor.MudNavLink.Icon), "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 13h8V3H3v10zm0 8h8v-6H3v6zm10 0h8V11h-8v10zm0-18v6h8V3h-8z\"/>");
                __childBuilder.AddAttribute(9, nameof(MudBlazor.MudNavLink.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((__homeBuilder) => {
                    __homeBuilder.AddMarkupContent(10, "\r\n        الرئيسية\r\n    ");
                }));
                __childBuilder.CloseComponent();

                // Generate groups from the registry
                foreach (var group in ScreenRegistry.Groups) {
                    // Screens join a group by exact, case-sensitive equality of Group with the
                    // group's title. Groups follow registry order, and screens keep their registry
                    // order within a group.
                    var links = ScreenRegistry.All.Where(s => s.InNav && s.Group == group.Item1).ToList();
                    // A group with no navigable screens gets no header. This check ignores
                    // permissions, so a header still shows when the user may open none of its
                    // links.
                    if (links.Count == 0) continue;

                    __childBuilder.OpenComponent<MudBlazor.MudNavGroup>(11);
                    __childBuilder.AddComponentParameter(12, nameof(MudBlazor.MudNavGroup.Title), group.Item1);
                    __childBuilder.AddComponentParameter(13, nameof(MudBlazor.MudNavGroup.Icon), group.Item2);
                    __childBuilder.AddComponentParameter(14, nameof(MudBlazor.MudNavGroup.Expanded), false);

                    __childBuilder.AddAttribute(15, nameof(MudBlazor.MudNavGroup.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((__groupBuilder) => {
                        // Each pass gets a fresh s, so every nested fragment captures its own
                        // screen rather than the last one.
                        foreach (var s in links) {
                            // Wrap each link in AuthorizeView with its policy
                            __groupBuilder.OpenComponent<AuthorizeView>(16);
                            __groupBuilder.AddComponentParameter(17, nameof(AuthorizeView.Policy), s.Policy);
                            // No NotAuthorized content is given, so an unauthorized user gets
                            // nothing rendered for this link.
                            __groupBuilder.AddAttribute(18, nameof(AuthorizeView.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment<AuthenticationState>)((context) => (Microsoft.AspNetCore.Components.RenderFragment)((__auth) => {
                                __auth.OpenComponent<MudBlazor.MudNavLink>(19);
                                __auth.AddComponentParameter(20, nameof(MudBlazor.MudNavLink.Href), s.Href);
                                // Prefix keeps the link active on sub-paths of the screen's
                                // address as well.
                                __auth.AddComponentParameter(21, nameof(MudBlazor.MudNavLink.Match), Microsoft.AspNetCore.Components.Routing.NavLinkMatch.Prefix);
                                __auth.AddComponentParameter(22, nameof(MudBlazor.MudNavLink.Icon), s.Icon);
                                __auth.AddAttribute(23, nameof(MudBlazor.MudNavLink.ChildContent), (Microsoft.AspNetCore.Components.RenderFragment)((__linkBuilder) => {
                                    __linkBuilder.AddContent(24, s.Title);
                                }));
                                __auth.CloseComponent();
                            })));
                            __groupBuilder.CloseComponent();
                        }
                    }));
                    __childBuilder.CloseComponent();
                }
            }));
            __builder.CloseComponent();
        }
    }
}
