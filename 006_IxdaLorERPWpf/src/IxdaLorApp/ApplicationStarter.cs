/*
 * Prepares the database at startup by opening a SQL Server context from the ConnectionString app
 * setting, applying pending migrations, then seeding through the same context. Any failure is
 * written to the console and shown in a message box rather than rethrown, so StartAsync completes
 * even when the database could not be prepared.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Infrastructure;
using IxdaLor.ERP.Infrastructure.Seeders;
using IxdaLor.ERP.Wpf.Helpers;
using System;
using System.Configuration;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.IxdaLorApp
{
    public class ApplicationStarter
    {
        private readonly string _connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];

        public async Task StartAsync()
        {
            try
            {
                using var context = NewDbContext();
                // Migration runs before seeding so the seeder works against the current schema.
                await context.Database.MigrateAsync();
                await Seeder.SeedAsync(context);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }

        private ERPDbContext NewDbContext()
        {
            var optionsBuilder = new DbContextOptionsBuilder();
            optionsBuilder.UseSqlServer(_connectionString);

            return new ERPDbContext(optionsBuilder.Options);
        }
    }
}
