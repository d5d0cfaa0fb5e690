using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;

namespace IxdaLor.ERP.Application.Contracts.Services
{
    /// <summary>
    /// Ensures a wallet exists for an account in a given currency.
    /// </summary>
    public interface IWalletResolver
    {
        /// <summary>
        /// Returns the existing wallet for the account and currency, or creates one.
        /// </summary>
        Task<Wallet> EnsureWalletAsync(Account account, Currency currency,
                                       CancellationToken cancellationToken = default);

        /// <summary>
        /// Same as EnsureWalletAsync, using the Denar currency.
        /// </summary>
        Task<Wallet> EnsureDenarWalletAsync(Account account, CancellationToken cancellationToken = default);
    }
}
