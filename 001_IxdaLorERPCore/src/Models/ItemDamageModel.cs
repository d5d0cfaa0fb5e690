/*
 * Pairs a KeyValuePair item and a number string with a barcode list that starts empty.
 */
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models
{
    public class ItemDamageModel
    {
        public KeyValuePair Item { get; set; }

        public string OrigenNumber { get; set; }

        public List<string> Barcodes { get; set; } = new();
    }
}
