using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.ShipChandling;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.IRepositories
{
    /// <summary>
    /// Ship-chandling reads over the shared sales-invoice table (no own aggregate).
    /// </summary>
    public interface IShipInvoiceRepository : IRepository<SalesInvoice>
    {
        /// <summary>
        /// Returns flat ShipInvoiceRow projections, not SalesInvoice entities.
        /// </summary>
        Task<IEnumerable<ShipInvoiceRow>> SearchAsync(ShipInvoiceFilterModel model, CancellationToken cancellationToken = default);
    }
}
