/*
 * Declares persistence for fiscal years: adding one, looking one up by id, code, active state or
 * date, listing all, and checking whether a code exists. The single-item lookups may return null.
 */
using IxdaLor.ERP.Core.Domains.FiscalYears;

namespace IxdaLor.ERP.Application.Contracts.IRepositories
{
    public interface IFiscalYearRepository
    {
        Task AddAsync(FiscalYear entity);
        Task<FiscalYear?> FindAsync(Guid id);
        Task<FiscalYear?> GetByCodeAsync(string code);
        Task<FiscalYear?> GetActiveAsync();
        Task<FiscalYear?> GetByDateAsync(DateTime date);
        Task<IReadOnlyList<FiscalYear>> GetAllAsync();
        Task<bool> CodeExistsAsync(string code);
    }
}
