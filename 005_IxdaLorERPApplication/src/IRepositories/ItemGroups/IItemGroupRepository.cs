/*
 * Adds name-existence checks and an item check for item groups to the generic repository.
 */
using IxdaLor.ERP.Core.Entities.ItemGroups;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.ItemGroups
{
    public interface IItemGroupRepository : IRepository<ItemGroup>
    {
        Task<bool> IsExistAsync(string name);
        Task<bool> IsExistAsync(Guid id, string name);
        Task<bool> HasItemAsync(Guid id);
    }
}
