using IxdaLor.ERP.Application.Requests.Login;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Abstractions;

namespace IxdaLor.ERP.Wpf.Service
{
    /// <summary>The desktop sign-in: the application's authenticator plus the session kept in the user settings.</summary>
    public interface IDesktopAuthenticator : IxdaLor.ERP.Application.Service.IAuthenticator
    {
        IUserLogin CurrentUser { get; }

        bool IsAuthenticated { get; }

        Task<IUserLogin> LoginAsync(LoginRequest request, CancellationToken ct);

        void SaveToSettings(IUserLogin user);

        void ClearSettings();

        Task LogoutAsync();

        Task<bool> HasPermissionAsync(EnumPermission permission);
    }
}
