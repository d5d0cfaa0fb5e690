/*
 * Returns the tokens and the user after login; the strings start empty and User starts non-null,
 * so none is null by default.
 */
namespace IxdaLor.ERP.Core.Models.Login;

public class LoginResponse
{
    public string Token { get; set; } = string.Empty;
    public string RefreshToken { get; set; } = string.Empty;
    public OutputModel User { get; set; } = new OutputModel();
    public bool MustChangePassword { get; set; }
}
