/*
 * Selects one supplier by Guid, with a start and end date.
 */
using System;

namespace IxdaLor.ERP.Core.Models.Supplier.SupplierReport
{
    public class FilterModel
    {
        public Guid SupplierId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
