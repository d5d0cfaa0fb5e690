using IxdaLor.ERP.Core.Entities.ItemDamageDetails;

namespace IxdaLor.ERP.Application.IRepositories.ItemDamageDetails
{
    /// <summary>
    /// Store for damage detail lines; only the generic repository operations.
    /// </summary>
    public interface IItemDamageDetailRepository : IRepository<ItemDamageDetail>
    {
    }
}
