using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;

namespace IxdaLor.ERP.Application.Contracts.Services
{
    /// <summary>
    /// Ensures an account pair exists between two branches for an inter-branch operation.
    /// </summary>
    public interface IInterBranchAccountResolver
    {
        /// <summary>
        /// Returns the existing pair when present and creates the missing accounts otherwise, for
        /// both directions between source and target.
        /// </summary>
        Task<(Account To, Account Fr)> EnsureAccountPairAsync(
            Guid sourceDepartmentId, Guid targetDepartmentId,
            CancellationToken cancellationToken = default);
    }
}
