using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.TransferVouchers
{
    /// <summary>
    /// A single item line in an inter-branch inventory transfer.
    /// </summary>
    public class TransferItemInput
    {
        /// <summary>
        /// Stock is moved per item and measure unit, so the same item in another unit is a separate
        /// line.
        /// </summary>
        public Guid ItemMeasureUnitId { get; set; }

        public decimal Quantity { get; set; }
    }

    /// <summary>
    /// Input for creating an inter-branch inventory transfer record.
    /// </summary>
    public class InterBranchInventoryTransferInputModel
    {
        /// <summary>
        /// Header for moving stock from one branch's inventory to another's.
        /// </summary>
        public int Number { get; set; }

        public DateTime Date { get; set; }

        public string Note { get; set; }

        public Guid SourceDepartmentId { get; set; }

        public Guid TargetDepartmentId { get; set; }

        public Guid SourceInventoryId { get; set; }

        /// <summary>
        /// Nullable, so a transfer can be recorded before the receiving inventory is chosen.
        /// </summary>
        public Guid? TargetInventoryId { get; set; }

        public Guid UserId { get; set; }

        /// <summary>
        /// Starts empty; nothing here stops a transfer with no item lines.
        /// </summary>
        public List<TransferItemInput> Items { get; set; } = new();
    }
}
