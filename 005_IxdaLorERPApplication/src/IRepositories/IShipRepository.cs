/*
 * Follows the same shape as the port contract. It returns output models from an optional search
 * term and offers name-existence checks, where the Guid overload also receives an id. The added
 * methods accept a cancellation token.
 */
using IxdaLor.ERP.Core.Domains.Ships;
using IxdaLor.ERP.Core.Models.Ships;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.IRepositories
{
    public interface IShipRepository : IRepository<Ship>
    {
        Task<IEnumerable<OutputModel>> SearchAsync(string? searchTerm = null, CancellationToken cancellationToken = default);
        Task<bool> IsExistAsync(string name, CancellationToken cancellationToken = default);
        Task<bool> IsExistAsync(Guid id, string name, CancellationToken cancellationToken = default);
    }
}
