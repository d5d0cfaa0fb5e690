/*
 * Defines an expense classification bound to an accounting account, with collections of purchase
 * and manufacturing expenses linked to it. Remove marks it as deleted instead of dropping it.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.ManufacturingExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Models.Enums.ExpenseClassifications;

namespace IxdaLor.ERP.Core.Entities.Expenses;

public class Expense
{
 
    public Guid Id { get; private set; }
    public Classification Classification { get; private set; }
    /// <summary>
    /// Unlike the other properties, Account and AccountId have public setters.
    /// </summary>
    public Account Account { get; set; }
    public Guid AccountId { get; set; }
    public bool IsDeleted { get; private set; }
    /// <summary>
    /// Both collections start as empty sets, so a newly built expense never exposes null here.
    /// </summary>
    public ICollection<PurchaseExpense> PurchaseExpenses { get; private set; } = new HashSet<PurchaseExpense>();
    public ICollection<ManufacturingExpense> ManufacturingExpenses { get; private set; } = new HashSet<ManufacturingExpense>();


    private Expense() { }
    public Expense( Classification classification, Account account)
    {
       
        Classification = classification;
        Account = account;
        IsDeleted = false;
    }


   
    public void Modify(Classification classification)
    {
        Classification = classification;
    }

    public void Remove() 
    {
        IsDeleted = true;
    }

}
