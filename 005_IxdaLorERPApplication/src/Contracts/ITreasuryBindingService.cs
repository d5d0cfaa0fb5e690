namespace IxdaLor.ERP.Application.Contracts
{
    /// <summary>
    /// Per-device binding check for Treasury (cashbox) logins.
    /// </summary>
    public interface ITreasuryBindingService
    {
        /// <summary>
        /// Verifies the caller against the binding stored for the treasury, or binds it when none is stored yet.
        /// </summary>
        Task<TreasuryBindingResult> VerifyOrBindAsync(Guid treasuryId, Guid? userId, CancellationToken ct = default);

        /// <summary>
        /// Forcibly clears and re-stamps the binding.
        /// </summary>
        Task ForceRebindAsync(Guid treasuryId, Guid? userId, CancellationToken ct = default);
    }
}
