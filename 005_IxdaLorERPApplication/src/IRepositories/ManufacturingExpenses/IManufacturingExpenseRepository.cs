using IxdaLor.ERP.Core.Entities.ManufacturingExpenses;

namespace IxdaLor.ERP.Application.IRepositories.ManufacturingExpenses
{
    /// <summary>
    /// Store for manufacturing expenses; only the generic repository operations.
    /// </summary>
    public interface IManufacturingExpenseRepository : IRepository<ManufacturingExpense>
    {
    }
}
