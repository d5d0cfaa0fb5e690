using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Models.Login;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

/// <summary>
/// Class UserRepository.
/// Implements the <see cref="Repository{User}" />
/// Implements the <see cref="IUserRepository" />
/// </summary>
public class UserRepository : Repository<User>, IUserRepository
{
    // Use the singleton implementation for password hashing / verification
    private static readonly IPasswordHasherService PasswordHasher = new PasswordHasherService();
    /// <summary>
    /// The same context is passed to the base, so queries here and in the base share one tracking
    /// scope.
    /// </summary>
    private readonly ERPDbContext _context;

    public UserRepository(ERPDbContext context) : base(context)
    {
        _context = context;
    }

    /// <summary>
    /// Without includeRelated the base lookup is used and Group, permissions and Department stay
    /// unloaded.
    /// </summary>
    public override async Task<User> FindAsync(Guid id, bool includeRelated = false)
    {
        if(!includeRelated)
        {
            return await base.FindAsync(id, false);
        }

        return await _context.Users
                                .Include(u => u.Group)
                                .ThenInclude(g => g.Permissions)
                                .ThenInclude(gp => gp.Permission)
                                .Include(u => u.Department)
                                .Where(u => u.Id == id)
                                .FirstOrDefaultAsync();
    }

    /// <summary>
    /// البحث عن سجلات أي نوع أو سجلات
    /// </summary>
    /// <typeparam name="TResult">النوع</typeparam>
    /// <param name="target">النوع الهدف</param>
    /// <param name="predicate">شروط البحث</param>
    /// <returns>سجلات</returns>
    public async Task<IEnumerable<TResult>> SearchAsync<TResult>(Expression<Func<User, TResult>> target,
                                                               Expression<Func<User, bool>> predicate)
    {
        return await _context.Users
                                .Where(predicate)
                                .Select(target)
                                .ToListAsync();
    }

    /// <summary>
    /// Searches the asynchronous.
    /// </summary>
    /// <param name="searchName">Name of the search.</param>
    /// <returns>Task&lt;IEnumerable&lt;KeyValuePair&gt;&gt;.</returns>
    public async Task<IEnumerable<KeyValuePair>> SearchAsync(string searchName)
    {
        // Query filters are bypassed and only IsDelete is checked, so this sees users a global
        // filter would hide.
        var result = _context.Users
                                 .AsNoTracking()
                                 .IgnoreQueryFilters()
                                 .Where(c => !c.IsDelete)
                                 .OrderBy(p => p.Name)
                                 .AsQueryable(); // Convert IOrderedQueryable to IQueryable

        // A blank search returns all non-deleted users, sorted by name.
        if(!string.IsNullOrWhiteSpace(searchName))
        {
            // Both sides are lowered for a case-insensitive substring match.
            result = result.Where(c => c.Name.ToLower().Contains(searchName.ToLower()));
        }

        return await result
                            .Select(c => new KeyValuePair
                            {
                                Key = c.Id,
                                Value = c.Name
                            })
                            .ToListAsync();
    }

    /// <summary>
    /// تسجيل الدخول
    /// </summary>
    /// <param name="model">البيانات</param>
    /// <returns>المستخدم</returns>
    public async Task<User> LoginAsync(InputModel model)
    {
        // normalize inputs for a comparison independent of case/surrounding whitespace
        string name = (model.Name ?? string.Empty).Trim().ToLower();

        // Fetch candidate users with the related data needed for login
        var users = await _context.Users
                                        .Include(u => u.Group).ThenInclude(g => g.Permissions).ThenInclude(gp => gp.Permission)
                                        .Include(u => u.Department)
                                        .IgnoreQueryFilters()
                                        .Where(u => u.Name.Trim().ToLower() == name && !u.IsDelete)
                                        .ToListAsync();

        // Verify the password using the password hasher service
        return users.FirstOrDefault(u => PasswordHasher.Verify(u.Password, model.Password?.Trim()));

    }

    /// <summary>
    /// البحث عن مستخدم بالاسم
    /// </summary>
    /// <param name="name">الاسم</param>
    /// <returns>المستخدم</returns>
    public async Task<User> FindByNameAsync(string name)
    {
        // Case-insensitive exact match on name; several users may differ only by case, and then
        // only the first found is returned.
        return await _context.Users
                                    .IgnoreQueryFilters()
                                    .FirstOrDefaultAsync(u => u.Name.ToLower() == name.ToLower() && !u.IsDelete);
    }

    public async Task<User> FindSelfAsync(Guid id)
    {
        // Deleted users are excluded even though query filters are ignored.
        return await _context.Users
                                    .IgnoreQueryFilters()
                                    .FirstOrDefaultAsync(u => u.Id == id && !u.IsDelete);
    }

    public async Task<OutputModel> LoginBySessionIdAsync(Guid sessionId)
    {
        // Only the session id is checked; the user's IsDelete flag is not tested here.
        return await _context.Sessions
                                .IgnoreQueryFilters()
                                .Where(s => s.Id == sessionId)
                                .Select(s => new OutputModel
                                {
                                    Id               = s.UserId,
                                    Name             = s.User.Name,
                                    PermissionsNames = s.User.Group.Permissions.Select(p => p.Permission.Name).ToList(),
                                    DepartmentId     = s.User.DepartmentId,
                                    IsMainDepartment = s.User.Department != null && s.User.Department.IsMain,
                                }).FirstOrDefaultAsync();
    }

