/*
 * Maps the account entity to its table with EF Core's fluent API, using length and type constants
 * from the shared configuration base. Name and number are capped and required, name with type and
 * number are each unique per department, and each account links to a tree node plus optional
 * owning and partner departments. Wallets load through the backing field, and the denar wallet
 * gets no column.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.AccountAndBonod.Account;

public class AccountConfigration: SharedConfigurations, IEntityTypeConfiguration<Core.Entities.AccountingComponent.BonodAccount.Account>
{
    #region Configurations
    public void Configure(EntityTypeBuilder<Core.Entities.AccountingComponent.BonodAccount.Account> builder)
    {
        //name
        builder.Property(a => a.Name).HasMaxLength(MidField);
        // Property returns the same builder for Name, so this adds the not-null rule on top of the
        // length limit set above.
        builder.Property(a => a.Name).IsRequired(true);

        //Number
        builder.Property(a => a.Number).HasMaxLength(255);
        builder.Property(a => a.Number).IsRequired(true);

        //register date
        builder.Property(a => a.RegisterDate).HasColumnType(DateField);

        //Name + type + department should unique
        builder.HasIndex(a => new { a.Name, a.Type, a.DepartmentId }).IsUnique();

        //Number + department should unique
        builder.HasIndex(a => new { a.Number,  a.DepartmentId }).IsUnique();


        //AccountRowVersion
        builder.Property(a => a.RowVersion).IsRowVersion();

        //accountstree
        builder.HasOne<AccountsTree>(a => a.AccountsTree)
           .WithMany(at => at.Accounts)
           .HasForeignKey(a => a.AccountsTreeId);

        // Department and partner department both point at the department table with no inverse
        // collection, so only the foreign key tells the two links apart; Restrict makes deleting a
        // department that accounts still reference fail instead of cascading.
        builder.HasOne<Core.Domains.Departments.Department>(a => a.Department)
            .WithMany()
            .HasForeignKey(a => a.DepartmentId)
            .OnDelete(DeleteBehavior.Restrict)
            .IsRequired(false);

        builder.HasOne<Core.Domains.Departments.Department>(a => a.PartnerDepartment)
            .WithMany()
            .HasForeignKey(a => a.PartnerDepartmentId)
            .OnDelete(DeleteBehavior.Restrict)
            .IsRequired(false);

        // Add unique constraint for DepartmentId and PartnerDepartmentId only when PartnerDepartmentId is not null
        builder.HasIndex(a => new { a.DepartmentId, a.PartnerDepartmentId })
            .IsUnique()
            .HasFilter("[PartnerDepartmentId] IS NOT NULL");

        // Configure navigation for Wallets
        builder.Navigation(a => a.Wallets)
            .UsePropertyAccessMode(PropertyAccessMode.Field);

        // DenarWallet is not mapped
        builder.Ignore(a => a.DenarWallet);




    }
    #endregion
}
