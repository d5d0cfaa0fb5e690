/*
 * Tracks the signed-in user and decides whether calls are allowed. Credential and session-id
 * logins go through MediatR requests. On success the returned user becomes CurrentAccount and is
 * saved to the session store, and the API login also returns a claim holding the serialized
 * permission names. The GetAccessAsync overloads instead rebuild CurrentAccount from the user
 * repository, taking permission names from the user's group. Every assignment to CurrentAccount,
 * logout included, raises StateChanged, and permission checks read whichever account was set last.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Helpers;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Requests;
using IxdaLor.ERP.Application.Requests.Login;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Application;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Login;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;
using System.Security.Claims;
using LinqKit;

namespace IxdaLor.ERP.Application.Service
{
    public class Authenticator : IAuthenticator
    {
        private readonly IMediator _mediator;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ISessionStore _sessionStore;
        /// <summary>
        /// Backing field for CurrentAccount; writing it directly skips the StateChanged
        /// notification.
        /// </summary>
        public UserLogin _currentAccount;

        public Authenticator(IMediator mediator, IUnitOfWork unitOfWork, UserLogin userLogin, ISessionStore sessionStore)
        {
            _mediator = mediator;
            _unitOfWork = unitOfWork;
            _sessionStore = sessionStore;
            // Goes through the property setter, but no handler can be subscribed yet, so nothing
            // is notified here.
            CurrentAccount = userLogin;
        }


        public UserLogin CurrentAccount
        {
            get => _currentAccount;
            set
            {
                _currentAccount = value;
                // Raised after the field is set, so handlers see the new account; the
                // null-conditional call does nothing when nobody subscribed.
                StateChanged?.Invoke();
            }
        }

        /// <summary>
        /// False before any successful login or access call and after Logout.
        /// </summary>
        public bool IsLoggedIn => CurrentAccount != null;

        public event Action StateChanged;

        public async Task<Response<OutputModel>> LoginAsync(string username, string password)
        {
            var request = new LoginRequest(username, password);
            var response = await _mediator.Send(request);

            // A failed request leaves the previous CurrentAccount and the session store untouched.
            if (!response.IsValid)
            {
                return Response.Fail(ResponseState.Unacceptable, Messages.LoginFail);
            }
            // ToList copies the permission names into a new list owned by the account.
            CurrentAccount = new UserLogin(response.Model.User.Id, response.Model.User.Name, response.Model.User.PermissionsNames.ToList(), response.Model.User.DepartmentId, response.Model.User.IsMainDepartment);
            // Runs after the property is set, so the store receives the account just built.
            _sessionStore.Save(CurrentAccount);
            GetAdminClaims(response.Model.User.PermissionsNames);
            return Response.Success(response.Model.User);
        }

        public async Task<Response<OutputModel>> LoginAsync(Guid activeSessionId)
        {
            var request = new LoginBySessionIdRequest(activeSessionId);
            var response = await _mediator.Send(request);

            if (!response.IsValid)
            {
                return Response.Fail(ResponseState.Unacceptable, Messages.LoginFail);
            }
            CurrentAccount = new UserLogin(response.Model.Id, response.Model.Name, response.Model.PermissionsNames.ToList(), response.Model.DepartmentId, response.Model.IsMainDepartment);
            _sessionStore.Save(CurrentAccount);
            GetAdminClaims(response.Model.PermissionsNames);
            // Returns the handler's response as it is, whereas the credential login wraps only the
            // user model.
            return response;
        }

        public async Task<Response<Claim>> LoginApiAsync(string username, string password)
        {
            var request = new LoginRequest(username, password);
            var response = await _mediator.Send(request);

            if (!response.IsValid)
            {
                return Response.Fail(ResponseState.Unacceptable, Messages.LoginFail);
            }
            CurrentAccount = new UserLogin(response.Model.User.Id, response.Model.User.Name, response.Model.User.PermissionsNames.ToList(), response.Model.User.DepartmentId, response.Model.User.IsMainDepartment);
            _sessionStore.Save(CurrentAccount);

            // The claim type is "Permissions" and its value is the permission names as serialized
            // by ClaimHelper.
            return Response.Success(GetAdminClaims(response.Model.User.PermissionsNames));
        }

        private Claim GetAdminClaims(List<string> permissionsNames)
        {
            return new Claim("Permissions", ClaimHelper.SerializePermissions(permissionsNames));
        }

        /// <summary>
        /// The users offered on the login screen, as the login request handler lists them.
        /// </summary>
        public async Task<Response<IEnumerable<KeyValuePair>>> GetUsersAsync()
        {
            return await _mediator.Send(new GetUsersRequest());
        }

        public void Logout()
        {
            // Raises StateChanged with a null account; the session store is not called here.
            CurrentAccount = null;
        }

        public async Task<bool> HasPermission(EnumPermission permissionName)
        {
            await Task.CompletedTask;
            var strPermission = permissionName.ToString();
            // Matches the enum member's name exactly and case-sensitively against the stored
            // names, and yields false when no account is set.
            return CurrentAccount?.Permissions.Any(p => p == strPermission) ?? false;
        }
        public Response Response { get; protected set; }

        public Task<bool> IsCorrectAsync(EnumPermission permission, bool fromController = false)
        {
            
            // Calls not marked as coming from a controller pass without any check.
            if (!fromController) return Task.FromResult(true);                       
               
            if (CurrentAccount is null || !CurrentAccount.HasPermission(permission))
            {
                // Leaves the failure in Response for the caller: Unauthorized when nobody is
                // logged in, Forbidden when the account lacks the permission.
                Response = Response.Fail(CurrentAccount is null ? ResponseState.Unauthorized : ResponseState.Forbidden);
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }

        public async Task<bool> GetAccessAsync(ClaimsPrincipal principal)
        {
            if (!principal.Identity.IsAuthenticated)
            {                
                return false;
            }

			// Prefers a UserId claim. Otherwise it takes the first claim of the alternate id type,
			// and that fallback expects at least one such claim to exist.
			var userIdString = principal.FindFirst("UserId")?.Value;
            if (string.IsNullOrEmpty(userIdString))
            {
                userIdString = principal.Claims.Where(p => p.Type == "http://schemas.xmlsoap.org/ws/2022/10/identity/claims/Id").ToList()[0].Value;
            }

			// Guid.Parse throws FormatException when the id text is not a GUID.
			var userEntity = await _unitOfWork.Users.FindAsync(Guid.Parse(userIdString), true);
  
            if(userEntity is null)
            {
				throw new Exception("User deleted");
			}

            // Permissions come from the user's group; the main-department flag becomes false when
            // Department is null.
            CurrentAccount = new UserLogin(userEntity.Id, userEntity.Name, GetClaimsSeperated(userEntity.Group.Permissions), userEntity.DepartmentId, userEntity.Department?.IsMain ?? false);

            return true;
        }

		public async Task<bool> GetAccessAsync(string userId)
		{
			// Unlike the principal overload, this one makes no authentication check and parses the
			// given id directly.
			var user = await _unitOfWork.Users.FindAsync(Guid.Parse(userId.ToString()), false);
			if (user is null)
            {
                throw new Exception("User deleted");
            }
			var permissions = GetClaimsSeperated(user.Group.Permissions);

			CurrentAccount = new UserLogin(user.Id, user.Name, permissions, user.DepartmentId, user.Department?.IsMain ?? false);    
			return true;
		}

		private List<string> GetClaimsSeperated(ICollection<GroupPermission> permissions)
        {
            
            // Projects each group permission to its permission's name, keeping order and
            // duplicates.
            return permissions.Select(d => d.Permission.Name).ToList();
        }

        private List<string> GetClaimsSeperated(Claim claim)
        {
            List<string> permissions = new();
            // Turns each deserialized permission back into its string form.
            permissions.AddRange(ClaimHelper.DeserializePermissions(claim).Select(t => t.ToString()));
            return permissions;
        }
        private Claim GetAdminClaims(string controllerName)
        {   
            // Uses the controller name as the claim type and reads CurrentAccount, so an account
            // must be set before this runs.
            return new Claim(controllerName, ClaimHelper.SerializePermissions(CurrentAccount.Permissions));
        }        

    }
}
