/*
 * Maps account detail rows to SQL Server. Each row holds debit, credit and balance amounts in
 * local and foreign currency, and the server fills the date and year when an insert leaves them
 * out. Indexes serve lookups by account, date, operation, wallet and department. Each row links to
 * an account, an optional wallet, an optional user and a department, and the wallet and department
 * links use Restrict.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.AccountAndBonod.AccountDetail;

public class AccountDetailConfigration: SharedConfigurations, IEntityTypeConfiguration<Core.Entities.AccountingComponent.BonodAccount.AccountDetail>
{
    #region Configurations

    public void Configure(EntityTypeBuilder<Core.Entities.AccountingComponent.BonodAccount.AccountDetail> builder)
    {
        // Configurations for Creditor, Debtor, Balance, ForeignExchange
        builder.Property(a => a.Creditor).HasColumnType(DecimalField);
        builder.Property(a => a.Debtor).HasColumnType(DecimalField);
        builder.Property(a => a.Balance).HasColumnType(DecimalField);

        // The foreign-currency amounts and the exchange rate use the same decimal column type as
        // the local amounts, so both sides keep equal precision.
        builder.Property(a => a.ForeignDebtor).HasColumnType(DecimalField);
        builder.Property(a => a.ForeignCreditor).HasColumnType(DecimalField);
        builder.Property(a => a.ExchangeRate).HasColumnType(DecimalField);
        builder.Property(a => a.ForeignBalance).HasColumnType(DecimalField);

        // Date with GETDATE()
        builder.Property(a => a.Date)
            .HasDefaultValueSql("GETDATE()");

        // Year defaults to the current year
        builder.Property(a => a.Year)
            .HasDefaultValueSql("DATEPART(YEAR, GETDATE())");

        // Note with MaxLength(500)
        builder.Property(a => a.Note)
            .HasMaxLength(FiveHundred);


        // UserId is optional (nullable)

        builder.Property(a => a.UserId).IsRequired(false);

        // Index for Date, OperationNumber, and OperationType
        builder.HasIndex(a => new { a.Date, a.OperationNumber, a.OperationType });
        // Indexes that lead with AccountId serve per-account queries filtered or ordered by date
        // or operation date, while the standalone operation-date index covers date-only queries
        // across all accounts.
        builder.HasIndex(a => new { a.AccountId, a.Date });
        builder.HasIndex(a => a.OperationDate);
        builder.HasIndex(a => new { a.AccountId, a.OperationDate });


        //with account
        builder.HasOne<Core.Entities.AccountingComponent.BonodAccount.Account>(ad => ad.Account)
            .WithMany(a => a.AccountDetails)
            .HasForeignKey(ad => ad.AccountId);
        //with wallet
        builder.HasOne<Core.Entities.AccountingComponent.BonodAccount.Wallet>(ad => ad.Wallet)
            .WithMany(w => w.AccountDetails)
            .HasForeignKey(ad => ad.WalletId)
            .IsRequired(false)
            .OnDelete(DeleteBehavior.Restrict);
        // WalletId is nullable, so rows posted without a wallet all share the null key in this
        // non-unique index.
        builder.HasIndex(ad => ad.WalletId);

        //with user
        builder.HasOne<Core.Entities.User>(ad => ad.User)
          .WithMany(a => a.AccountDetails)
          .HasForeignKey(ad => ad.UserId);

        // There is no inverse collection on Department, and Restrict stops a department that still
        // has detail rows from being deleted.
        builder.HasOne<Core.Domains.Departments.Department>(ad => ad.Department)
           .WithMany()
           .HasForeignKey(ad => ad.DepartmentId)
           .OnDelete(DeleteBehavior.Restrict);
        builder.HasIndex(ad => ad.DepartmentId);



    }
    #endregion
}
