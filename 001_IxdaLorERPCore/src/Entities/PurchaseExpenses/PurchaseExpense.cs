/*
 * Records one expense charged against a purchase invoice, with its value and an optional
 * department. The constructor sets only the expense and the value, not the invoice link.
 * PurchaseInvoice holds these objects in its PurchaseExpenses collection.
 */
using IxdaLor.ERP.Core.Entities.Expenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;

namespace IxdaLor.ERP.Core.Entities.PurchaseExpenses;

public class PurchaseExpense
{
    public Guid Id { get; private set; }
    public PurchaseInvoice PurchaseInvoice { get; private set; } = default!;
    public Guid PurchaseInvoiceId { get; private set; }
    public Expense Expense { get; private set; } = default!;
    public Guid ExpenseId { get; private set; }
    public decimal Value { get; private set; }
    public Guid? DepartmentId { get; private set; }
    public IxdaLor.ERP.Core.Domains.Departments.Department? Department { get; private set; }

    private PurchaseExpense() { }
    public PurchaseExpense(Expense expense, decimal value)
    {
        this.Expense = expense;
        this.Value = value;
    }

    public void SetDepartmentId(Guid departmentId) => DepartmentId = departmentId;
}
