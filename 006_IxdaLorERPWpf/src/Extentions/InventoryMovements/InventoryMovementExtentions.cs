/*
 * Turns inventory movement output models into InventoryMovementGridRow objects by copying the id,
 * source and target inventory names, number, user, date and note field by field.
 */
using IxdaLor.ERP.Core.Models.InventoryMovements;
using IxdaLor.ERP.Wpf.ViewModel.InventoryMovements;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLor.ERP.Wpf.Extentions.InventoryMovements
{
    public static class InventoryMovementExtentions
    {
        public static InventoryMovementGridRow Grid(this OutputModel model)
                      => new InventoryMovementGridRow
                      {
                          Id = model.Id,
                          FromInventoryName = model.FromInventoryName,
                          ToInventoryName = model.ToInventoryName,
                          Number=model.Number,
                          UserName=model.UserName,
                          Date=model.Date,
                          Note=model.Note,
                      };
        /// <summary>
        /// Maps each element through Grid with a deferred Select, keeping input order; the result
        /// is re-evaluated on every enumeration.
        /// </summary>
        public static IEnumerable<InventoryMovementGridRow> ToGrid(this IEnumerable<OutputModel> purchaseInvoice)
                      => purchaseInvoice.Select(i => i.Grid());
    }
}
