/*
 * Declares UserLog data access: paged search, one invoice's log given its id and number, and an
 * entity's latest log, if any.
 */
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Models.UserLogs;

namespace IxdaLor.ERP.Application.IRepositories.UserLogs;

public interface IUserLogRepository : IRepository<UserLog>
{
    Task<PaginationModel<OutputModel>> SearchAsync(FilterModel model);

    Task<List<OutputModel>> GetInvoiceLogAsync(Guid invoiceId, int invoiceNumber);

    Task<OutputModel?> GetLastEntityLogAsync(Guid entityId);
}
