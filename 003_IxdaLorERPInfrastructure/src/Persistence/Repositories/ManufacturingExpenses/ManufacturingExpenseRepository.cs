/*
 * Gives manufacturing expense entities the generic repository's data access over the shared
 * database context, adding no members of its own.
 */
using IxdaLor.ERP.Application.IRepositories.ManufacturingExpenses;
using IxdaLor.ERP.Core.Entities.ManufacturingExpenses;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.ManufacturingExpenses
{
    public class ManufacturingExpenseRepository : Repository<ManufacturingExpense>, IManufacturingExpenseRepository
    {
        public ManufacturingExpenseRepository(ERPDbContext context):base(context)
        {
            
        }
    }
}
