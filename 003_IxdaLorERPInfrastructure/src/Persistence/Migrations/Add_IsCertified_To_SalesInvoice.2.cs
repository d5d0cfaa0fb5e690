using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260511042901_Add_IsCertified_To_SalesInvoice")]
    public partial class Add_IsCertified_To_SalesInvoice : Migration
    {
    }
}
