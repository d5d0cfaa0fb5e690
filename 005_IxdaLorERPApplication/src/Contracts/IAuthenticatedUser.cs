using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Abstractions;
using IxdaLor.ERP.Core.Application;
namespace IxdaLor.ERP.Application.Contracts
{
    /// <summary>
    /// Both ids are non-nullable, so every implementation must supply a value for each.
    /// </summary>
    public interface IAuthenticatedUser : ICurrentUser
    {
        // Department info (specific to each user)
        Guid DepartmentId { get; }

        // Current Branch (may differ from user's default if they switched)
        Guid CurrentBranchId { get; }
    }
}
