/*
 * Carries the full state of an edited purchase invoice as a version-1 event: header fields, detail
 * lines and expenses. The audit line passes a fixed Arabic label, then OldNumber, then Number to
 * the UpdateMessage resource, so the log reports the invoice number change. Details and Expenses
 * start as empty lists, so they are non-null unless null is assigned.
 */
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1
{
    public class PurchaseInvoiceUpdatedDto : IAuditableEvent
    {
        public string AggregateType => "PurchaseInvoice";
        public string EventType => "Updated";
        public int Version => 1;
        public Guid  Id { get; set; }
        /// <summary>
        /// ToUpdatedDto fills this from DepartmentId.Value, so instances built there never hold
        /// null.
        /// </summary>
        public Guid? DepartmentId { get; set; }

        //  الحسابات والمراجع
        public Guid TargetAccountId { get; set; }
        public Guid PaymentAccountId { get; set; }
        public Guid CurrencyId { get; set; }
        public Guid UserId { get; set; }
        public Guid InventoryId { get; set; }

        //  بيانات الفاتورة
        public int Number { get; set; }
        public int OldNumber { get; set; }             //  الرقم القديم - لعرضه في الـ Audit Log
        /// <summary>
        /// Year and Month use narrow types (ushort 0–65535, byte 0–255) and are copied straight
        /// from the entity.
        /// </summary>
        public ushort Year { get; set; }
        public byte Month { get; set; }
        public int PolicyNumber { get; set; }
        public decimal Totel { get; set; }
        public decimal TotelLiby { get; set; }
        public decimal NewExchangeRate { get; set; }
        public decimal PaidValue { get; set; }
        public decimal TotelReduction { get; set; }
        public decimal TotelExpenses { get; set; }
        public decimal ExchangeRate { get; set; }
        public DateTime SupplierInvoiceDate { get; set; }
        public DateTime ExpectedArravalDate { get; set; }
        public DateTime ExpectedExitDate { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// Status, Type and Classification hold the entity enums' numeric values, cast to int by
        /// the mapper.
        /// </summary>
        public int Status { get; set; }
        public int Type { get; set; }
        public int Classification { get; set; }
        public string? SupplierInvoiceNumber { get; set; }
        public string? ImagePath { get; set; }
        public string? Note { get; set; }
        public bool IsCertified { get; set; }
        public bool IsInternalBranchInvoice { get; set; }
        public Guid? LinkedInvoiceId { get; set; }

        //  الأصناف
        public List<PurchaseInvoiceDetailDto> Details { get; set; } = new();

        //  المصاريف
        public List<PurchaseInvoiceExpenseDto> Expenses { get; set; } = new();

        //  تسجيل اللوقات
        public LogProcessType AuditProcessType => LogProcessType.Edit;
        /// <summary>
        /// Both numbers are formatted as given; OldNumber defaults to 0 when it is not set, so an
        /// instance built without it reports 0 as the former number, as in "0" then "17".
        /// </summary>
        public string BuildAuditDescription()
            => string.Format(
                Messages.UpdateMessage,
                "فاتورة شراء",
                OldNumber,               //  الرقم القديم
                Number);               //  الرقم الجديد
    }
}
