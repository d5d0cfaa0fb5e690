/*
 * Maps Info for EF Core with a single rule: Value uses the shared MaxNvarcharField column type,
 * and nothing else is configured here.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.CompanyInfos;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.InfoConfigurations
{
    public class InfoConfigurations : SharedConfigurations, IEntityTypeConfiguration<Info>
    {
        public void Configure(EntityTypeBuilder<Info> builder)
        {
            builder.Property(e => e.Value).HasColumnType(MaxNvarcharField);
        }
    }
}
