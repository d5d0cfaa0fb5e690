/*
 * Holds one named line with quantity, price, totals, reductions and net value; each is a plain
 * settable value and none is computed here.
 */
using System;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item
{
    public class NameQuantityPair
    {
        public String Name { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal TotalPrice { get; set; }
        public decimal Reduction { get; set; }
        public decimal InvoicePercentageReduction { get; set; }
        public decimal NetValue { get; set; }


    }
}
