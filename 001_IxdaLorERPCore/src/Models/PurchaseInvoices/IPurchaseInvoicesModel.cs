using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;

namespace IxdaLor.ERP.Core.Models.PurchaseInvoices
{
    /// <summary>
    /// Type uses PurchaseInvoice.PaymentType from this namespace, not the PaymentMethod version,
    /// and it is stored separately from PaymentMethodId. Amounts are decimal so money is not
    /// rounded by floating point. PaidValue is kept separately from TotalPrice, so the two can
    /// differ, for example on a Delayed invoice.
    /// </summary>
    public interface IPurchaseInvoicesModel
    {
        //الحساب
        public Guid AccountId { get; set; }


        //صنف النقد والذي ناتيه من جدول العملات 
        public Guid CurrencyId { get; set; }


        //طريقة الدفع
        public Guid PaymentMethodId { get; set; }


        //المستخدم
        public Guid UserId { get; set; }

        //المخزن
        public Guid InventoryId { get; set; }


        //رقم
        public int Number { get; set; }


        //الإجمالي
        public decimal TotalPrice { get; set; }


        //الخصم
        public decimal TotelReduction { get; set; }


        //تاريخ فاتورة المورد
        public DateTime SupplierInvoiceDate { get; set; }


        //التاريخ
        public DateTime Date { get; set; }

        //طريقة الدفع
        public PaymentType Type { get; set; }

        //الجنس  
        public InvoiceClassification Classification { get; set; }

        //رقم فاتورة المورد
        public string SupplierInvoiceNumber { get; set; }

        //مسار ومسمى الصورة
        public string? ImagePath { get; set; }

        //ملاحظات
        public string? Note { get; set; }

        //المدفوع
        public decimal PaidValue { get; set; }
    }
}
