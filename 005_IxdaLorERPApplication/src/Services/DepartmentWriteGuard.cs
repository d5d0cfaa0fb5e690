using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Services;

/// <summary>
/// Default department write guard. The operation department is the authenticated
/// user's <c>CurrentBranchId</c> (read via the typed <see cref="IAuthenticatedUser"/> contract),
/// and a caller may only mutate entities stamped with that same department.
/// </summary>
public sealed class DepartmentWriteGuard : IDepartmentWriteGuard
{
    private readonly ICurrentUser _currentUser;

    public DepartmentWriteGuard(ICurrentUser currentUser)
    {
        _currentUser = currentUser;
    }

    /// <inheritdoc />
    public Guid OperationDepartmentId
    {
        // Throws via RequireAuthenticated instead of returning a value when no user is signed in.
        get
        {
            // Fail fast if there is no authenticated principal rather than returning a bogus Guid.
            return _currentUser.RequireAuthenticated().CurrentBranchId;
        }
    }

    /// <inheritdoc />
    public bool CanPerformFinancialOperation(out Response failResponse)
    {
        // Only requires an authenticated user; the branch itself is not compared here.
        if (_currentUser is not IAuthenticatedUser)
        {
            failResponse = Response.Fail(ResponseState.Unacceptable, Messages.NoBranchSelected);
            return false;
        }

        failResponse = default;
        return true;
    }

    /// <inheritdoc />
    public bool CheckOwnership(Guid? entityDepartmentId, out Response failResponse)
    {
        // Set on every path so the out parameter is assigned even on success.
        failResponse = default;

        // Department-agnostic entity — nothing to check.
        if (entityDepartmentId == null)
        {
            // An entity with no department passes for any caller, authenticated or not.
            return true;
        }

        // Ownership check requires an authenticated department context.
        if (_currentUser is not IAuthenticatedUser auth)
        {
            failResponse = Response.Fail(ResponseState.Unacceptable, Messages.NoBranchSelected);
            return false;
        }

        // A caller may only write entities stamped with its own current branch.
        if (entityDepartmentId.Value != auth.CurrentBranchId)
        {
            failResponse = Response.Fail(ResponseState.Unacceptable, Messages.CrossDepartmentOperationNotAllowed);
            return false;
        }

        return true;
    }
}
