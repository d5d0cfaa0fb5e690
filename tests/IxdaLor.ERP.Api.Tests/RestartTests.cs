/*
 * Checks that a second start of the Api on a database filled by a first start writes the item name
 * into inventory detail rows that the first start left empty. Both factories point at the same
 * temporary SQLite file through the data source setting. The first one signs in, changes the
 * initial password and stocks an item, and is disposed before the second one starts.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Infrastructure;
using SqlServerStandIn;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// The Api started twice on one database: the second start runs the Seeder's repairs on the rows the first one stored.
/// </summary>
public class RestartTests
{
    [Fact]
    public async Task Api_starts_again_after_stock_was_entered_and_names_its_inventory_rows()
    {
        // A fresh file per run, so the first start begins from an empty database.
        var database = Path.Combine(Path.GetTempPath(), $"ixdalor-restart-{Guid.NewGuid():N}.db");
        WebApplicationFactory<Program> Start() => new ApiFactory().WithWebHostBuilder(b => b.UseSetting(StandIn.DataSourceSetting, database));
        async Task<string[]> NamesAsync(WebApplicationFactory<Program> api, Guid item)
        {
            // A new scope per call gives a fresh ERPDbContext for each read.
            using var scope = api.Services.CreateScope();
            // IgnoreQueryFilters includes rows that global query filters would otherwise hide.
            return await scope.ServiceProvider.GetRequiredService<ERPDbContext>().InventoryDetails.IgnoreQueryFilters()
                .Where(d => d.ItemId == item).Select(d => d.ItemName).ToArrayAsync();
        }
        try
        {
            Guid item;
            await using (var first = Start())
            {
                var client = first.CreateClient();
                // Login returns a token for the initial password, and the password change returns
                // the token used from then on.
                ApiFactory.Authorize(client, (string)(await ApiFactory.LoginAsync(client, ApiFactory.UserName, ApiFactory.InitialPassword))["model"]!["token"]!);
                ApiFactory.Authorize(client, (string)(await ApiFactory.ChangePasswordAsync(client, ApiFactory.InitialPassword, ApiFactory.Password))["model"]!);
                item = Guid.Parse((await client.StockedItemAsync("مسطرة", 4m)).Item);
                Assert.All(await NamesAsync(first, item), Assert.Null);
            }
            // Starting again on the same file runs the Seeder's repairs on the rows the first
            // start stored.
            await using var second = Start();
            Assert.Equal(["مسطرة"], await NamesAsync(second, item));
        }
        finally
        {
            // Pooled connections can keep the file open, so the pool is cleared before File.Delete
            // removes it.
            SqliteConnection.ClearPool(new SqliteConnection("Data Source=" + database));
            File.Delete(database);
        }
    }
}
