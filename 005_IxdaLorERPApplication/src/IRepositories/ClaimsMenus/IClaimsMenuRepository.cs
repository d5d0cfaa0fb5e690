/*
 * Extends the generic ClaimsMenu repository with projected listing, supplier lookup, last-number
 * reading and lookup by number.
 */
using IxdaLor.ERP.Core.Entities.ClaimsMenus;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.ClaimsMenus
{
    public interface IClaimsMenuRepository : IRepository<ClaimsMenu>
    {
        Task<List<TResult>> GetCalimsMenuAsync<TResult>(Expression<Func<ClaimsMenu, TResult>> target);
        /// <summary>
        /// Returns the Core.Shared KeyValuePair, written out in full; the supplier is picked by a
        /// search type together with a number.
        /// </summary>
        Task<Core.Shared.KeyValuePair> GetSupplierAsync(ClaimsMenuSupplierSearchType searchType, int number);
        Task<int> GetLastClaimsMenuNumberAsync();
        Task<ClaimsMenu> GetClaimMenuByNumber(int number);
    }
}
