/*
 * Forwards a session-id login to the login business, passing only request.SessionId. The business
 * response is returned unchanged.
 */
using MediatR;
using IxdaLor.ERP.Application.IBusiness.Login;
using IxdaLor.ERP.Application.Requests.Login;
using IxdaLor.ERP.Core.Models.Login;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Login
{
    public class LoginBySessionIdRequestHandler : IRequestHandler<LoginBySessionIdRequest, Response<OutputModel>>
    {
        private readonly ILoginBusiness _loginBusiness;
        public LoginBySessionIdRequestHandler(ILoginBusiness loginBusiness)
        {
            _loginBusiness = loginBusiness;
        }

        public async Task<Response<OutputModel>> Handle(LoginBySessionIdRequest request, CancellationToken cancellationToken)
        {
            return await _loginBusiness.LoginBySessionIdAsync(request.SessionId);
        }
    }
}
