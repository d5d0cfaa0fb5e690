/*
 * Nested line-item shape used inside the Created and Updated invoice events. The mappers fill it
 * field by field from each SalesInvoiceDetails entry, taking DetailId from the detail's Id.
 */
using System;

namespace IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1
{
    public class SalesInvoiceDetailDto
    {
        public Guid DetailId { get; set; }
        public Guid ItemMeasureUnitId { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal TotalPrice { get; set; }
        public decimal Reduction { get; set; }
        public decimal InvoicePercentageReduction { get; set; }
        public decimal NetValue { get; set; }
    }
}
