#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260802111849_AddManualRecoveredPurchase")]
    public partial class AddManualRecoveredPurchase : Migration
    {
    }
}
#pragma warning restore CA1814 // Prefer jagged arrays over multidimensional
