/*
 * Holds one barcode of an item measure unit: its id, its value and whether it is the default.
 */
using System;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Application.Dtos.Send.Items.V2
{
    public class BarcodeDto
    {
        public Guid Id { get; set; }
        public string Value { get; set; } = string.Empty;
        public bool IsDefault { get; set; }
    }
}
