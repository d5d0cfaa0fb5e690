/*
 * Maps sessions: decimal and date column types, indexes for date and department lookups, the link
 * to the user, and a cascade so that deleting a session also deletes its detail lines.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Sessions
{
    public class SessionConfiguration : SharedConfigurations, IEntityTypeConfiguration<Session>
    {
        public void Configure(EntityTypeBuilder<Session> builder)
        {
            builder.Property(s => s.InitialValue).HasColumnType(DecimalField);
            builder.Property(s => s.StartDate).HasColumnType(DateTimeField);
            builder.Property(s => s.EndDate).HasColumnType(DateTimeField);

            // Open sessions are found by their missing end date.
            builder.HasIndex(s => new { s.StartDate, s.EndDate });
            // Speeds up filtering sessions by department; the index is not unique.
            builder.HasIndex(s => s.DepartmentId);

            // No delete behavior is set, so EF Core's convention decides it from whether UserId is
            // nullable.
            builder.HasOne(s => s.User)
                .WithMany(u => u.Sessions)
                .HasForeignKey(s => s.UserId);

            builder.HasMany(s => s.SessionDetails)
                .WithOne(d => d.Session)
                .HasForeignKey(d => d.SessionId)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
