namespace IxdaLor.ERP.Core.Models.Customer
{
    /// <summary>
    /// خصائص الحساب المالي المرتبط بالعميل.
    /// </summary>
    public class AccountModel
    {
        /// <summary>
        /// القيمة المسموح بها كرصيد مدين.
        /// </summary>
        public decimal AllowedValue { get; set; }

        /// <summary>
        /// هل هذا العميل هو "عميل مميز (VIP)" أم لا.
        /// </summary>
        public bool IsVIP { get; set; }
    }
}
