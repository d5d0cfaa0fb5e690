/*
 * Extends the generic user repository with login, lookup, search, numbering and uniqueness
 * queries. LoginAsync returns the User entity, and its signature is non-nullable. The session and
 * login-data methods return the Login namespace OutputModel. FindByNameAsync and FindSelfAsync
 * return a nullable User.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Login;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.IRepositories
{
    public interface IUserRepository : IRepository<User>
    {
        Task<User> LoginAsync(InputModel model);
        Task<IEnumerable<TResult>> SearchAsync<TResult>(Expression<Func<User, TResult>> target, Expression<Func<User, bool>> predicate);
        Task<User?> FindByNameAsync(string name);
        /// <summary>
        /// Bypasses the default UI-branch tenant filter so a super-admin viewing a
        /// branch can load their own user record (needed when impersonating).
        /// </summary>
        Task<User?> FindSelfAsync(Guid id);
        Task<OutputModel> LoginBySessionIdAsync(Guid sessionId);
        Task<OutputModel> GetLoginDataAsync(Guid userId);
        Task<OutputModel> GetSessionLoginDataAsync(Guid userId);
        Task<int> GetMaxNumberAsync();
        Task<bool> IsExistAsync(string name);
        Task<bool> IsExistAsync(Guid id, string name);
        Task<bool> IsExistAsync(int number);
        Task<bool> IsExistAsync(Guid id, int number);
        /// <summary>
        /// Returns the project's Shared.KeyValuePair, written fully qualified so it is not confused
        /// with the System.Collections.Generic struct of the same name imported above.
        /// </summary>
        Task<IEnumerable<IxdaLor.ERP.Core.Shared.KeyValuePair>> GetUsersAsync(Guid id);
        Task<IEnumerable<IxdaLor.ERP.Core.Shared.KeyValuePair>> SearchAsync(string searchName);

    }
}
