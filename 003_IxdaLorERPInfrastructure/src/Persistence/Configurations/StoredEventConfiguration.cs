/*
 * Maps StoredEvent to the EventStore table as an append-only event log. Each event belongs to an
 * aggregate by type and id. A unique index on aggregate plus sequence number rejects two writers
 * appending the same position, and a second index serves replay by type in sequence order. Each
 * event can have at most one outbox message, which holds the foreign key.
 */
using IxdaLor.ERP.Core.Entities.Events;
using IxdaLor.ERP.Core.Entities.Outbox;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configurations;

public class StoredEventConfiguration : IEntityTypeConfiguration<StoredEvent>
{
    public void Configure(EntityTypeBuilder<StoredEvent> builder)
    {
        builder.ToTable("EventStore");
        builder.HasKey(e => e.Id);

        builder.Property(e => e.AggregateId).IsRequired();
        builder.Property(e => e.AggregateType).IsRequired().HasMaxLength(100);
        builder.Property(e => e.EventType).IsRequired().HasMaxLength(100);
        builder.Property(e => e.Payload).IsRequired();
        // As a concurrency token, SequenceNumber is included in the WHERE clause of updates and
        // deletes. A row whose stored number changed meanwhile makes SaveChanges throw
        // DbUpdateConcurrencyException.
        builder.Property(e => e.SequenceNumber).IsRequired().IsConcurrencyToken();
        builder.Property(e => e.CreatedAt).IsRequired();

        // Optimistic concurrency: no two events for the same aggregate share a sequence number
        builder.HasIndex(e => new { e.AggregateType, e.AggregateId, e.SequenceNumber })
            .IsUnique()
            .HasDatabaseName("UQ_EventStore_Aggregate_Sequence");

        // Fast replay index
        builder.HasIndex(e => new { e.AggregateType, e.SequenceNumber })
            .HasDatabaseName("IX_EventStore_Type_Sequence");

        // StoredEvent -> OutboxMessage (optional)
        builder.HasOne(e => e.OutboxMessage)
            .WithOne()
            .HasForeignKey<OutboxMessage>(o => o.EventId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
