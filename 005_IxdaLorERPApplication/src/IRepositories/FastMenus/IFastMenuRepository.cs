/*
 * Extends the generic FastMenu repository with name-existence checks, an item check, and a
 * projected listing.
 */
using IxdaLor.ERP.Core.Entities.FastMenus;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.FastMenus
{
    public interface IFastMenuRepository : IRepository<FastMenu>
    {
        Task<bool> IsExistAsync(string name);
        Task<bool> IsExistAsync(Guid id, string name);
        Task<bool> HasItemAsync(Guid id);
        /// <summary>
        /// The caller supplies the mapping into the FastMenus OutputModel; the result comes back as
        /// a List.
        /// </summary>
        Task<List<Core.Models.FastMenus.OutputModel>> GetFastMenuHasItemsAsync(Expression<Func<FastMenu, Core.Models.FastMenus.OutputModel>> target);
    }
}
