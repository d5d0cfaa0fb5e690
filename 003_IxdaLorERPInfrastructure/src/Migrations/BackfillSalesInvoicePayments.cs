using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using IxdaLor.ERP.Infrastructure.Persistence;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260510042844_BackfillSalesInvoicePayments")]
    public partial class BackfillSalesInvoicePayments : Migration
    {
    }
}
