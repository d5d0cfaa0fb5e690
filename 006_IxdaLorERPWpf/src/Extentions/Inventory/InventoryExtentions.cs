/*
 * Converts inventory output models into InventoryGridRow objects for display, one row per model,
 * copying each field across unchanged with no computation.
 */
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Wpf.ViewModel.Inventory;

namespace IxdaLor.ERP.Wpf.Extentions.Inventory
{
    public static class InventoryExtentions
    {
        public static InventoryGridRow ToGridRow(this OutputModel model)
                      => new InventoryGridRow
                      {
                          Id = model.Id,
                          Name = model.Name,
                          PlaseId = model.PlaseId,
                          Area = model.Area,
                          RentValue = model.RentValue,
                          StartDate = model.StartDate,
                          IsDefault=model.IsDefault,
                          DepartmentName=model.DepartmentName
                      };

        /// <summary>
        /// Projects lazily with Select, so rows are rebuilt each time the sequence is enumerated;
        /// an empty input gives an empty sequence.
        /// </summary>
        public static IEnumerable<InventoryGridRow> ToGridRows(
                    this IEnumerable<OutputModel> items)
            => items.Select(i => i.ToGridRow());
    }
}
