/*
 * Extends the generic InventoryMovement repository with last and next numbering, projected search,
 * and a number-existence check.
 */
using IxdaLor.ERP.Core.Entities.InventoryMovements;
using IxdaLor.ERP.Core.Models.InventoryMovements;
using System.Linq.Expressions;
using FilterModel = IxdaLor.ERP.Core.Models.InventoryMovements.FilterModel;

namespace IxdaLor.ERP.Application.IRepositories.InventoryMovements
{
    public interface IInventoryMovementRepository : IRepository<InventoryMovement>
    {
        Task<int> GetLastInventoryMovementNumberAsync();
        Task<int> GetNextInventoryMovementNumberAsync();
        /// <summary>
        /// FilterModel here is the InventoryMovements one through the alias above, so it cannot be
        /// confused with other FilterModel types in scope.
        /// </summary>
        Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<InventoryMovement, TResult>> target);
        Task<bool> IsExistAsync(int number);
    }
}
