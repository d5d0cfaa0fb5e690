/*
 * Declares Session data access: paged search, and a user's open session id, nullable so a user
 * without one can be reported.
 */
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Application.IRepositories.Sessions;

public interface ISessionRepository : IRepository<Session>
{
    Task<PaginationModel<SessionOutPutModel>> SearchAsync(SessionFilterModel filterModel);
    Task<Guid?> GetOpenSessionIdAsync(Guid userId);
}
