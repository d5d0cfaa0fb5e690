/*
 * Maps each sales invoice line for Entity Framework Core. Amounts such as price, reduction,
 * invoice percentage reduction and net value use the shared decimal column type. Quantity and
 * foreign price use the nine-digit type. Each line is linked to its invoice and to an item measure
 * unit.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Infrastructure.Shared;

namespace IxdaLor.ERP.Infrastructure.Persistence.Configrations.SalesInvoices
{
    public  class SalesInvoiceDetailConfigration : SharedConfigurations, IEntityTypeConfiguration<SalesInvoiceDetail>
    {
        public void Configure(EntityTypeBuilder<SalesInvoiceDetail> builder)
        {
            builder.Property(p => p.Price)
                .HasColumnType(DecimalField);
            builder.Property(p => p.Quantity)
                .HasColumnType(Decimal9DigitField);
            builder.Property(p => p.TotalPrice)
                .HasColumnType(DecimalField);
            builder.Property(p => p.Reduction)
                .HasColumnType(DecimalField);
            builder.Property(p => p.InvoicePercentageReduction)
                .HasColumnType(DecimalField);
            builder.Property(p => p.NetValue)
                .HasColumnType(DecimalField);
            // Foreign price shares the nine-digit type with quantity rather than the decimal type
            // used by the other prices.
            builder.Property(sd => sd.ForeignPrice)
           .HasColumnType(Decimal9DigitField);
            // Neither relationship sets a delete behaviour, so EF Core's conventions decide what
            // happens to lines when their invoice or unit is deleted.
            builder.HasOne(sd => sd.SalesInvoice)
                .WithMany(si => si.SalesInvoiceDetails)
                .HasForeignKey(sd => sd.SalesInvoiceId);
            builder.HasOne(sd => sd.ItemMeasureUnit)
                .WithMany(im => im.SalesInvoiceDetails)
                .HasForeignKey(sd => sd.ItemMeasureUnitId);
        }
    }
}
