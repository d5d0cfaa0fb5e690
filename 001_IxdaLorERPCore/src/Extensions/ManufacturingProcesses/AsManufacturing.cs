/*
 * Converts manufacturing processes and their detail lines into output models. Model is an
 * expression tree that copies the header, takes names from the inventory and user, counts detail
 * lines by DetailType and projects every detail into a nested model. ToModel runs that same
 * expression on a loaded entity, then attaches expense models through the ManufacturingExpenses
 * extensions. AsManufacturingDetail repeats the detail projection as a plain delegate, so single
 * detail lines can be mapped in memory.
 */
using IxdaLor.ERP.Core.Entities.ManufacturingProcesses;
using IxdaLor.ERP.Core.Extensions.ManufacturingExpenses;
using IxdaLor.ERP.Core.Models.ManufacturingProcesses;
using IxdaLor.ERP.Core.Models.Enums.ManufacturingProcess;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.ManufacturingProcesses
{
    /// <summary>
    /// Extension methods for converting Manufacturing entities to output models
    /// </summary>
    public static class AsManufacturing
    {
        /// <summary>
        /// Expression for projecting Manufacturing entity to OutputModel
        /// </summary>
        public static Expression<Func<Manufacturing, OutputModel>> Model
        {
            get
            {
                // Counts come from the same ProcessDetails collection as the nested list; for
                // example, three RawMaterial lines and two FinishedProduct lines give
                // RawMaterialsCount 3, FinishedProductsCount 2 and five ProcessDetails entries.
                // StatusName and DetailTypeName are the enum ToString text. Null checks are
                // written as conditionals because the null-conditional operator is not allowed in
                // an expression tree.
                return process => new OutputModel
                {
                    Id = process.Id,
                    Number = process.Number,
                    Date = process.Date,
                    Note = process.Note,
                    Status = process.Status,
                    StatusName = process.Status.ToString(),
                    InventoryId = process.InventoryId,
                    InventoryName = process.Inventory != null ? process.Inventory.Name : null,
                    UserName = process.User != null ? process.User.Name : null,
                    RawMaterialsCount = process.ProcessDetails.Count(d => d.DetailType == DetailType.RawMaterial),
                    FinishedProductsCount = process.ProcessDetails.Count(d => d.DetailType == DetailType.FinishedProduct),
                    ProcessDetails = process.ProcessDetails.Select(d => new ManufacturingDetailOutputModel
                    {
                        Id = d.Id,
                        ItemId = d.ItemMeasureUnit.ItemId,
                        ItemName = d.ItemMeasureUnit.Item != null ? d.ItemMeasureUnit.Item.Name : null,
                        ItemMeasureUnitId = d.ItemMeasureUnitId,
                        MeasureUnitName = (d.ItemMeasureUnit != null && d.ItemMeasureUnit.MeasureUnit != null) ? d.ItemMeasureUnit.MeasureUnit.Name : null,
                        Quantity = d.Quantity,
                        DetailType = d.DetailType,
                        DetailTypeName = d.DetailType.ToString(),
                        SourceInventoryDetailId = d.SourceInventoryDetailId
                    }).ToList()
                };
            }
        }

        /// <summary>
        /// Converts a Manufacturing entity to OutputModel with expenses
        /// </summary>
        public static OutputModel ToModel(this Manufacturing process)
        {
            // In memory this requires ProcessDetails to be non-null, because Count and Select run
            // over it directly.
            var outputModel = Model.Compile()(process);
            
            // Add expenses if available
            if (process.ManufacturingExpenses != null && process.ManufacturingExpenses.Any())
            {
                // Expenses are only assigned when at least one exists; with a null or empty
                // collection the model keeps whatever ManufacturingExpenses value OutputModel
                // itself starts with.
                outputModel.ManufacturingExpenses = process.ManufacturingExpenses.ToModels().ToList();
            }
            
            // IgnoreDeleted below is a Func rather than an Expression, so passing it to Where on a
            // query binds to the in-memory Enumerable overload and filters after the rows are
            // loaded.
            return outputModel;
        }

        /// <summary>
        /// Filter function to filter out deleted Manufacturing processes.
        /// </summary>
        public static Func<Manufacturing, bool> IgnoreDeleted => (process) => !process.IsDeleted;
    }

    /// <summary>
    /// Extension methods for converting ManufacturingDetail entities to output models
    /// </summary>
    public static class AsManufacturingDetail
    {
        /// <summary>
        /// Function for projecting ManufacturingDetail entity to ManufacturingDetailOutputModel
        /// </summary>
        public static Func<ManufacturingDetail, ManufacturingDetailOutputModel> Model
        {
            // Being a delegate, this can use null-conditional operators; ItemId still reads
            // ItemMeasureUnit directly, so ItemMeasureUnit must be loaded, while a missing Item or
            // MeasureUnit only yields a null name.
            get
            {
                return (detail) => new ManufacturingDetailOutputModel
                {
                    Id = detail.Id,
                    ItemId = detail.ItemMeasureUnit.ItemId,
                    ItemName = detail.ItemMeasureUnit.Item?.Name,
                    ItemMeasureUnitId = detail.ItemMeasureUnitId,
                    MeasureUnitName = detail.ItemMeasureUnit?.MeasureUnit?.Name,
                    Quantity = detail.Quantity,
                    DetailType = detail.DetailType,
                    DetailTypeName = detail.DetailType.ToString(),
                    SourceInventoryDetailId = detail.SourceInventoryDetailId
                };
            }
        }
    }
}
