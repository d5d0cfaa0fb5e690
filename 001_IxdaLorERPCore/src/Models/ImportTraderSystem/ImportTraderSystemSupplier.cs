namespace IxdaLor.ERP.Core.Models.ImportTraderSystem
{
    /// <summary>
    /// نموذج البيانات المستخرجة من نظام المتداول لملف الموردين
    /// </summary>
    public class ImportTraderSystemSupplier
    {
        /// <summary>
        /// اسم الحساب
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// رقم الحساب
        /// </summary>
        public int Number { get; set; }
        /// <summary>
        /// رقم الهاتف
        /// </summary>
        public string PhoneNumber { get; set; }
        /// <summary>
        /// هاتف ثانوي
        /// </summary>
        public string SecondPhoneNumber { get; set; }
        /// <summary>
        /// البريد الإلكتروني
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// العنوان
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// ملاحظة
        /// </summary>
        public string Note { get; set; }
        /// <summary>
        /// تاريخ البداية
        /// </summary>
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// الرصيد
        /// </summary>
        public decimal? Balance { get; set; }
        /// <summary>
        /// رصيد قابل للتعديل
        /// </summary>
        public decimal? BalanceEdit { get; set; }
        /// <summary>
        /// مجموع المدين
        /// </summary>
        public decimal? TotalDebit { get; set; }
        /// <summary>
        /// مجموع الدائن
        /// </summary>
        public decimal? TotalCredit { get; set; }
    }
}
