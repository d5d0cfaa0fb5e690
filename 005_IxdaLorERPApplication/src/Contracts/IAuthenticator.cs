using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Abstractions;

namespace IxdaLor.ERP.Application.Contracts {
    /// <summary>
    /// مصادقة المستخدم: تسجيل الدخول والخروج وفحص الصلاحيات.
    /// </summary>
    public interface IAuthenticator {
        /// <summary>
        /// HasPermissionAsync checks only the current user, so permission checks depend on a
        /// completed login.
        /// </summary>
        IUserLogin CurrentUser { get; }

        /// <summary>تسجيل الدخول. يرجع المستخدم الذي سجّل الدخول.</summary>
        Task<IUserLogin> LoginAsync(LoginRequest request, CancellationToken ct);

        /// <summary>تسجيل الخروج</summary>
        Task LogoutAsync();

        /// <summary>فحص صلاحية المستخدم الحالي</summary>
        Task<bool> HasPermissionAsync(EnumPermission permission);
    }
}
