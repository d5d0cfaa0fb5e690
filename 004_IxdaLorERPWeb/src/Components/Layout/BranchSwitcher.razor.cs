/*
 * Decides once, on initialization, whether the signed-in user is in the main department and which
 * branch name to show, using an authentication claim and the session's current user.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using IxdaLor.ERP.Web.Infrastructure.Auth;

namespace IxdaLor.ERP.Web.Components.Layout
{
    public partial class BranchSwitcher : ComponentBase
    {
        [Inject] private AuthenticationStateProvider AuthState { get; set; } = default!;
        [Inject] private AuthSession Session { get; set; } = default!;

        private bool _isMain;
        private string _branchName = "الفرع الحالي";

        protected override async Task OnInitializedAsync()
        {
            var user = (await AuthState.GetAuthenticationStateAsync()).User;
            // Only a claim value of True, in any letter case, counts as main; a missing claim
            // gives false.
            _isMain = string.Equals(user.FindFirst("isMainDepartment")?.Value, "True", StringComparison.OrdinalIgnoreCase);
            _branchName = Session.CurrentUser?.DepartmentName ?? (_isMain ? "الفرع الرئيسي" : "الفرع الحالي");
        }
    }
}
