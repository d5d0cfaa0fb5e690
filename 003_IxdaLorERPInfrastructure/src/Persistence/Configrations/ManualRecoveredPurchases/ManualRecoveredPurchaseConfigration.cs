/*
 * Maps manual recovered purchases. Money and date columns use the shared column types, and
 * CreatedAt gets a database default. The references to accounts, inventory, user, department and
 * wallet are set so a referenced row can't be deleted while a purchase points to it. The payment
 * account and the wallet may be left empty.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ManualRecoveredPurchases;

public class ManualRecoveredPurchaseConfigration : SharedConfigurations, IEntityTypeConfiguration<Core.Entities.ManualRecoveredPurchases.ManualRecoveredPurchase>
{
	public void Configure(EntityTypeBuilder<Core.Entities.ManualRecoveredPurchases.ManualRecoveredPurchase> builder)
	{
		// If the property is left at its default value, the database fills it from GETDATE() on
		// insert, and EF Core reads the generated value back.
		builder.Property(m => m.CreatedAt)
			.HasColumnType(DateTimeField)
			.HasDefaultValueSql("GETDATE()")
			.ValueGeneratedOnAdd();
		builder.Property(m => m.Total)
			.HasColumnType(DecimalField);
		builder.Property(m => m.PaidValue)
			.HasColumnType(DecimalField);
		builder.Property(m => m.PaymentAccountId)
			.IsRequired(false);
		builder.Property(m => m.Date)
			.HasColumnType(DateTimeField);

		// Numbers are unique per department: number 7 may exist in departments 1 and 2, but a
		// second number 7 in department 1 fails on insert.
		builder.HasIndex(m => new { m.Number, m.DepartmentId }).IsUnique();
		builder.HasIndex(m => m.Date);

		builder.HasOne<Account>(m => m.TargetAccount)
			.WithMany()
			.HasForeignKey(m => m.TargetAccountId)
			.OnDelete(DeleteBehavior.Restrict);

		builder.HasOne<Account>(m => m.PaymentAccount)
			.WithMany()
			.HasForeignKey(m => m.PaymentAccountId)
			.OnDelete(DeleteBehavior.NoAction)
			.IsRequired(false);

		builder.HasOne(m => m.Inventory)
			.WithMany()
			.HasForeignKey(m => m.InventoryId)
			.OnDelete(DeleteBehavior.Restrict);

		builder.HasOne(m => m.User)
			.WithMany()
			.HasForeignKey(m => m.UserId)
			.OnDelete(DeleteBehavior.Restrict);

		builder.HasOne(m => m.Department)
			.WithMany()
			.HasForeignKey(m => m.DepartmentId)
			.OnDelete(DeleteBehavior.Restrict);

		// PaymentWallet
		builder.HasOne(m => m.PaymentWallet)
			.WithMany()
			.HasForeignKey(m => m.PaymentWalletId)
			.OnDelete(DeleteBehavior.Restrict)
			.IsRequired(false);
		builder.HasIndex(m => m.PaymentWalletId);

	}
}
