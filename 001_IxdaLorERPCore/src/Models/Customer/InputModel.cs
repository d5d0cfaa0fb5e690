using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;

namespace IxdaLor.ERP.Core.Models.Customer
{
    /// <summary>
    /// نموذج إدخال بيانات العميل لإضافة أو تحديث حساب عميل.
    /// </summary>
    public class InputModel
    {
        /// <summary>
        /// اسم العميل.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// القيمة المسموحة للمديونية لهذا العميل.
        /// </summary>
        public decimal AllowedValue { get; set; }
        /// <summary>
        /// Maximum payment period for this customer.
        /// </summary>
        public int MaximumPaymentPeriod { get; set; }


        /// <summary>
        /// رقم الحساب.
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// رقم الهاتف الرئيسي للعميل.
        /// </summary>
        public string PhoneNumber { get; set; }
        /// <summary>
        /// رقم الهاتف الثانوي في حالة وجوده (اختياري).
        /// </summary>
        public string? SecondPhoneNumber { get; set; }

        /// <summary>
        /// هل هذا العميل مميز (VIP)؟
        /// </summary>
        public bool IsVIP { get; set; }

        /// <summary>
        /// هل البيانات الأساسية المطلوبة للعميل مكتملة؟
        /// </summary>
        public bool IsCompletedData { get; set; }
        /// <summary>
        /// Email and Note are optional. IsActive defaults to false, so a new customer is inactive
        /// unless this is set.
        /// </summary>
        public bool IsActive { get; set; }
        public string? Email { get; set; }
        public string? Note { get; set; }
        public DateTime StartDate { get; set; }
        /// <summary>
        /// The price level starts at 1. DefaultSaleType is null when no default sale type is set.
        /// </summary>
        public byte PriceLevel { get; set; } = 1;
        public PaymentType? DefaultSaleType { get; set; }
    }
}
