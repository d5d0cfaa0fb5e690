/*
 * Reports a damage record's header fields with its detail rows. The details are typed as
 * IEnumerable but start as an empty List, so callers can enumerate them without a null check.
 */
using IxdaLor.ERP.Core.Models.ItemDamageDetils;
using System;

namespace IxdaLor.ERP.Core.Models.ItemDamages
{
    public class ExtendOutputModel
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
        public DateTime Date { get; set; }
        public string Note { get; set; }
        public int Number { get; set; }
        public decimal TotalPrice { get; set; }
        public IEnumerable<IxdaLor.ERP.Core.Models.ItemDamageDetils.OutputModel> ItemDamageDetils { get; set; } = new List<IxdaLor.ERP.Core.Models.ItemDamageDetils.OutputModel>();
    }
}
