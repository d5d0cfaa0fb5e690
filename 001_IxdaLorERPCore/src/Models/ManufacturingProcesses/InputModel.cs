/*
 * Defines the input for a manufacturing process: a header with inventory, number, date, note and
 * status, then detail lines and expense entries, both lists starting empty.
 */
using IxdaLor.ERP.Core.Models.Enums.ManufacturingProcess;
using IxdaLor.ERP.Core.Models.ManufacturingExpenses;
using System.ComponentModel.DataAnnotations;

namespace IxdaLor.ERP.Core.Models.ManufacturingProcesses
{
    public class InputModel
    {
        /// <summary>
        /// Id is nullable, so a process may be submitted without one.
        /// </summary>
        public Guid? Id { get; set; }
        
        public Guid InventoryId { get; set; }

        public int Number { get; set; }

        public DateTime Date { get; set; }

        public string? Note { get; set; }

        public ProcessStatus Status { get; set; }

        public List<ManufacturingDetailInputModel> ProcessDetails { get; set; } = [];

        public List<ManufacturingExpenses.InputModel> ManufacturingExpenses { get; set; } = [];
    }

    /// <summary>
    /// One process line, holding the item and measure unit, a quantity, a DetailType and an
    /// optional source inventory detail id.
    /// </summary>
    public class ManufacturingDetailInputModel
    {
        /// <summary>
        /// Id is nullable here, as on the header.
        /// </summary>
        public Guid? Id { get; set; }
        
        public Guid ItemId { get; set; }

        public Guid ItemMeasureUnitId { get; set; }

        public decimal Quantity { get; set; }

        public DetailType DetailType { get; set; }
        
        public Guid? SourceInventoryDetailId { get; set; }
    }
}
