using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.Customers;

namespace IxdaLor.ERP.Application.Contracts.Services
{
    /// <summary>
    /// Finds (or creates) the internal counterparty customer/supplier between two branches,
    /// and resolves a user of a target branch.
    /// </summary>
    public interface IInternalCounterpartyResolver
    {
        /// <summary>Customer representing ownerDepartment's branch as a customer.</summary>
        Task<Customer> EnsureInternalCustomerAsync(Guid ownerDepartmentId, Guid targetDepartmentId, CancellationToken cancellationToken = default);

        /// <summary>Supplier representing ownerDepartment's branch as a supplier.</summary>
        Task<Supplier> EnsureInternalSupplierAsync(Guid ownerDepartmentId, Guid targetDepartmentId, CancellationToken cancellationToken = default);

        /// <summary>A user of the target branch.</summary>
        Task<User?> FindAnyUserInDepartmentAsync(Guid targetDepartmentId, CancellationToken cancellationToken = default);
    }
}
