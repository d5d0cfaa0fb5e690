/*
 * Lists users as key-value pairs and logs in either with an input model or with an existing
 * session id.
 */
using IxdaLor.ERP.Core.Models.Login;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.IBusiness.Login
{
    public interface ILoginBusiness
    {
        Task<Response<IEnumerable<KeyValuePair>>> GetUsersAsync();
        Task<Response<OutputModel>> LoginAsync(InputModel model);
        Task<Response<OutputModel>> LoginBySessionIdAsync(Guid sessionId);
    }
}
