using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260526193457_MarketerUpgradeToAggregateRoot")]
    public partial class MarketerUpgradeToAggregateRoot : Migration
    {
    }
}
