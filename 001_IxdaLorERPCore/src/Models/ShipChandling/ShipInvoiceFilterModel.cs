/*
 * StartDate and EndDate both default to the local date at construction, with the time zeroed;
 * PortId, ShipId and IsCertified are nullable.
 */
using System;

namespace IxdaLor.ERP.Core.Models.ShipChandling
{
    public class ShipInvoiceFilterModel
    {
        public DateTime StartDate { get; set; } = DateTime.Now.Date;

        public DateTime EndDate { get; set; } = DateTime.Now.Date;

        public Guid? PortId { get; set; }

        public Guid? ShipId { get; set; }

        public bool? IsCertified { get; set; }
    }
}
