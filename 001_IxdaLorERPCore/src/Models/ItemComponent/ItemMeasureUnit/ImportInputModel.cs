using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit
{
    /// <summary>
    /// هذا الـِModel يمثل بيانات الوحدة القياسية وجميع الباركودات المرتبطة بها.
    /// </summary>
    public class ImportInputModel
    {
        /// <summary>
        /// اسم الوحدة القياسية.
        /// </summary>
        public string? MeasureUnitName { get; set; }

        /// <summary>
        /// سعر بيع الوحدة القياسية.
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// كمية الوحدة القياسية.
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// الباركود الرئيسي للوحدة (صف الوحدة / صف الباركود الإضافي الأول).
        /// </summary>
        public string? Barcode { get; set; }

        /// <summary>
        /// سعر الشراء الأخير للوحدة.
        /// </summary>
        public decimal LastPurchasePrice { get; set; }

        /// <summary>
        /// السعر الثاني للوحدة (أسعار محددة).
        /// </summary>
        public decimal SecondPrice { get; set; }

        /// <summary>
        /// السعر الثالث للوحدة (أسعار مخصصة).
        /// </summary>
        public decimal ThirdPrice { get; set; }

        /// <summary>
        /// جميع الباركودات الإضافية (كصفوف أخرى من الملف) المرتبطة بهذه الوحدة.
        /// </summary>
        public List<string> AdditionalBarcodes { get; set; } = new();
    }
}
