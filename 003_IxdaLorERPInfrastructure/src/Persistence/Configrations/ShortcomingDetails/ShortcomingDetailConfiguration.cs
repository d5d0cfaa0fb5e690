/*
 * Maps shortcoming detail lines by setting only the item name, required and limited to the
 * inherited MidField length. The link to the parent list is configured in
 * ShortcomingConfiguration.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ShortcomingDetails;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.ShortcomingDetails
{
    public class ShortcomingDetailConfiguration : SharedConfigurations, IEntityTypeConfiguration<ShortcomingDetail>
    {
        public void Configure(EntityTypeBuilder<ShortcomingDetail> builder)
        {
            builder.Property(d => d.ItemName).HasMaxLength(MidField).IsRequired();
        }
    }
}
