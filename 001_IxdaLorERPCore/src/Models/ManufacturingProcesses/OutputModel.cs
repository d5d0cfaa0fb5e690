/*
 * Defines the read model for a process: header fields with the status and its display name,
 * inventory and user names, counts of raw materials and finished products, detail lines and
 * expenses.
 */
using IxdaLor.ERP.Core.Models.Enums.ManufacturingProcess;
using IxdaLor.ERP.Core.Models.ManufacturingExpenses;

namespace IxdaLor.ERP.Core.Models.ManufacturingProcesses
{
    public class OutputModel
    {
        public Guid Id { get; set; }

        public int Number { get; set; }

        public DateTime Date { get; set; }

        public string? Note { get; set; }

        public ProcessStatus Status { get; set; }

        /// <summary>
        /// StatusName defaults to an empty string rather than null, and it sits next to the Status
        /// enum value.
        /// </summary>
        public string StatusName { get; set; } = string.Empty;
        
        public Guid? InventoryId { get; set; }

        public string? InventoryName { get; set; }

        public string? UserName { get; set; }

        /// <summary>
        /// RawMaterialsCount and FinishedProductsCount are stored integers that are not derived
        /// from ProcessDetails here, so each must be filled separately.
        /// </summary>
        public int RawMaterialsCount { get; set; }

        public int FinishedProductsCount { get; set; }

        public List<ManufacturingDetailOutputModel> ProcessDetails { get; set; } = [];

        public ICollection<ManufacturingExpenses.OutputModel> ManufacturingExpenses { get; set; } = [];
    }

    /// <summary>
    /// Output detail line that adds item, measure unit and detail type display names to the input
    /// fields, where Id is required and not nullable.
    /// </summary>
    public class ManufacturingDetailOutputModel
    {
        public Guid Id { get; set; }

        public Guid ItemId { get; set; }

        public string ItemName { get; set; } = null!;

        public Guid ItemMeasureUnitId { get; set; }

        public string MeasureUnitName { get; set; } = null!;

        public decimal Quantity { get; set; }

        public DetailType DetailType { get; set; }

        public string DetailTypeName { get; set; } = string.Empty;
        
        public Guid? SourceInventoryDetailId { get; set; }
    }
}
