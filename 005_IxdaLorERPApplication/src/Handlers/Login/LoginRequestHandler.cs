using MediatR;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Requests.Login;
using IxdaLor.ERP.Core.Models.Login;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Login
{
    /// <summary>
    /// Signs a user in by username and password through the authenticator and maps the result into
    /// a LoginResponse.
    /// </summary>
    public class LoginRequestHandler : IRequestHandler<LoginRequest, Response<LoginResponse>>
    {
        private readonly IAuthenticator _authenticator;
        public LoginRequestHandler(IAuthenticator authenticator)
        {
            _authenticator = authenticator;
        }
        public async Task<Response<LoginResponse>> Handle(LoginRequest request, CancellationToken cancellationToken)
        {
            try
            {
                // The request is rewrapped into the contracts LoginRequest, which shares its name
                // with the MediatR request type, so the namespace prefix is required.
                var user = await _authenticator.LoginAsync(new Contracts.LoginRequest(request.Username, request.Password),
                cancellationToken);

                // Token and RefreshToken are always empty strings here; only the user details and
                // permission names are filled.
                return Response.Success(new LoginResponse()
                {
                    Token = string.Empty,
                    RefreshToken = string.Empty,
                    User = new OutputModel()
                    {
                        Id = user.Id,
                        Name = user.Name,
                        DepartmentId = user.DepartmentId,
                        IsMainDepartment = user.IsMainDepartment,
                        PermissionsNames = user.Permissions.ToList()
                    }
                });
            }
            catch (UnauthorizedAccessException ex)
            {
                // A rejected login surfaces as Unauthorized with the exception message, so it
                // stays distinct from unexpected failures.
                return Response.Fail<LoginResponse>(ResponseState.Unauthorized, ex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception becomes UnhandledError instead of propagating, so callers
                // always receive a Response.
                return Response.Fail<LoginResponse>(ResponseState.Unavailable, ex.Message);
            }

        }
    }
}
