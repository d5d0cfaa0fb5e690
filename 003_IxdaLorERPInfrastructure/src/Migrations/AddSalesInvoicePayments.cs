#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260510042252_AddSalesInvoicePayments")]
    public partial class AddSalesInvoicePayments : Migration
    {
    }
}
