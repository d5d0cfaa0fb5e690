/*
 * Holds one measure unit of an item inside the created and updated item events: the unit reference
 * and name, its quantity, four prices and the unit's barcodes.
 */
using System;
using System.Collections.Generic;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Application.Dtos.Send.Items.V2
{
    public class ItemMeasureUnitDto
    {
        public Guid Id { get; set; }
        public Guid MeasureUnitId { get; set; }
        /// <summary>
        /// Nullable because the builder reads the measure unit's name null-conditionally.
        /// </summary>
        public string? MeasureUnitName { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal SecondPrice { get; set; }
        public decimal ThirdPrice { get; set; }
        public decimal LastPurchasePrice { get; set; }
        public List<BarcodeDto> Barcodes { get; set; } = new();
    }
}
