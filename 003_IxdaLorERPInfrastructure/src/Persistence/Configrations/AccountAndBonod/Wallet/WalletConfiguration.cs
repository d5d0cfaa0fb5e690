/*
 * Maps wallets as per-currency records of an account: the unique account-and-currency index allows
 * one wallet per currency per account, and both links use Restrict, so an account or currency that
 * still has wallets cannot be deleted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.AccountAndBonod.Wallet;

public class WalletConfiguration : SharedConfigurations, IEntityTypeConfiguration<Core.Entities.AccountingComponent.BonodAccount.Wallet>
{
    #region Configrations
    /// <summary>
    /// WithMany(a =&gt; a.Wallets) is the same relationship that the account configuration reads
    /// through its backing field, so both sides describe one foreign key, not two.
    /// </summary>
    public void Configure(EntityTypeBuilder<Core.Entities.AccountingComponent.BonodAccount.Wallet> builder)
    {
        // Configure Balance property
        builder.Property(w => w.Balance).HasColumnType(DecimalField);


        // Configure index for AccountId and CurrencyId with IU (Unique index)
        builder.HasIndex(w => new { w.AccountId, w.CurrencyId })
            .IsUnique();

        // Configure relationship with Account
        builder.HasOne<Core.Entities.AccountingComponent.BonodAccount.Account>(w => w.Account)
            .WithMany(a => a.Wallets)
            .HasForeignKey(w => w.AccountId)
            .OnDelete(DeleteBehavior.Restrict);

        // Configure relationship with Currency
        builder.HasOne<Currency>(w => w.Currency)
            .WithMany()
            .HasForeignKey(w => w.CurrencyId)
            .OnDelete(DeleteBehavior.Restrict);
    }

    #endregion
}
