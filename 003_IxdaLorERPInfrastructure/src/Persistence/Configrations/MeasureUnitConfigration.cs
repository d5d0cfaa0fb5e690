using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Infrastructure.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations
{
    public class MeasureUnitConfigration : SharedConfigurations, IEntityTypeConfiguration<MeasureUnit>
    {
        public void Configure(EntityTypeBuilder<MeasureUnit> builder)
        {
            builder.Property(m => m.Name).HasMaxLength(MidField).IsRequired();
            builder.Property(m => m.EnglishName).HasMaxLength(MidField);

            // The name index is not unique, so two units may share a name and a lookup by name can
            // return several rows.
            builder.HasIndex(m => m.Name);
        }
    }
}
