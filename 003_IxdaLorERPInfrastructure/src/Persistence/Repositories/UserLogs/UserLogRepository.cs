/*
 * Reads user activity logs without change tracking and projects each row to the user's name, the
 * log date and its description. SearchAsync builds a filtered, newest-first query, counts it, then
 * returns one page of it. The other two methods look up logs by entity id: one returns all of them
 * oldest first, the other only the newest.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.UserLogs;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Core.Models.UserLogs;
using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.UserLogs;

public class UserLogRepository : Repository<UserLog>, IUserLogRepository
{
    private readonly ERPDbContext _context;

    public UserLogRepository(ERPDbContext context) : base(context)
    {
        _context = context;
    }

    public async Task<PaginationModel<OutputModel>> SearchAsync(FilterModel model)
    {
        // Converts the one-based page into rows to skip, e.g. CurrentPage 3 with PageSize 20 skips
        // 40 rows and returns rows 41 to 60.
        var skip = (model.CurrentPage - 1) * model.PageSize;

        // The query is typed as IQueryable so each optional filter below can be reassigned onto it
        // while keeping the newest-first order.
        IQueryable<UserLog> userLogs = _context.UserLogs
            .AsNoTracking()
            .OrderByDescending(ul => ul.Date);

        // Both date bounds compare calendar dates only, so an EndDate of the 10th at midnight
        // still keeps a log from the 10th at 18:00.
        if (model.StartDate.HasValue)
            userLogs = userLogs.Where(ul => ul.Date.Date >= model.StartDate.Value.Date);

        if (model.EndDate.HasValue)
            userLogs = userLogs.Where(ul => ul.Date.Date <= model.EndDate.Value.Date);

        // Case-insensitive prefix match on the user's name.
        if (!string.IsNullOrWhiteSpace(model.UserName))
            userLogs = userLogs.Where(ul => ul.User.Name.ToLower().StartsWith(model.UserName.ToLower()));

        // A ProcessType that is not above zero applies no filter.
        if (model.ProcessType > 0)
            userLogs = userLogs.Where(ul => ul.ProcessType == model.ProcessType);

        if (model.DepartmentIds != null && model.DepartmentIds.Count > 0)
        {
            // When department ids are given, logs without a department are excluded.
            var ids = model.DepartmentIds.ToList();
            userLogs = userLogs.Where(ul => ul.DepartmentId.HasValue && ids.Contains(ul.DepartmentId.Value));
        }

        // Counted before Skip and Take, so Total covers the whole filtered set, not just this
        // page.
        var total = await userLogs.CountAsync();

        var result = await userLogs
            .Select(select => new OutputModel
            {
                UserName = select.User.Name,
                Date = select.Date,
                Description = select.Description
            })
            .Skip(skip)
            .Take(model.PageSize)
            .ToListAsync();

        return new PaginationModel<OutputModel>
        {
            Data = result,
            Total = total,
            CurrentPage = model.CurrentPage,
            PageSize = model.PageSize
        };
    }

    public async Task<List<OutputModel>> GetInvoiceLogAsync(Guid invoiceId, int invoiceNumber)
    {
        // A log names its invoice by the entity id it was written for.
        return await _context.UserLogs
            .AsNoTracking()
            .Where(l => l.EntityId == invoiceId)
            .OrderBy(ul => ul.Date)
            .Select(ul => new OutputModel
            {
                UserName = ul.User.Name,
                Date = ul.Date,
                Description = ul.Description
            })
            .ToListAsync();
    }
    /// <summary>
    /// Yields null when the entity has no log.
    /// </summary>
    public async Task<OutputModel?> GetLastEntityLogAsync(Guid entityId)
    {
        return await _context.UserLogs
            .AsNoTracking()
            .Where(ul => ul.EntityId == entityId)
            .OrderByDescending(ul => ul.Date)
            .Select(ul => new OutputModel
            {
                UserName = ul.User.Name,  
                Date = ul.Date,
                Description = ul.Description
            })
            .FirstOrDefaultAsync();
    }
}
