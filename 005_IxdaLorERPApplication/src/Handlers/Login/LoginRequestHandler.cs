/*
 * Logs in with a username and password through the authenticator and wraps the user in a
 * LoginResponse. An invalid result is returned as a failure with the authenticator's own state and
 * message.
 */
using MediatR;
using IxdaLor.ERP.Application.Service;
using IxdaLor.ERP.Application.Requests.Login;
using IxdaLor.ERP.Core.Models.Login;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Login
{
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
                var login = await _authenticator.LoginAsync(request.Username, request.Password);
                if (!login.IsValid)
                    return Response.Fail<LoginResponse>(login.State, login.Message);

                // Token and RefreshToken are left as empty strings here, and only the user model
                // comes from the login result.
                return Response.Success(new LoginResponse()
                {
                    Token = string.Empty,
                    RefreshToken = string.Empty,
                    User = login.Model
                });
            }
            catch (UnauthorizedAccessException ex)
            {
                return Response.Fail<LoginResponse>(ResponseState.Unauthorized, ex.Message);
            }
            catch (Exception ex)
            {
                return Response.Fail<LoginResponse>(ResponseState.Unavailable, ex.Message);
            }

        }
    }
}
