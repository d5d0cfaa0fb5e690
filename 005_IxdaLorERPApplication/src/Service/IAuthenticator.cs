/*
 * Declares the authentication service: it holds the current UserLogin and a login flag, raises
 * StateChanged, signs in by username and password or by active session id, returns a Claim for API
 * login, logs out, lists users and checks permissions.
 */
using IxdaLor.ERP.Core.Application;
using IxdaLor.ERP.Core.Models.Login;
using IxdaLor.ERP.Core.Shared;
using System.Security.Claims;
using Permission = IxdaLor.ERP.Core.EnumPermission;

namespace IxdaLor.ERP.Application.Service;

public interface IAuthenticator
{
    UserLogin CurrentAccount { get; set; }

    bool IsLoggedIn { get; }

    Response Response { get; }

    /// <summary>
    /// A plain Action with no arguments, so handlers read CurrentAccount or IsLoggedIn themselves.
    /// </summary>
    event Action StateChanged;

	Task<Response<Claim>> LoginApiAsync(string username, string password);

    void Logout();

    Task<bool> GetAccessAsync( ClaimsPrincipal principal );

    Task<Response<OutputModel>> LoginAsync(string username, string password);

    Task<Response<OutputModel>> LoginAsync(Guid activeSessionId);

    Task<Response<IEnumerable<KeyValuePair>>> GetUsersAsync();

    Task<bool> HasPermission(Permission permissionName);

    /// <summary>
    /// Permission check with an extra flag for calls made from a controller, false by default.
    /// </summary>
    Task<bool> IsCorrectAsync(Permission permission, bool fromController = false);
}
