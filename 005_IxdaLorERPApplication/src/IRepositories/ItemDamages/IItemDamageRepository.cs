/*
 * Works with ItemDamage records that carry two numbering sequences, damage and inventory
 * adjustment. Each sequence has its own last and next number, existence check, and lookup by
 * number. Projected search, detail loading and an extended output model complete the set.
 */
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Entities.ItemDamageDetails;
using IxdaLor.ERP.Core.Models.ItemDamages;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.ItemDamages
{
    public interface IItemDamageRepository : IRepository<ItemDamage>
    {
        Task<int> GetLastItemDamageNumberAsync();
        Task<int> GetNextItemDamageNumberAsync();
        /// <summary>
        /// Inventory adjustments have their own last and next numbers, kept apart from the damage
        /// numbers above.
        /// </summary>
        Task<int> GetLastInventoryAdjustmentNumberAsync();
        Task<int> GetNextInventoryAdjustmentNumberAsync();
        Task<IEnumerable<TResult>> SearchAsync<TResult>(Core.Models.ItemDamages.FilterModel model, Expression<Func<ItemDamage, TResult>> target);

        Task<IEnumerable<ItemDamageDetail>> GetItemDamageDetailsById(Guid id);

        /// <summary>
        /// Returns the extended output model, which may be null when no record has that number.
        /// </summary>
        Task<ExtendOutputModel?> GetItemDamageWithDetailsByNumber(int number);
        Task<bool> IsDamageExistAsync(int number);
        Task<bool> IsAdjustmentExistAsync(int number);
        Task<ItemDamage?> GetByNumberAsync(int number);
        Task<ItemDamage?> GetInventoryAdjustmentByNumberAsync(int number);
        /// <summary>
        /// Loads an ItemDamage by id instead of by number; the result may be null.
        /// </summary>
        Task<ItemDamage?> FindWithDetailsByIdAsync(Guid id);
    }
}
