/*
 * Projects ItemMovement entities into output models, reading item and measure-unit details through
 * the movement's ItemMeasureUnit navigation. ToModel and ToModels compile that same expression for
 * loaded entities, which then need ItemMeasureUnit, its Item and its MeasureUnit to be present.
 */
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.ItemMovements
{
    public static class AsItemMovement
    {
        /// <summary>
        /// For a FirstPeriodProductos movement with both QuantityBefore and QuantityAfter set,
        /// Quantity is their absolute difference, so 10 before and 4 after gives 6; in every other
        /// case the stored Quantity is used.
        /// </summary>
        public static Expression<Func<ItemMovement, OutputModel>> Model => u => new OutputModel
        {
            Id = u.Id,
                    ItemId = u.ItemMeasureUnit.ItemId,
                    ItemName = u.ItemMeasureUnit.Item.Name,
                    ItemNumber = u.ItemMeasureUnit.Item.ItemNumber,
                    Date = u.Date,
                    MeasureUnitName = u.ItemMeasureUnit.MeasureUnit.Name,
                    TargetAccountName = u.TargetAccountName,
                    Quantity = u.ItemMovementType == ItemMovementType.FirstPeriodProductos && u.QuantityBefore.HasValue && u.QuantityAfter.HasValue
                    ? Math.Abs(u.QuantityAfter.Value - u.QuantityBefore.Value)
                    : u.Quantity,
                    ItemMovementType=u.ItemMovementType,
                    OperationNumber=u.OperationNumber,
                    Value=u.Value,
                    QuantityBefore=u.QuantityBefore,
                    QuantityAfter = u.QuantityAfter,
             };

        public static OutputModel ToModel(this ItemMovement itemMovement) => Model.Compile().Invoke(itemMovement);

        /// <summary>
        /// Compiles the expression again for each element.
        /// </summary>
        public static ICollection<OutputModel> ToModels(this IEnumerable<ItemMovement> itemMovements) 
            => itemMovements.Select(i => i.ToModel()).ToList();
    }
}
