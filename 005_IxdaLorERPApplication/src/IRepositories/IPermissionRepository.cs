/*
 * Adds a lookup of permission entities from a list of names.
 */
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Application.IRepositories;

public interface IPermissionRepository : IRepository<Permission>
{
    Task<List<Permission>> SearechByNamesAsync(List<string> permissions);
}
