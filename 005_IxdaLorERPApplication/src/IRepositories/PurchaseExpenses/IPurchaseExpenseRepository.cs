using IxdaLor.ERP.Core.Entities.PurchaseExpenses;

namespace IxdaLor.ERP.Application.IRepositories.PurchaseExpenses
{
    /// <summary>
    /// Store for purchase expenses; only the generic repository operations.
    /// </summary>
    public interface IPurchaseExpenseRepository : IRepository<PurchaseExpense>
    {
    }
}
