/*
 * Adds to the generic repository for ports a search that returns output models and name-existence
 * checks. The overload with a Guid also receives an id. Each added method accepts a cancellation
 * token.
 */
using System.Threading;
using IxdaLor.ERP.Core.Domains.Ports;
using IxdaLor.ERP.Core.Models.Ports;

namespace IxdaLor.ERP.Application.IRepositories;

public interface IPortRepository : IRepository<Port>
{
    Task<IEnumerable<OutputModel>> SearchAsync(string searchTerm = null, CancellationToken cancellationToken = default);
    Task<bool> IsExistAsync(string name, CancellationToken cancellationToken = default);
    Task<bool> IsExistAsync(Guid id, string name, CancellationToken cancellationToken = default);
}
