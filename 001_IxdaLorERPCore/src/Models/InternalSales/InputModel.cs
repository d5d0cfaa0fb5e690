namespace IxdaLor.ERP.Core.Models.InternalSales
{
    /// <summary>
    /// نموذج إدخال مبيعات داخلية (تحويل أصناف بين الفروع).
    /// </summary>
    public class InputModel
    {
        /// <summary>
        /// تاريخ عملية التحويل.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// ملاحظة اختيارية.
        /// </summary>
        public string Note { get; set; }

        /// <summary>
        /// معرف الفرع المصدر.
        /// </summary>
        public Guid SourceDepartmentId { get; set; }

        /// <summary>
        /// معرف الفرع الهدف.
        /// </summary>
        public Guid TargetDepartmentId { get; set; }

        /// <summary>
        /// معرف المخزن المصدر.
        /// </summary>
        public Guid SourceInventoryId { get; set; }

        /// <summary>
        /// معرف المخزن الهدف.
        /// </summary>
        public Guid? TargetInventoryId { get; set; }

        /// <summary>
        /// معرف العملة للتحويل.
        /// </summary>
        public Guid CurrencyId { get; set; }

        /// <summary>
        /// معرف المستخدم المنفذ.
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// قائمة الأصناف المحولة.
        /// </summary>
        public List<InternalSaleItemInput> Items { get; set; } = new();
    }

    /// <summary>
    /// نموذج صنف في التحويل الداخلي.
    /// </summary>
    public class InternalSaleItemInput
    {
        /// <summary>
        /// معرف وحدة قياس الصنف.
        /// </summary>
        public Guid ItemMeasureUnitId { get; set; }

        /// <summary>
        /// الكمية.
        /// </summary>
        public decimal Quantity { get; set; }

        /// <summary>
        /// سعر الوحدة.
        /// </summary>
        public decimal UnitPrice { get; set; }
    }
}
