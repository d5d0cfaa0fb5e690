/*
 * Repository for ItemDamageDetail entities that adds nothing to the generic base and keeps its own
 * reference to the same context it passes to the base.
 */
using IxdaLor.ERP.Application.IRepositories.ItemDamageDetails;
using IxdaLor.ERP.Core.Entities.ItemDamageDetails;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.ItemDamageDetails
{
    public class ItemDamageDetailRepository: Repository<ItemDamageDetail>, IItemDamageDetailRepository
    {
        ERPDbContext _context;

        public ItemDamageDetailRepository(ERPDbContext context) : base(context)
        {   
            _context=context;
        }
    }
}
