using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Contracts.Services
{
    /// <summary>
    /// Owns the user-password-reset flow: request a code, verify it, update the password.
    /// </summary>
    public interface IPasswordResetService
    {
        /// <summary>
        /// Requests a reset code for the given user.
        /// </summary>
        Task<Response> RequestCodeAsync(string username, string? requestIp, CancellationToken ct = default);

        /// <summary>
        /// Validates username + code and sets the new password.
        /// </summary>
        Task<Response> ResetWithCodeAsync(string username, string code, string newPassword,
                                          CancellationToken ct = default);

        /// <summary>
        /// Generates a reset code for the given user on behalf of an administrator.
        /// </summary>
        Task<Response<string>> AdminResetAsync(Guid userId, CancellationToken ct = default);
    }
}
