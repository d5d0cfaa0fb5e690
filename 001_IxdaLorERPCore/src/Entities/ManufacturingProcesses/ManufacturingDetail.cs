using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.Enums.ManufacturingProcess;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLor.ERP.Core.Entities.ManufacturingProcesses
{
    /// <summary>
    /// One line of a manufacturing run. The first constructor records the individual stock buckets
    /// through RawMaterialLocations, while the second attaches InventoryDetails directly.
    /// </summary>
    public class ManufacturingDetail
    {

        /// <summary>
        /// This set is filled only by the second constructor or by Modify.
        /// </summary>
        public ICollection<InventoryDetail> InventoryDetails { get; private set; } = new HashSet<InventoryDetail>();


        /// <summary>
        /// The collection of raw material locations for this detail.
        /// </summary>
        public ICollection<ManufacturingDetailLocation> RawMaterialLocations { get; private set; } = new HashSet<ManufacturingDetailLocation>();

        private ManufacturingDetail() { } // Required for EF Core

        /// <summary>
        /// Initializes a new instance of the <see cref="ManufacturingDetail"/> class
        /// with an optional source inventory detail reference.
        /// Use the source reference for <see cref="DetailType.Item"/> and
        /// <see cref="DetailType.SemiFinishedItem"/> details that must be traced
        /// during return (re-addition) operations.
        /// </summary>
        public ManufacturingDetail(Manufacturing manufacturing,
            ItemMeasureUnit itemMeasureUnit,
            decimal quantity,
            DetailType detailType,
            Guid? sourceInventoryDetailId = default,
            List<ManufacturingDetailLocation>? rawMaterialLocations = null)
        {
            Manufacturing = manufacturing;
            ItemMeasureUnit = itemMeasureUnit;
            Quantity = quantity;
            DetailType = detailType;
            // Stays null unless given, and the shown code never checks whether it matches the
            // detail type.
            SourceInventoryDetailId = sourceInventoryDetailId;

            // When null is passed the default empty set is kept, so RawMaterialLocations is never
            // null after construction.
            if (rawMaterialLocations != null)
                RawMaterialLocations = rawMaterialLocations;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ManufacturingDetail"/> class.
        /// </summary>
        public ManufacturingDetail(Manufacturing manufacturing, ItemMeasureUnit itemMeasureUnit, decimal quantity, DetailType detailType, List<InventoryDetail> inventoryDetails)
        {
            Manufacturing = manufacturing;
            ItemMeasureUnit = itemMeasureUnit;
            Quantity = quantity;
            DetailType = detailType;
            // SourceInventoryDetailId and RawMaterialLocations are not set by this overload; they
            // stay null and empty.
            InventoryDetails = inventoryDetails;
        }

        /// <summary>
        /// Gets the unique identifier for the manufacturing detail.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// The ID of the manufacturing process associated with this detail.
        /// </summary>
        public Guid ManufacturingId { get; private set; }

        /// <summary>
        /// The manufacturing process associated with this detail.
        /// </summary>
        public Manufacturing Manufacturing { get; private set; }

        /// <summary>
        /// The ID of the item measure unit associated with this detail.
        /// </summary>
        public Guid ItemMeasureUnitId { get; private set; }

        /// <summary>
        /// Gets the item measure unit associated with this detail.
        /// </summary>
        public ItemMeasureUnit ItemMeasureUnit { get; private set; }


        /// <summary>
        /// The quantity of the item in this manufacturing detail.
        /// </summary>
        public decimal Quantity { get; private set; }

        /// <summary>
        /// The type of this manufacturing detail (raw material or final product).
        /// </summary>
        public DetailType DetailType { get; private set; }

        /// <summary>
        /// The ID of the inventory detail this manufacturing detail was drawn from.
        /// Used during return operations to re-add stock to the exact same bucket.
        /// Only meaningful for <see cref="DetailType.Item"/> and
        /// <see cref="DetailType.SemiFinishedItem"/> detail rows.
        /// </summary>
        public Guid? SourceInventoryDetailId { get; private set; }

        /// <summary>
        /// Modifies the details of the manufacturing detail.
        /// </summary>
        public void Modify(List<InventoryDetail> inventoryDetails)
        {
            // Replaces the whole set with the given list; nothing else on the detail changes.
            InventoryDetails = inventoryDetails;
        }

    }
}
