/*
 * Maps Expense with a one-to-one link to Account; the foreign key AccountId is held on Expense.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Expenses;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Expenses
{
    public class ExpenseConfiguration : SharedConfigurations, IEntityTypeConfiguration<Expense>
    {
        public void Configure(EntityTypeBuilder<Expense> builder)
        {
            // Because this is one-to-one, EF Core puts a unique index on AccountId, so each
            // account backs at most one expense.
            builder.HasOne<Account>(c => c.Account)
                .WithOne(e => e.Expenses)
                .HasForeignKey<Expense>(e => e.AccountId);



        }
    }
}
