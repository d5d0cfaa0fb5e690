/*
 * Reads and enriches item movements. It offers a paged projected search, stamps running balances
 * onto output rows, and checks whether an item has any movement. Its lookups key a movement by
 * type, operation number and measure unit, optionally narrowed by a source detail, each in single
 * and list forms.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Pagination;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.ItemMovements
{
    public interface IItemMovementRepository : IRepository<ItemMovement>
    {

        /// <summary>
        /// Paged search: the caller projects each ItemMovement into TResult, and the ItemMovement
        /// filter model sets the criteria.
        /// </summary>
        Task<PaginationModel<TResult>> SearchAsync<TResult>(Core.Models.ItemComponent.ItemMovement.FilterModel model, Expression<Func<ItemMovement, TResult>> target);

        /// <summary>
        /// Stamps server-side cumulative running balances onto a batch (or full
        /// filtered set) of ItemMovement.OutputModel rows.
        /// </summary>
        Task StampRunningBalancesAsync(IEnumerable<Core.Models.ItemComponent.ItemMovement.OutputModel> rows);

        /// <summary>
        /// Keys one movement by type, operation number and measure unit id, and returns null when
        /// none matches.
        /// </summary>
        Task<ItemMovement?> FindAsync(
            ItemMovementType itemMovementType,
            int operationNumber,
            Guid itemMeasureUnitId);

        Task<bool> IsItemHasMovementAsync(Guid itemId);

        /// <summary>
        /// List form of FindAsync: it takes several measure unit ids for the same type and
        /// operation number and returns a List.
        /// </summary>
        Task<List<ItemMovement>> FindAllAsync(
            ItemMovementType itemMovementType,
            int operationNumber,
            List<Guid> itemMeasureUnitIds);

        /// <summary>
        /// Adds a sourceDetailId to the FindAsync key; the result may still be null.
        /// </summary>
        Task<ItemMovement?> FindBySourceDetailAsync(
            ItemMovementType itemMovementType,
            int operationNumber,
            Guid sourceDetailId,
            Guid itemMeasureUnitId);

        /// <summary>
        /// List form of FindBySourceDetailAsync, taking id lists for both source details and
        /// measure units under one type and operation number.
        /// </summary>
        Task<List<ItemMovement>> FindAllBySourceDetailsAsync(
            ItemMovementType itemMovementType,
            int operationNumber,
            List<Guid> sourceDetailIds,
            List<Guid> itemMeasureUnitIds);
    }
}
