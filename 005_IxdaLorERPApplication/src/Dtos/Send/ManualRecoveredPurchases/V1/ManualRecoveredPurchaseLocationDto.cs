/*
 * Holds one inventory location of a recovered purchase detail line: which inventory detail it is
 * and what quantity it holds.
 */
using System;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Application.Dtos.Send.ManualRecoveredPurchases.V1
{
    public class ManualRecoveredPurchaseLocationDto
    {
        public Guid InventoryDetailId { get; set; }

        public decimal Quantity { get; set; }
    }
}
