/*
 * Declares OrigenNumber data access: name-existence checks with or without an id, a linked-item
 * check and lookup by name.
 */
using IxdaLor.ERP.Core.Entities.OrigenNumbers;

namespace IxdaLor.ERP.Application.IRepositories.OrigenNumbers;

public interface IOrigenNumberRepository : IRepository<OrigenNumber>
{
    Task<bool> IsExistAsync(string name);

    Task<bool> IsExistAsync(Guid id, string name);

    Task<bool> HasItemAsync(Guid id);

    Task<IEnumerable<OrigenNumber>> GetAsync(string name);
}
