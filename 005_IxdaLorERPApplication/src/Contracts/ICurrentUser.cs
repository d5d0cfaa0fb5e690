using IxdaLor.ERP.Core;

namespace IxdaLor.ERP.Application.Contracts
{
    /// <summary>
    /// The single surface for ambient identity questions of the current caller.
    /// </summary>
    public interface ICurrentUser
    {
        /// <summary>
        /// The members below describe the caller of the current request.
        /// </summary>
        Guid Id { get; }
        string? TenantId { get; }
        string Name { get; }

        /// <summary>
        /// Null for the main account (no department assigned), non-null for a branch account.
        /// </summary>
        Guid? DepartmentId { get; }

        /// <summary>
        /// The currently selected branch, or null when none applies.
        /// </summary>
        Guid? CurrentBranchId { get; }

        bool IsAuthenticated { get; }
        /// <summary>
        /// IsMainDepartment is separate from DepartmentId being null, and implementations decide
        /// how they relate.
        /// </summary>
        bool IsMainDepartment { get; }
        bool HasPermission(EnumPermission permission);

        /// <summary>
        /// Whether this caller sees data from its child branches as well as its own.
        /// Defaults to <see cref="IsMainDepartment"/>.
        /// </summary>
        bool IncludeSubDepartments => IsMainDepartment;

        /// <summary>
        /// Client IP address of the current request, or null when there is none.
        /// Defaults to null; implementations may override it.
        /// </summary>
        string? IpAddress => null;

        /// <summary>
        /// User-Agent header of the current request, or null when there is none.
        /// Defaults to null; implementations may override it.
        /// </summary>
        string? UserAgent => null;
    }

    /// <summary>
    /// This holds helpers that turn an optional identity into a required one.
    /// </summary>
    public static class CurrentUserExtensions
    {
        /// <summary>
        /// This returns the same object when it implements IAuthenticatedUser. Otherwise it throws
        /// InvalidOperationException, and the message names the runtime type.
        /// </summary>
        public static IAuthenticatedUser RequireAuthenticated(this ICurrentUser user)
        {
            if (user is IAuthenticatedUser authenticated)
                return authenticated;

            throw new InvalidOperationException(
                $"Operation requires an authenticated user; current context is {user.GetType().Name}.");
        }
    }
}