    /// <summary>
    /// Gets data related to user login
    /// </summary>
    /// <param name="userId">User Id</param>
    /// <returns>Model</returns>
    public async Task<OutputModel> GetLoginDataAsync(Guid userId)
    {
        // This keeps the global query filters, unlike the session variant below, so a filtered-out
        // user returns null.
        return await _context.Users
                                .Where(u => u.Id == userId && !u.IsDelete)
                                .Select(u => new OutputModel
                                {
                                    Id               = u.Id,
                                    Name             = u.Name,
                                    PermissionsNames = u.Group.Permissions.Select(p => p.Permission.Name).ToList(),
                                    DepartmentId     = u.DepartmentId,
                                    IsMainDepartment = u.Department != null && u.Department.IsMain,
                                }).FirstOrDefaultAsync();

    }

    /// <summary>
    /// Session'a ait Login Data
    /// </summary>
    /// <param name="userId">User ID</param>
    /// <returns>Model</returns>
    public async Task<OutputModel> GetSessionLoginDataAsync(Guid userId)
    {
        // Same projection as the login data plus MustChangePassword, but bypassing query filters.
        return await _context.Users
                                .IgnoreQueryFilters()
                                .Where(u => u.Id == userId && !u.IsDelete)
                                .Select(u => new OutputModel
                                {
                                    Id                   = u.Id,
                                    Name                 = u.Name,
                                    PermissionsNames     = u.Group.Permissions.Select(p => p.Permission.Name).ToList(),
                                    DepartmentId         = u.DepartmentId,
                                    IsMainDepartment     = u.Department != null && u.Department.IsMain,
                                    MustChangePassword   = u.MustChangePassword,
                                }).FirstOrDefaultAsync();

    }

    /// <summary>
    /// اخر رقم
    /// </summary>
    /// <returns>رقم</returns>
    public async Task<int> GetMaxNumberAsync()
    {
        // Returns the next number, not the current max; with no users Max yields null and the
        // result is 1.
        return (await _context.Users.MaxAsync(u => (int?)u.Number) ?? 0) + 1;
    }

    /// <summary>
    /// جلب المستخدمون
    /// </summary>
    /// <param name="id">المعرف</param>
    /// <returns>مجموعة</returns>
    public async Task<IEnumerable<KeyValuePair>> GetUsersAsync(Guid id)
    {
        // Passing an unknown id, or a user with no group, leaves group null.
        var group = await _context.Users.Where(u => u.Id == id)
                                        .Select(u => u.Group)
                                        .FirstOrDefaultAsync();

        // Members of the group with this exact name see every non-deleted user; anyone else sees
        // only themselves.
        if(group?.Name == "مجموعة النظام")
        {
            // The query is returned without running it, so it runs when enumerated, while the
            // context is still alive.
            return _context.Users
                            .AsNoTracking()
                            .Where(u => !u.IsDelete)
                            .Select(u => new KeyValuePair
                            {
                                Key   = u.Id,
                                Value = u.Name,
                            });
        }

        return _context.Users
                         .AsNoTracking()
                         .Where(u => !u.IsDelete)
                         .Where(u => u.Id == id)
                         .Select(u => new KeyValuePair
                         {
                             Key   = u.Id,
                             Value = u.Name,
                         });
    }


    /// <summary>
    /// Determines whether the specified user name is exist.
    /// </summary>
    /// <param name="name">The user name.</param>
    /// <returns>Task&lt;System.Boolean&gt;.</returns>
    public async Task<bool> IsExistAsync(string name)
    {
        // Deleted users are checked too, through the default query filters, so a matching name can
        // report taken.
        return await _context.Users
                               .AnyAsync(u => u.Name.ToLower() == name.ToLower());
    }

    /// <summary>
    /// Determines whether the specified user name is exist.
    /// </summary>
    /// <param name="id">The key.</param>
    /// <param name="name">The user name.</param>
    /// <returns>Task&lt;System.Boolean&gt;.</returns>
    public async Task<bool> IsExistAsync(Guid id, string name)
    {
        // The record being edited is excluded so renaming to its own name is not a clash.
        return await _context.Users
                                 .AnyAsync(u => u.Name.ToLower() == name.ToLower() && u.Id != id);
    }


    /// <summary>
    /// Determines whether the specified u number is exist.
    /// </summary>
    /// <param name="number">The u number.</param>
    /// <returns>Task&lt;System.Boolean&gt;.</returns>
    public async Task<bool> IsExistAsync(int number)
    {
        return await _context.Users
                                .AnyAsync(u => u.Number == number);
    }

    /// <summary>
    /// Determines whether the specified key is exist.
    /// </summary>
    /// <param name="id">The key.</param>
    /// <param name="number">The u number.</param>
    /// <returns>Task&lt;System.Boolean&gt;.</returns>
    public async Task<bool> IsExistAsync(Guid id, int number)
    {
        // Excludes the record being edited, as with the name check.
        return await _context.Users
                               .AnyAsync(u => u.Id != id && u.Number == number);
    }
}
