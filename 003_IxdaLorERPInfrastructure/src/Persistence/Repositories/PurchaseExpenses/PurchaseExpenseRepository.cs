/*
 * Gives access to PurchaseExpense persistence through the inherited generic repository only. It
 * keeps its own reference to the context but defines no queries of its own.
 */
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Application.IRepositories.PurchaseExpenses;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.PurchaseExpenses
{
    public class PurchaseExpenseRepository : Repository<PurchaseExpense>, IPurchaseExpenseRepository
    {
        private readonly ERPDbContext _context;
        public PurchaseExpenseRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }
    }
}
