using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Models.Payments;

namespace IxdaLor.ERP.Application.Contracts.Services
{
    /// <summary>
    /// Abstraction over the Moamalat payment gateway API.
    /// </summary>
    public interface IMoamalatGateway
    {
        /// <summary>True when the gateway is configured.</summary>
        bool IsConfigured { get; }

        /// <summary>Builds the payment intent for the given amount and merchant reference.</summary>
        MoamalatIntentModel CreateIntent(decimal amount, string merchantReference);

        /// <summary>Gets the payment status for the given merchant reference.</summary>
        Task<MoamalatStatusModel> GetStatusAsync(string merchantReference, CancellationToken cancellationToken = default);
    }
}
