/*
 * Maps HelpVideo to the HelpVideos table with Id as the key. Screen key, title and file name are
 * required, and Category and Domain are saved as bytes.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Domains.HelpVideos;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.HelpVideos
{
    public class HelpVideoConfiguration : IEntityTypeConfiguration<HelpVideo>
    {
        public void Configure(EntityTypeBuilder<HelpVideo> builder)
        {
            builder.ToTable("HelpVideos");
            builder.HasKey(v => v.Id);

            builder.Property(v => v.ScreenKey).HasMaxLength(100).IsRequired();
            builder.Property(v => v.Title).HasMaxLength(200).IsRequired();
            builder.Property(v => v.FileName).HasMaxLength(260).IsRequired();
            builder.Property(v => v.Keywords).HasMaxLength(500);
            // Because Category and Domain are stored as bytes, their values must fit in the range
            // 0 to 255.
            builder.Property(v => v.Category).HasConversion<byte>().IsRequired();
            builder.Property(v => v.Domain).HasConversion<byte>().IsRequired();
            builder.Property(v => v.CreatedAt).IsRequired();

            builder.HasIndex(v => v.ScreenKey);
            // Among rows with IsDeleted = 0, a file may appear only once per screen and domain;
            // the same file on another screen is allowed.
            builder.HasIndex(v => new { v.Domain, v.ScreenKey, v.FileName })
                .IsUnique()
                .HasFilter("[IsDeleted] = 0");
        }
    }
}
