/*
 * Holds a measure unit pair, a barcode, a sale price and a per-box quantity as plain settable
 * properties.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.Departments
{
    public class DepartmentModel
    {
        public KeyValuePair MeasureUnit { get; set; }
        public string Barcode { get; set; }
        public decimal SalsePrice { get; set; }
        public int QuantityOfBox { get; set; }
    }
}
