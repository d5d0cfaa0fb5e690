#nullable disable
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260513092321_AddAccountDetailOperationDate")]
    public partial class AddAccountDetailOperationDate : Migration
    {
    }
}
