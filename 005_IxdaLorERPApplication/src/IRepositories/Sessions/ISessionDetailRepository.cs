/*
 * Declares data access for SessionDetail rows: paged search, session reports in three forms (by
 * session id, and two versions built from SessionDetailFilterModelV2), and a session's value
 * either as one decimal or as decimals keyed by Guid.
 */
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Application.IRepositories.Sessions;

public interface ISessionDetailRepository : IRepository<SessionDetail>
{
    Task<PaginationModel<SessionDetailOutputModel>> SearchAsync(SessionDetailFilterModel model);
    Task<SessionDetailReportModel> GetSessionReportAsync(Guid sessionId);

    Task<decimal> GetSessionValueAsync(Guid sessionId);

    Task<IReadOnlyDictionary<Guid, decimal>> GetSessionValuesByCurrencyAsync(Guid sessionId);
    Task<SessionDetailReportModel> GetSessionReportV2Async(SessionDetailFilterModelV2 modelV2);
    Task<SessionDetailReportModel> GetSessionReportV3Async(SessionDetailFilterModelV2 modelV2);
}
