using IxdaLor.ERP.Core.Entities.RecoveredSales;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Application.IRepositories.RecoveredSales;

/// <summary>
/// Repository for the lines of a recovered sale.
/// </summary>
public interface IRecoveredDetailRepository : IRepository<RecoveredSaleDetail>
{
    /// <summary>
    /// Obtiene todos los detalles de una devolución con información relacionada
    /// </summary>
    Task<IEnumerable<TResult>> GetByRecoveredSaleIdAsync<TResult>(
        Guid recoveredSaleId,
        Expression<Func<RecoveredSaleDetail, TResult>> target);
}
