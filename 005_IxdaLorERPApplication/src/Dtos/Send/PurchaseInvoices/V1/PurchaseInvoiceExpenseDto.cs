/*
 * Carries one invoice expense as its expense id and amount.
 */
namespace IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1
{
    public class PurchaseInvoiceExpenseDto
    {
        public Guid ExpenseId { get; set; }
        public decimal Value { get; set; }
    }
}
