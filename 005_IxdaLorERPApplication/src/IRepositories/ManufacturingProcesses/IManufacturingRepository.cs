/*
 * Declares data access for Manufacturing records: last and next process numbers, filtered search
 * with a caller-chosen projection, and number-existence checks.
 */
using IxdaLor.ERP.Core.Entities.ManufacturingProcesses;
using IxdaLor.ERP.Core.Models.ManufacturingProcesses;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.ManufacturingProcesses;

public interface IManufacturingRepository : IRepository<Manufacturing>
{
    Task<int> GetLastProcessNumberAsync();

    Task<int> GetNextProcessNumberAsync();

    Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<Manufacturing, TResult>> target);

    Task<bool> IsExistAsync(int number);

    /// <summary>
    /// Same number check as the overload above, but also given a record id, such as that of a
    /// record being edited.
    /// </summary>
    Task<bool> IsExistAsync(Guid id, int number);
}
