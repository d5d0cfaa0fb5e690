/*
 * Declares data access for Shortcoming records: paged search, a parameterless date-based lookup
 * that may return null, and the items of one shortcoming with supplier data.
 */
using IxdaLor.ERP.Core.Entities.Shortcomings;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Models.Shortcomings;

namespace IxdaLor.ERP.Application.IRepositories.Shortcomings;

public interface IShortcomingRepository : IRepository<Shortcoming>
{
    Task<PaginationModel<OutputModel>> SearchAsync(FilterModel model);

    Task<Shortcoming?> GetShortcomingByDateAsync();

    Task<List<ItemWithSupplierModel>> GetItemsByShortcomingId( Guid ShortcomingId );
}
