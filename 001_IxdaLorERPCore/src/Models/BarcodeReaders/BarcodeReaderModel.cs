/*
 * An item found by a barcode reader, with a sizing flag and its measure units. Each unit carries
 * its own barcode, piece quantity and three prices.
 */
using System;
using System.Collections.Generic;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.BarcodeReaders
{
    public class BarcodeReaderModel
    {
        public KeyValuePair Item { get; set; }
        public bool IsSizing { get; set; }
        /// <summary>
        /// Starts as an empty HashSet; UnitsModel keeps reference equality, so two units with equal
        /// values are both kept.
        /// </summary>
        public IEnumerable<UnitsModel> MeasureUnites { get; set; } = new HashSet<UnitsModel>();
    }

    public class UnitsModel
    {
        public Guid MeasureUnitId { get; set; }
        public string Name { get; set; }
        public string Barcode { get; set; }
        public decimal Price { get; set; }
        public int PiceQuantity { get; set; }
        public decimal SecondPrice { get; set; }
        public decimal ThirdPrice { get; set; }
    }
}
