/*
 * Seeds default data for one department according to BranchDefaultOptions, asynchronously and with
 * cancellation.
 */
using IxdaLor.ERP.Core.Domains.Departments;

namespace IxdaLor.ERP.Application.Contracts.Services
{
    public interface IBranchDefaultsSeeder
    {
        Task SeedForDepartmentAsync(Department department, BranchDefaultOptions options,
                                    CancellationToken cancellationToken = default);
    }
}
