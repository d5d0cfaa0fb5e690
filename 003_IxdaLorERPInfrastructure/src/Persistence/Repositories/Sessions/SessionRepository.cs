/*
 * Reads user sessions through the shared context. One query finds a user's newest open session.
 * The other returns a filtered, paged list for display, deciding from the requesting user's group
 * whether to limit results to that user.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.Sessions;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Pagination;
using System.ComponentModel.Design;


namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.Sessions
{
    public class SessionRepository : Repository<Session>, ISessionRepository
    {
        private readonly ERPDbContext _context;

        public SessionRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }


        /// <summary>
        /// Returns null when the user has no session without an end date; if several are open, the
        /// one with the latest StartDate wins.
        /// </summary>
        public async Task<Guid?> GetOpenSessionIdAsync(Guid userId)
        {
            // نحصل على آخر جلسة مفتوحة (EndDate == null) لهذا المستخدم
            return await _context.Sessions
                .AsNoTracking()
                .Where(s => s.UserId == userId && s.EndDate == null)
                .OrderByDescending(s => s.StartDate)
                .Select(s => (Guid?)s.Id)
                .FirstOrDefaultAsync();
        }




        public async Task<PaginationModel<SessionOutPutModel>> SearchAsync(SessionFilterModel filterModel)
        {
            // Pages are 1-based: CurrentPage 3 with PageSize 20 skips 40 rows.
            var skip = (filterModel.CurrentPage - 1) * filterModel.PageSize;
         var group = await _context.Users.Where(u=>u.Id==filterModel.UserId).Select(u=>u.Group).FirstOrDefaultAsync();

            IQueryable<Session> query = _context.Sessions.AsNoTracking().OrderByDescending(s => s.StartDate).AsQueryable();
            // Only the group with this exact name sees all users' sessions; any other group, or
            // none when UserId matches no user, is limited to that user's own sessions.
            if(group?.Name != "مجموعة النظام") { 
            query = query.Where(S => S.UserId == filterModel.UserId);
            }
            if (!string.IsNullOrWhiteSpace(filterModel.UserName))
            {
                query = query.Where(s => s.User.Name.Trim().Contains(filterModel.UserName.Trim()));
            }
            if (filterModel.StartDate.HasValue)
            {
                query = query.Where(s => s.StartDate.Date >= filterModel.StartDate.Value.Date);
            }
            if (filterModel.EndDate.HasValue)
            {
                // Sessions that have not ended always pass this filter, so open sessions appear
                // whatever EndDate is given.
                query = query.Where(s => s.EndDate.HasValue ? s.EndDate.Value.Date <= filterModel.EndDate.Value.Date : true);
            }
            // A non-empty DepartmentIds list overrides DepartmentId and drops sessions with no
            // department; Guid.Empty means no department filter.
            if (filterModel.DepartmentIds != null && filterModel.DepartmentIds.Count > 0)
            {
                var ids = filterModel.DepartmentIds.ToList();
                query = query.Where(s => s.DepartmentId.HasValue && ids.Contains(s.DepartmentId.Value));
            }
            else if (filterModel.DepartmentId != Guid.Empty)
            {
                var departmentId = filterModel.DepartmentId;
                query = query.Where(s => s.DepartmentId == departmentId);
            }
            // Counted after all filters but before paging, so Total covers every matching session,
            // not just this page.
            var total = await query.CountAsync();

            // A null EndDate yields fixed placeholder text for both end fields, and IsTransfer
            // maps true to one literal and false or null to the other.
            var data = await query
                .Select(s => new SessionOutPutModel
                {
                    Id = s.Id,
                    UserName = s.User.Name!,
                    InitialValue = s.InitialValue,
                    StartDate = s.StartDate.ToShortDateString(),
                    StartTime = s.StartDate.ToLongTimeString(),
                    EndDate = s.EndDate.HasValue ? s.EndDate.Value.ToShortDateString() : "لم يتم إنهاء الجلسة",
                    EndTime = s.EndDate.HasValue ? s.EndDate.Value.ToLongTimeString() : "لم يتم إنهاء الجلسة",
                    IsTransfer = s.IsTransfer == true ?"نعم":"لا"
                })
                .Skip(skip)
                .Take(filterModel.PageSize)
                .ToListAsync();

            return new PaginationModel<SessionOutPutModel>
            {
                Data = data!,
                Total = total,
                CurrentPage = filterModel.CurrentPage,
                PageSize = filterModel.PageSize
            };
        }


    }
}
