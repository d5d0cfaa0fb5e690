using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Contracts.Services
{
    public interface IDepartmentWriteGuard
    {
        Guid OperationDepartmentId { get; }
        /// <summary>
        /// Returns false and sets failResponse when the entity belongs to another department; a
        /// null department id is passed through for the implementation to judge.
        /// </summary>
        bool CheckOwnership(Guid? entityDepartmentId, out Response failResponse);

        /// <summary>
        /// Returns false (and populates failResponse) when the current department disallows financial
        /// operations.
        /// </summary>
        bool CanPerformFinancialOperation(out Response failResponse);
    }
}
