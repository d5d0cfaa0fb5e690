/*
 * Handles sign-in and session management over HTTP: login, token refresh, logout, branch switching
 * and three password flows. Login asks the authenticator to check credentials, then opens a
 * session tied to the caller's IP and user agent. Later calls read the session id back from the
 * caller's "sid" claim through CurrentSessionId, which ties branch switches and password changes
 * to that session. Switching branch and changing password rebuild the user from the current
 * token's claims instead of reloading it, then mint a new access token. The request models at the
 * end are plain bind targets.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.RateLimiting;
using IxdaLor.ERP.Api.Services;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Core.Application;
using IxdaLor.ERP.Core.Models.User;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Auth
{
    [Route("api/[controller]")]
    [ApiController]
    public class AuthController : ApiController
    {
        private readonly IApiAuthenticator _authenticator;
        private readonly ILogger<AuthController> _logger;

        public AuthController(IApiAuthenticator authenticator, ILogger<AuthController> logger)
        {
            _logger = logger;
            _authenticator = authenticator;
        }

        /// <summary>
        /// Login shares the "auth" rate-limit policy with forgot-password and reset-password.
        /// Credential failures surface as UnauthorizedAccessException and return 401 with its
        /// message. Any other exception is logged with the request's trace identifier and returns
        /// 400, and the reply message ends with that same identifier.
        /// </summary>
        [AllowAnonymous]
        [EnableRateLimiting("auth")]
        [HttpPost("login")]
        [ApiExplorerSettings(GroupName = "tajir-v1.0")]
        public async Task<ActionResult<Response<Core.Models.Login.LoginResponse>>> Login([FromBody] LoginRequestModel model)
        {
            try
            {
                // The request-abort token is passed so that a dropped connection can cancel the
                // credential check.
                var user = await _authenticator.LoginAsync(
                    new Application.Requests.Login.LoginRequest(model.Username, model.Password),
                    HttpContext.RequestAborted);

                // The session is opened only after LoginAsync returns a user, and it is given the
                // user's department id and the caller's IP and user agent.
                var session = await _authenticator.StartSessionAsync(
                    user, user.DepartmentId, RequestIp(), RequestUserAgent());

                // MustChangePassword is read from the authenticator, not from the user, so it
                // depends on LoginAsync having just run on that same authenticator.
                var payload = new Core.Models.Login.LoginResponse
                {
                    Token = session.AccessToken,
                    RefreshToken = session.RefreshToken,
                    MustChangePassword = _authenticator.MustChangePassword,
                    User = new Core.Models.Login.OutputModel
                    {
                        Id = user.Id,
                        Name = user.Name,
                        DepartmentId = user.DepartmentId,
                        PermissionsNames = user.Permissions.ToList()
                    }
                };

                return Ok(Core.Shared.Response.Success(payload));
            }
            catch (UnauthorizedAccessException ex)
            {
                var failed = Core.Shared.Response.Fail(ResponseState.Unauthorized, ex.Message);
                return Unauthorized(failed);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "عطب أثناء تسجيل الدخول | مرجع={TraceId}", HttpContext.TraceIdentifier);
                var failed = Core.Shared.Response.Fail(ResponseState.Unavailable,
                    "تعذّر إتمام تسجيل الدخول — راجع مسؤول النظام. رقم المرجع: " + HttpContext.TraceIdentifier);
                return BadRequest(failed);
            }
        }
        /// <summary>
        /// Null when the connection reports no remote address.
        /// </summary>
        private string? RequestIp() => HttpContext.Connection.RemoteIpAddress?.ToString();
        /// <summary>
        /// Gives the User-Agent header's values as a single string, which is empty when the header
        /// is absent.
        /// </summary>
        private string? RequestUserAgent() => Request.Headers.UserAgent.ToString();

        /// <summary>
        /// Refresh has its own "refresh" rate-limit policy. A failed refresh returns 401 with the
        /// authenticator's error. On success the code treats Tokens as non-null, and the reply
        /// carries only the new token pair, with no user block and no MustChangePassword flag.
        /// </summary>
        [AllowAnonymous]
        [EnableRateLimiting("refresh")]
        [HttpPost("refresh")]
        [ApiExplorerSettings(GroupName = "tajir-v1.0")]
        public async Task<ActionResult<Response<Core.Models.Login.LoginResponse>>> Refresh([FromBody] RefreshRequestModel model)
        {
            var result = await _authenticator.RefreshAsync(
                model.RefreshToken, RequestIp(), RequestUserAgent());

            if (!result.Succeeded)
            {
                return Unauthorized(Core.Shared.Response.Fail(ResponseState.Unauthorized, result.Error));
            }

            return Ok(Core.Shared.Response.Success(new Core.Models.Login.LoginResponse
            {
                Token = result.Tokens!.AccessToken,
                RefreshToken = result.Tokens.RefreshToken
            }));
        }

        /// <summary>
        /// The refresh token in the body identifies the session. The reply is the same success
        /// message whenever EndSessionAsync returns without throwing.
        /// </summary>
        [AllowAnonymous]
        [HttpPost("logout")]
        public async Task<ActionResult<Response>> Logout([FromBody] RefreshRequestModel model)
        {
            await _authenticator.EndSessionAsync(model.RefreshToken);
            return Ok(Core.Shared.Response.Success("تم إنهاء الجلسة"));
        }

        /// <summary>
        /// Only callers flagged as main-department may switch, and others get 403 with a Forbidden
        /// response body.
        /// </summary>
        [Authorize]
        [HttpPost("switch-branch")]
        public async Task<ActionResult<Response<Core.Models.Login.LoginResponse>>> SwitchBranch(
            [FromBody] SwitchBranchRequestModel model,
            [FromServices] ICurrentUser currentUser)
        {
            if (!currentUser.IsAuthenticated)
            {
                return Unauthorized(Core.Shared.Response.Fail(ResponseState.Unauthorized, Messages.NotAuthenticated));
            }
            if (!currentUser.IsMainDepartment)
            {
                return StatusCode(StatusCodes.Status403Forbidden,
                    Core.Shared.Response.Fail(ResponseState.Forbidden, Messages.SwitchBranchMainDepartmentOnly));
            }

            // The rebuilt user carries the permissions from the current token's "permission"
            // claims, not freshly loaded ones.
            var permissions = User.FindAll("permission")
                .Select(c => c.Value).ToList();

            var rebuilt = new UserLogin(
                currentUser.Id,
                currentUser.Name,
                permissions,
                currentUser.DepartmentId,
                currentUser.IsMainDepartment);

            var sessionId = CurrentSessionId();

            // When a session id exists, the stored session is moved to the new branch before the
            // token is issued. Without one, the token is still issued, with a null session.
            if (sessionId.HasValue)
            {
                await _authenticator.SwitchSessionBranchAsync(sessionId.Value, model.BranchId);
            }

            var token = await _authenticator.GenerateTokenForBranchAsync(
                rebuilt, model.BranchId, sessionId);

            // The reply has no refresh token, so only the access token changes.
            var payload = new Core.Models.Login.LoginResponse
            {
                Token = token,
                User = new Core.Models.Login.OutputModel
                {
                    Id = currentUser.Id,
                    Name = currentUser.Name,
                    DepartmentId = currentUser.DepartmentId,
                    PermissionsNames = permissions
                }
            };

            return Ok(Core.Shared.Response.Success(payload));
        }

        [AllowAnonymous]
        [EnableRateLimiting("auth")]
        [HttpPost("forgot-password")]
        public async Task<ActionResult<Response>> ForgotPassword(
            [FromBody] ForgotPasswordRequestModel model,
            [FromServices] IPasswordResetService passwordReset,
            CancellationToken ct)
        {
            // The caller's IP goes to the reset service along with the username, and the response
            // is returned with 200 whatever its state.
            var ip = HttpContext.Connection.RemoteIpAddress?.ToString();
            var response = await passwordReset.RequestCodeAsync(model.Username, ip, ct);
            return Ok(response);
        }

        [AllowAnonymous]
        [EnableRateLimiting("auth")]
        [HttpPost("reset-password")]
        public async Task<ActionResult<Response>> ResetPassword(
            [FromBody] ResetPasswordRequestModel model,
            [FromServices] IPasswordResetService passwordReset,
            CancellationToken ct)
        {
            var response = await passwordReset.ResetWithCodeAsync(
                model.Username, model.Code, model.NewPassword, ct);

            // Any response the service marks invalid goes back as 400.
            return response.IsValid ? Ok(response) : BadRequest(response);
        }

        [Authorize]
        [HttpPost("change-password")]
        public async Task<ActionResult<Response<string>>> ChangePassword(
            [FromBody] ChangePasswordRequestModel model,
            [FromServices] UserBusiness userBusiness,
            [FromServices] ICurrentUser currentUser,
            [FromServices] IUnitOfWork unitOfWork)
        {
            var changeModel = new ChangePasswordModel
            {
                Password = model.CurrentPassword,
                NewPassword = model.NewPassword,
                ConfirmNewPassword = model.ConfirmNewPassword,
                Email = model.Email
            };

            // If the response is marked invalid, the action returns 400 before any refresh token
            // is revoked.
            var response = await userBusiness.ChangePasswordAsync(changeModel);
            if (!response.IsValid)
            {
                return BadRequest(response);
            }

            var sessionId = CurrentSessionId();
            // All of the user's refresh tokens are revoked with the reason "password-changed",
            // passing the current session id. The change is committed before a new access token is
            // issued.
            await unitOfWork.RefreshTokens.RevokeAllForUserAsync(
                currentUser.Id, "password-changed", sessionId);
            await unitOfWork.CompleteAsync();

            var permissions = User.FindAll("permission")
                .Select(c => c.Value).ToList();
            // MustChangePassword is set false on the rebuilt user passed to token generation. The
            // token is issued for the branch currently in use and keeps the same session id.
            var rebuilt = new UserLogin(
                currentUser.Id,
                currentUser.Name,
                permissions,
                currentUser.DepartmentId,
                currentUser.IsMainDepartment)
            {
                MustChangePassword = false
            };

            var token = await _authenticator.GenerateTokenForBranchAsync(
                rebuilt, currentUser.CurrentBranchId, sessionId);

            // Unlike login, the payload here is the bare token string, sent with a
            // password-changed message.
            return Ok(Core.Shared.Response.Success(token, Core.Resources.Messages.PasswordChanged));
        }

        [Authorize]
        [HttpPost("admin-reset-password")]
        public async Task<ActionResult<Response<string>>> AdminResetPassword(
            [FromBody] AdminResetPasswordRequestModel model,
            [FromServices] IPasswordResetService passwordReset,
            CancellationToken ct)
        {
            // The service decides whether the caller may reset another user: a Forbidden state
            // maps to 403 and any other invalid state to 400.
            var response = await passwordReset.AdminResetAsync(model.UserId, ct);
            if (response.State == ResponseState.Forbidden)
            {
                return StatusCode(StatusCodes.Status403Forbidden, response);
            }
            return response.IsValid ? Ok(response) : BadRequest(response);
        }
        /// <summary>
        /// Reads the "sid" claim, and both a missing claim and a value that is not a guid give
        /// null.
        /// </summary>
        private Guid? CurrentSessionId()
            => Guid.TryParse(User.FindFirst("sid")?.Value, out var sid)
                ? sid
                : null;
    }

    public class SwitchBranchRequestModel
    {
        public Guid BranchId { get; set; }
    }

    public class RefreshRequestModel
    {
        /// <summary>
        /// Defaults to an empty string, so a body without this field reaches the authenticator as
        /// "" and not as null.
        /// </summary>
        public string RefreshToken { get; set; } = string.Empty;
    }

    public class ForgotPasswordRequestModel
    {
        public string Username { get; set; } = string.Empty;
    }

    public class ResetPasswordRequestModel
    {
        public string Username { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public string NewPassword { get; set; } = string.Empty;
    }

    public class ChangePasswordRequestModel
    {
        public string CurrentPassword { get; set; } = string.Empty;
        public string NewPassword { get; set; } = string.Empty;
        public string ConfirmNewPassword { get; set; } = string.Empty;
        /// <summary>
        /// This is the only optional field, and it is copied as-is into ChangePasswordModel, null
        /// included.
        /// </summary>
        public string? Email { get; set; }
    }

    public class AdminResetPasswordRequestModel
    {
        public Guid UserId { get; set; }
    }

    public class LoginRequestModel
    {
        public string Username { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
    }
}
