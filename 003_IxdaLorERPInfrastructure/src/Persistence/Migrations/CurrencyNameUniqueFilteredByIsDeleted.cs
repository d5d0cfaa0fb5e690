using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260526050013_CurrencyNameUniqueFilteredByIsDeleted")]
    public partial class CurrencyNameUniqueFilteredByIsDeleted : Migration
    {
    }
}
