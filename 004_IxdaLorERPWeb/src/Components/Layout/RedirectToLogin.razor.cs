using System;
using Microsoft.AspNetCore.Components;

namespace IxdaLor.ERP.Web.Components.Layout {
    /// <summary>
    /// Provides a component that automatically redirects unauthenticated users to the login page, preserving the original destination URL for post-login navigation.
    /// </summary>
    /// <remarks>Use this component to enforce authentication on protected routes. When an unauthenticated user
    /// accesses a page, the component navigates to the login page and includes a returnUrl parameter, allowing the user
    /// to be redirected back to their intended destination after successful login. This approach is commonly used in
    /// authorization workflows to improve user experience and navigation flow.</remarks>
    public class RedirectToLogin : ComponentBase {
        /// <summary>
        /// Renders nothing; the component only navigates.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
        }

        [Inject]
        private NavigationManager Navigation { get; set; } = default!;

        protected override void OnInitialized() {
            // Preserve original destination for post-login return
            var returnUrl = Uri.EscapeDataString(
                Navigation.ToBaseRelativePath(Navigation.Uri));
            Navigation.NavigateTo($"/login?returnUrl={returnUrl}", forceLoad: false);
        }
    }
}
