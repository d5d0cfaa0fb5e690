/*
 * Lists a damage record's header fields without its detail rows, which ExtendOutputModel adds.
 */
using System;

namespace IxdaLor.ERP.Core.Models.ItemDamages
{
    public class OutputModel
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
        public DateTime Date { get; set; }
        public string Note { get; set; }
        public int Number { get; set; }
        public decimal TotalPrice { get; set; }

    }
}
