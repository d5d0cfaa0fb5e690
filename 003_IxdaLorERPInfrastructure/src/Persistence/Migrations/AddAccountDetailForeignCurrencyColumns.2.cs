using IxdaLor.ERP.Infrastructure.Persistence.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260613170748_AddAccountDetailForeignCurrencyColumns")]
    public partial class AddAccountDetailForeignCurrencyColumns : Migration
    {
    }
}
