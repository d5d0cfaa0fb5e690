/*
 * Maps inventory movements into output models, taking names from the source and destination
 * inventories and from the user, along with the movement's number, date and note. ToModel compiles
 * the expression for one object, and ToModels applies it to each element.
 */
using IxdaLor.ERP.Core.Entities.InventoryMovements;
using IxdaLor.ERP.Core.Models.InventoryMovements;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.InventoryMovements
{
    public static class AsInventoryMovement
    {
        public static Expression<Func<InventoryMovement, OutputModel>> Model
        {
            get
            {
                // FromInventory, ToInventory and User are all dereferenced, so in ToModel a null
                // in any of them throws NullReferenceException.
                return (u => new OutputModel
                {
                    Id = u.Id,
                    FromInventoryName = u.FromInventory.Name,
                    ToInventoryName = u.ToInventory.Name,
                    Note = u.Note,
                    Number = u.Number,
                    UserName = u.User.Name,
                    Date = u.Date,
                });
            }
        }
        public static OutputModel ToModel(this InventoryMovement inventoryMovement)
            => Model.Compile()(inventoryMovement);

        public static ICollection<OutputModel> ToModels(this IEnumerable<InventoryMovement> inventoryMovements)
            => inventoryMovements.Select(i => i.ToModel()).ToList();
    }
}
