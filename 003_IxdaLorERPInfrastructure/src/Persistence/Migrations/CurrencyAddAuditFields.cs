using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations;

/// <inheritdoc />
[DbContext(typeof(ERPDbContext))]
[Migration("20260526051457_CurrencyAddAuditFields")]
public partial class CurrencyAddAuditFields : Migration
{
}
