/*
 * Row and form shapes for expense types, each holding a name and an ExpenseClassification value.
 */
namespace IxdaLor.ERP.Web.Contracts.Reference;

/// <summary>التاريخ 16/06/2026: مطابقة للباك AddExpenseCommand/UpdateExpenseCommand.</summary>
public sealed class ExpenseRow
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public ExpenseClassification Classification { get; set; }
}

public sealed class ExpenseForm
{
    public string? Name { get; set; }
    /// <summary>
    /// New expenses default to GeneralExpenses.
    /// </summary>
    public ExpenseClassification Classification { get; set; } = ExpenseClassification.GeneralExpenses;
}
