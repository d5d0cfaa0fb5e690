/*
 * Maps inventory movement detail lines to output models carrying the item name and the box and
 * piece quantities. The single-object ToOutputModel compiles the expression and runs it. The
 * overload on a sequence applies it to every element and materializes a list, which is empty when
 * the input is empty.
 */
using IxdaLor.ERP.Core.Entities.InventoryMovementDetails;
using IxdaLor.ERP.Core.Models.InventoryMovementDetails;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.InventoryMovementDetails
{
    public static class AsInventoryMovementDetail
    {
        public static Expression<Func<InventoryMovementDetail, OutputModel>> OutputModel
        {
            get
            {
                return (u => new OutputModel
                {
                   ItemName = u.Item.Name,
                   SizingBoxQuantity = u.SizingBoxQuantity,
                   SizingPieceQuantity = u.SizingPieceQuantity
                });
            }
        }
        public static OutputModel ToOutputModel(this InventoryMovementDetail inventoryMovementDetail)
            => OutputModel.Compile()(inventoryMovementDetail);

        public static IEnumerable<OutputModel> ToOutputModel(this IEnumerable<InventoryMovementDetail> inventoryMovementDetails)
            => inventoryMovementDetails.Select(i => i.ToOutputModel()).ToList();
    }
}
