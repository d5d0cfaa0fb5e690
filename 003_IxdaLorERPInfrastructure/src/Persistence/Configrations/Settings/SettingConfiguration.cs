/*
 * Maps settings to the Settings table: a required key of up to 200 characters, a value typed by
 * the inherited MaxNvarcharField constant, and a lookup index.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.Settings
{
    public class SettingConfiguration : SharedConfigurations, IEntityTypeConfiguration<Setting>
    {
        public void Configure(EntityTypeBuilder<Setting> builder)
        {
            builder.ToTable("Settings");
            builder.HasKey(s => s.Id);

            // The scope, owner and key index is not unique, so the database accepts duplicate rows
            // and a lookup must choose one.
            builder.Property(s => s.Key).HasMaxLength(200).IsRequired();
            builder.Property(s => s.Value).HasColumnType(MaxNvarcharField);

            // A setting is looked up by scope, owner and key together.
            builder.HasIndex(s => new { s.Scope, s.ScopeId, s.Key });
        }
    }
}
