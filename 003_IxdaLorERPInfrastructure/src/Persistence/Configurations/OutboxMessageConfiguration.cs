using IxdaLor.ERP.Core.Entities.Outbox;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configurations;

public class OutboxMessageConfiguration : IEntityTypeConfiguration<OutboxMessage>
{
    public void Configure(EntityTypeBuilder<OutboxMessage> builder)
    {
        builder.ToTable("OutboxMessages");
        builder.HasKey(o => o.Id);

        builder.Property(o => o.TopicName).IsRequired().HasMaxLength(200);
        builder.Property(o => o.ProcessedBy).HasMaxLength(200);
        builder.Property(o => o.CreatedAt).IsRequired();
        // Two publishers claiming the same message: the second update fails on the row version.
        builder.Property(o => o.RowVersion).IsRowVersion();

        // The publisher polls by status in creation order.
        builder.HasIndex(o => new { o.Status, o.CreatedAt })
            .HasDatabaseName("IX_OutboxMessages_Status_CreatedAt");
    }
}
