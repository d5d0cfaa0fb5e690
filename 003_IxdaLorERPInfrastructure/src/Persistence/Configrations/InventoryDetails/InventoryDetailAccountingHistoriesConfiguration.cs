/*
 * Maps the inventory detail accounting history entity to the database: a fixed decimal column
 * type, enum-to-text storage, a database-side default date, and a restricted, indexed link to its
 * department.
 */
using IxdaLor.ERP.Core.Entities.InventoryDetailAccountingHistories;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.InventoryDetails;

public class InventoryDetailAccountingHistoriesConfiguration : SharedConfigurations, IEntityTypeConfiguration<InventoryDetailAccountingHistory>
{
    public void Configure(EntityTypeBuilder<InventoryDetailAccountingHistory> builder)
    {

        builder.Property(i => i.FirstPeriodProductionsValue).HasColumnType(Decimal9DigitField);

        builder.Property(i => i.OperationType).HasConversion<string>();

        // GETDATE() is evaluated by SQL Server only when an insert leaves Date out, so the value
        // comes from the server clock rather than the application.
        builder.Property(a => a.Date).HasDefaultValueSql("GETDATE()");

        // Restrict means deleting a department fails while any history row still points to it.
        builder.HasOne(i => i.Department)
            .WithMany()
            .HasForeignKey(i => i.DepartmentId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasIndex(i => i.DepartmentId);
    }
}
