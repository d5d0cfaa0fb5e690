/*
 * Finds or creates the wallet for an account and currency, checking wallets the context already
 * tracks, then the database, and otherwise adding a new wallet that the caller must save. The
 * base-currency path looks up the currency once per resolver instance and reuses it.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Infrastructure.Services;

/// <summary>
/// Get-or-creates a Wallet over an Account+Currency pair. A wallet whose currency is the base currency
/// is this account's cash wallet.
/// </summary>
public class WalletResolver : IWalletResolver
{
    private readonly ERPDbContext _context;
    /// <summary>
    /// Set after the first successful lookup, so later calls on this instance skip the currency
    /// query.
    /// </summary>
    private Currency? _denar;

    public WalletResolver(ERPDbContext context)
    {
        _context = context;
    }

    public async Task<Wallet> EnsureWalletAsync(Account account, Currency currency, CancellationToken cancellationToken = default)
    {
        if (account is null) throw new ArgumentNullException(nameof(account));
        if (currency is null) throw new ArgumentNullException(nameof(currency));

        // Local is checked first because a wallet added but not yet saved is missing from the
        // database query, so two calls before saving would add duplicates.
        var wallet = _context.Wallets.Local.FirstOrDefault(w => w.AccountId == account.Id && w.CurrencyId == currency.Id)
                      ?? await _context.Wallets.FirstOrDefaultAsync(w => w.AccountId == account.Id && w.CurrencyId == currency.Id, cancellationToken);
        if (wallet is not null) return wallet;

        wallet = new Wallet(account, currency);
        await _context.Wallets.AddAsync(wallet, cancellationToken);
        return wallet;
    }

    public async Task<Wallet> EnsureDenarWalletAsync(Account account, CancellationToken cancellationToken = default)
    {
        if (account is null) throw new ArgumentNullException(nameof(account));
        // Ordering by IsDeleted puts false first, so a non-deleted currency with this code is
        // chosen over a deleted one.
        _denar ??= await _context.Currencies
            .OrderBy(c => c.IsDeleted)
            .FirstOrDefaultAsync(c => c.Code == Titles.DenarCode, cancellationToken);
        if (_denar is null)
            throw new InvalidOperationException("Denar (base) currency is not seeded — cannot resolve the cash wallet for an AccountDetail.");
        return await EnsureWalletAsync(account, _denar, cancellationToken);
    }
}
