using IxdaLor.ERP.Application.IRepositories.AccountReports;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.AccountReports;

/// <summary>
/// Declares no members beyond the context.
/// </summary>
public class AccountReportRepository(ERPDbContext context) : IAccountReportRepository
{
    private readonly ERPDbContext _context = context;
}
