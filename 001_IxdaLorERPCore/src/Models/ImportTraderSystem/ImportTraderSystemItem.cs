namespace IxdaLor.ERP.Core.Models.ImportTraderSystem
{
    /// <summary>
    /// نموذج البيانات المستخرجة من نظام المتداول لملف الأصناف
    /// </summary>
    public class ImportTraderSystemItem
    {
        /// <summary>
        /// اسم الصنف
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// الباركود
        /// </summary>
        public string Barcode { get; set; }
        /// <summary>
        /// اسم الوحدة
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// سعر الشراء
        /// </summary>
        public decimal PurchasePrice { get; set; }
        /// <summary>
        /// سعر البيع
        /// </summary>
        public decimal SalesPrice { get; set; }
        /// <summary>
        /// سعر الجملة
        /// </summary>
        public decimal WholesalePrice { get; set; }
        /// <summary>
        /// تاريخ الانتهاء
        /// </summary>
        public DateTime? ExpiryDate { get; set; }
        /// <summary>
        /// معامل التحويل
        /// </summary>
        public decimal ExchangeRate { get; set; } = 1;
    }
}
