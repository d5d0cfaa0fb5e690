using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Models.ShipChandling;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.IRepositories
{
    /// <summary>
    /// Ship-chandling reads over the warehouse-document Voucher table (no own aggregate).
    /// </summary>
    public interface IShipVoucherRepository : IRepository<Voucher>
    {
        /// <summary>
        /// Rows are projected as ShipVoucherRow and filtered by ShipVoucherFilterModel.
        /// </summary>
        Task<IEnumerable<ShipVoucherRow>> SearchAsync(ShipVoucherFilterModel model, CancellationToken cancellationToken = default);
    }
}
