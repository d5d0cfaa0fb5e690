/*
 * Builds an ERPDbContext for EF Core design-time tools such as migrations, configured for SQL
 * Server, so the tools need no application startup code to get one.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace IxdaLor.ERP.Infrastructure.Persistence
{
    public class DesignTimeDbContextFactory : IDesignTimeDbContextFactory<ERPDbContext>
    {
        public ERPDbContext CreateDbContext(string[] args)
        {
            var optionsBuilder = new DbContextOptionsBuilder<ERPDbContext>();
            // The connection string is fixed here, and the args passed in are not read.
            optionsBuilder.UseSqlServer(
                connectionString: "Server=.\\SQLEXPRESS;Database=erp_design_time;Integrated Security=true;TrustServerCertificate=true;"
            );

            return new ERPDbContext(optionsBuilder.Options);
        }
    }
}
