/*
 * Adds to the generic repository the claims menu detail lookups: listing detail rows for one menu,
 * reading the last detail number, and a projected search.
 */
using IxdaLor.ERP.Core.Entities.ClaimsMenuDetails;
using IxdaLor.ERP.Core.Models.ClaimsMenuDetails;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.ClaimsMenuDetails
{
    public interface IClaimsMenuDetailRepository : IRepository<ClaimsMenuDetail>
    {
        Task<List<OutputModel>> GetDetailsByClaimsMenusId(Guid claimsMenuId);
        Task<int> GetLastClaimsMenuDetailNumberAsync();
        /// <summary>
        /// The filter is the ClaimsMenus FilterModel, not a detail one, and the caller's expression
        /// sets the projected TResult shape.
        /// </summary>
        Task<List<TResult>> SearchAcync<TResult>(Core.Models.ClaimsMenus.FilterModel model, Expression<Func<ClaimsMenuDetail, TResult>> target);
    }
}
