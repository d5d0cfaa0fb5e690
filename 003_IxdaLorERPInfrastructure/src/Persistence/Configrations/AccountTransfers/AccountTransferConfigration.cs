/*
 * Maps account transfers, each moving a value from a debit account to a credit account, optionally
 * between specific wallets, recorded by a user in a department. The creation time comes from the
 * server clock on insert, the number is unique within a department, and every link uses Restrict
 * with no inverse collection, so referenced accounts, wallets, users and departments cannot be
 * deleted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.AccountTransfers;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.AccountTransfers;

public class AccountTransferConfigration: SharedConfigurations, IEntityTypeConfiguration<AccountTransfer>
{
    #region Configurations
    /// <summary>
    /// With ValueGeneratedOnAdd and the GETDATE default, EF Core lets the database fill CreatedAt
    /// when a new row is inserted and reads the value back after saving.
    /// </summary>
    public void Configure(EntityTypeBuilder<AccountTransfer> builder)
    {
        //created at
        builder.Property(t => t.CreatedAt)
            .HasColumnType(DateTimeField)
            .HasDefaultValueSql("GETDATE()")
            .ValueGeneratedOnAdd();


        // Value uses the same decimal column type as the account detail and wallet amounts, so
        // transferred sums keep the same precision as those columns.
        builder.Property(t => t.Value)
            .HasColumnType(DecimalField);

        //note
        builder.Property(t => t.Note)
             .HasMaxLength(FiveHundred);


        //number+department should be unique
        builder.HasIndex(t => new { t.Number, t.DepartmentId })
            .IsUnique();

        //debit account
        builder.HasOne<Account>(t => t.DebitAccount)
            .WithMany()
            .HasForeignKey(t => t.DebitAccountId)
            .OnDelete(DeleteBehavior.Restrict);

        //credit account
        builder.HasOne<Account>(t => t.CreditAccount)
            .WithMany()
            .HasForeignKey(t => t.CreditAccountId)
            .OnDelete(DeleteBehavior.Restrict);

        //user
        builder.HasOne < Core.Entities.User> (t => t.User)
            .WithMany()
            .HasForeignKey(t => t.UserId)
            .OnDelete(DeleteBehavior.Restrict);

        //department
        builder.HasOne<Core.Domains.Departments.Department>(t => t.Department)
            .WithMany()
            .HasForeignKey(t => t.DepartmentId)
            .OnDelete(DeleteBehavior.Restrict);
        builder.HasIndex(t => t.DepartmentId);


        //DebitWallet relationship with Restrict delete behavior
        builder.HasOne<Wallet>(at => at.DebitWallet)
            .WithMany()
            .HasForeignKey(at => at.DebitWalletId)
            .OnDelete(DeleteBehavior.Restrict)
            .IsRequired(false); // Optional relationship for DebitWallet

        // CreditWallet relationship with Restrict delete behavior
        builder.HasOne<Wallet>(at => at.CreditWallet)
            .WithMany()
            .HasForeignKey(at => at.CreditWalletId)
            .OnDelete(DeleteBehavior.Restrict)
            .IsRequired(false); // Optional relationship for CreditWallet

        // Both wallet foreign keys are optional, so these indexes also hold rows whose wallet key
        // is null.
        builder.HasIndex(t => t.DebitWalletId);
        builder.HasIndex(t => t.CreditWalletId);


    }
    #endregion

}
