/*
 * MediatR request pairing a username and a password, answered with a Response of LoginResponse.
 */
using MediatR;

using IxdaLor.ERP.Core.Models.Login;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.Login;
public record LoginRequest : IRequest<Response<LoginResponse>>
{
    public string Username { get; set; }
    public string Password { get; set; }

    /// <summary>
    /// Stores both arguments exactly as given, with no trimming or null checks.
    /// </summary>
    public LoginRequest(string username, string password)
    {
        Username = username;
        Password = password;
    }
}
