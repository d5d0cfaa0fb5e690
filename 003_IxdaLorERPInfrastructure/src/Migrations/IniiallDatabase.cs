namespace IxdaLor.ERP.Infrastructure.Migrations
{
    using Microsoft.EntityFrameworkCore.Migrations;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using IxdaLor.ERP.Infrastructure.Persistence;

    [DbContext(typeof(ERPDbContext))]
    [Migration("20191120130208_IniiallDatabase")]
    public partial class IniiallDatabase : Migration
    { }
}
