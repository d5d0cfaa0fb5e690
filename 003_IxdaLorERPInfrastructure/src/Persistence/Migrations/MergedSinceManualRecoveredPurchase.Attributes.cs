using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260905152026_MergedSinceManualRecoveredPurchase")]
    public partial class MergedSinceManualRecoveredPurchase : Migration
    {
    }
}
