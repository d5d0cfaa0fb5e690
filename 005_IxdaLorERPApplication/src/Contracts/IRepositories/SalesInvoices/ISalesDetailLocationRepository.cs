using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Contracts.IRepositories.SalesInvoices
{
    /// <summary>
    /// Store for the batch locations of sales detail lines; only the generic repository operations.
    /// </summary>
    public interface ISalesDetailLocationRepository : IRepository<SalesDetailLocation>
    {
    }
}
