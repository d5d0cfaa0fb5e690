#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace IxdaLor.ERP.Infrastructure.Persistence.Migrations
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using IxdaLor.ERP.Infrastructure.Persistence;

    /// <inheritdoc />
    [DbContext(typeof(ERPDbContext))]
    [Migration("20260608075609_AddFastMenuSequence")]
    public partial class AddFastMenuSequence : Migration
    {
    }
}
