/*
 * Maps UserLog for Entity Framework Core, with a description column, lookup indexes, and links to
 * the acting user and to a department.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.UserLogs;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.UserLogs
{
    public class UserLogConfiguration : SharedConfigurations,
        IEntityTypeConfiguration<UserLog>
    {
        public void Configure(EntityTypeBuilder<UserLog> builder)
        {

            builder.Property(ul => ul.Description).HasColumnType(MaxNvarcharField);


            // Date leads this composite index, so it serves filters on Date alone or on Date plus
            // ProcessType, but not on ProcessType alone.
            builder.HasIndex(ul => new { ul.Date, ul.ProcessType });


            builder.HasIndex(ul => ul.EntityId);
            builder.HasOne<Core.Entities.User>(ul => ul.User)
                .WithMany(u => u.UserLogs)
                .HasForeignKey(ul => ul.UserId);
            // Restrict stops a department from being deleted while logs reference it, and
            // Department keeps no collection of logs.
            builder.HasOne<Core.Domains.Departments.Department>(ul => ul.Department)
                .WithMany()
                .HasForeignKey(ul => ul.DepartmentId)
                .OnDelete(DeleteBehavior.Restrict);

            builder.HasIndex(ul => ul.DepartmentId);

        }
    }
}
