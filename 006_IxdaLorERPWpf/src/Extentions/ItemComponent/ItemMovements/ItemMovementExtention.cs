/*
 * Copies item movement output models into ItemMovementGridRow objects for a grid, including item,
 * quantity, target account, date, unit, movement type, operation number and value.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.ItemMovements;

namespace IxdaLor.ERP.Wpf.Extentions.ItemComponent.ItemMovements
{
    public static class ItemMovementExtention
    {
        /// <summary>
        /// QuantityBefore and QuantityAfter are copied as stored rather than derived from Quantity,
        /// and the row gets no Id from the model.
        /// </summary>
        public static ItemMovementGridRow Grid(this OutputModel model)
                      => new ItemMovementGridRow
                      {
                        ItemName=model.ItemName,
                        Quantity=model.Quantity,
                        TargetAccountName=model.TargetAccountName,
                        Date=model.Date,
                        ItemNumber=model.ItemNumber,
                        MeasureUnitName=model.MeasureUnitName,
                        ItemMovementType=model.ItemMovementType,
                        OperationNumber=model.OperationNumber,
                        Value=model.Value,
                        QuantityBefore=model.QuantityBefore,
                        QuantityAfter=model.QuantityAfter
                      };
        /// <summary>
        /// Deferred Select over the input, one row per movement.
        /// </summary>
        public static IEnumerable<ItemMovementGridRow> ToGrid(this IEnumerable<OutputModel> itemMovement)
                      => itemMovement.Select(i => i.Grid());
    }
}
