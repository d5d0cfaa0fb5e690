/*
 * Passes the user-list request straight to the login business and returns its response as is.
 * There is no permission check here.
 */
using MediatR;
using IxdaLor.ERP.Application.IBusiness.Login;
using IxdaLor.ERP.Application.Requests.Login;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Login
{
    public class GetUsersRequestHandler : IRequestHandler<GetUsersRequest, Response<IEnumerable<KeyValuePair>>>
    {
        private readonly ILoginBusiness _loginBusiness;
        public GetUsersRequestHandler(ILoginBusiness loginBusiness)
        {
            _loginBusiness = loginBusiness;
        }
        public async Task<Response<IEnumerable<KeyValuePair>>> Handle(GetUsersRequest request, CancellationToken cancellationToken)
        {
            return await _loginBusiness.GetUsersAsync();
        }
    }
}
