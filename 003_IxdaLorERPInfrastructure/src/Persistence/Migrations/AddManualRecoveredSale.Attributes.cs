using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using IxdaLor.ERP.Infrastructure.Persistence;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260801192706_AddManualRecoveredSale")]
    public partial class AddManualRecoveredSale : Migration { }
}
