/*
 * Adds a check, by id, that a product exists, alongside the generic repository operations. It
 * queries the same context that it passes to the base class.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Domains.ItemComponent;
using IxdaLor.ERP.Application.Contracts.IRepositories.Products;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.Products;

public class ProductRepository(ERPDbContext context) : Repository<Product>(context), IProductRepository
{
    private readonly ERPDbContext _context = context;


    public async Task<bool> IsExistAsync(Guid id)
        => await _context.Products.AnyAsync(u => u.Id == id);

}
