using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Contracts.Services
{
    /// <summary>
    /// Validates whether a transaction may be posted on a given date.
    /// </summary>
    public interface IDateGuard
    {
        /// <summary>Returns null when the date is allowed; otherwise a failure Response.</summary>
        Task<Response?> ValidateAsync(DateTime date);
    }
}
