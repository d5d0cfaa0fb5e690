/*
 * Product repository that adds only an existence check by id to the generic repository members.
 */
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Domains.ItemComponent;

namespace IxdaLor.ERP.Application.Contracts.IRepositories.Products
{
    public interface IProductRepository : IRepository<Product>
    {
        Task<bool> IsExistAsync(Guid id);
    }
}
