/*
 * Maps manual recovered sales with the same rules as purchases. Money and date columns use the
 * shared column types, and CreatedAt gets a database default. Accounts, inventory, user,
 * department and wallet can't be deleted while a sale refers to them. The payment account and the
 * wallet are optional.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount

;
using IxdaLor.ERP.Core.Entities.ManualRecoveredSales;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ManualRecoveredSales;

public class ManualRecoveredSaleConfigration : SharedConfigurations, IEntityTypeConfiguration<ManualRecoveredSale>
{
	public void Configure(EntityTypeBuilder<ManualRecoveredSale> builder)
	{
		// If the property is left at its default value, the database stamps it from GETDATE() on
		// insert, and EF Core reads that value back.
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

		// A sale number may repeat across departments but not within one: a second number 12 in
		// department 3 is rejected.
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

		// The wallet is optional, and the separate index on PaymentWalletId speeds up finding a
		// wallet's sales.
		builder.HasOne(m => m.PaymentWallet)
			.WithMany()
			.HasForeignKey(m => m.PaymentWalletId)
			.OnDelete(DeleteBehavior.Restrict)
			.IsRequired(false);
		builder.HasIndex(m => m.PaymentWalletId);

	}
}
