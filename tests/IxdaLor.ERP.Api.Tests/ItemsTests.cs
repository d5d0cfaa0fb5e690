/*
 * Tests of items, of a category business class that only the Wpf calls, and of the catalogue sync
 * routes, all through one signed-in factory and its shared database. Items are made through client
 * helpers that create an item with a piece and a box unit, a supplier, and a purchase. The
 * purchase records item movements, and the stock-delta route reports those movements by cursor.
 * Each test uses its own names and barcodes, so that items from other tests in the same database
 * don't upset its assertions.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Business.ItemComponent.Category;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Infrastructure;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// Items with their units, prices and barcodes, and the catalogue and stock delta the catalogue sync serves.
/// </summary>
public class ItemsTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    /// <summary>
    /// Sends the query string to the item search and returns the names of the items on the page it
    /// gets back.
    /// </summary>
    private static async Task<string[]> NamesAsync(HttpClient client, string query)
        => (await client.GetOkAsync("api/Item?" + query))["items"]!.AsArray().Select(i => (string)i!["name"]!).ToArray();

    [Fact]
    public async Task Item_is_created_with_units_prices_and_barcodes_found_updated_and_deleted()
    {
        var client = await api.SignedInClientAsync();
        // As the assertion below expects, the barcode root "600" gives "6001" to the quantity-1
        // unit and "60012" to the quantity-12 unit.
        var (item, piece, box) = await client.BoxedItemAsync("أرز بسمتي", "600");
        var (other, _, _) = await client.BoxedItemAsync("سكر أبيض", "800");

        var read = await client.GetOkAsync($"api/Item/{item}");
        // The units are ordered by quantity so that the comparison doesn't depend on the order the
        // route returns them in.
        Assert.Equal(new[] { ("قطعة", 1, 10m, "6001"), ("صندوق", 12, 110m, "60012") },
            read["itemMeasureUnits"]!.AsArray().Select(u => ((string)u!["measureUnitName"]!, (int)u["quantity"]!, (decimal)u["price"]!, (string)u["barcode"]!)).OrderBy(u => u.Item2));
        Assert.Equal(new[] { "أرز بسمتي" }, await NamesAsync(client, "Barcode=60012"));
        // Part of a name finds the full one. The Arabic text is escaped for the query string.
        Assert.Equal(new[] { "سكر أبيض" }, await NamesAsync(client, "Name=" + Uri.EscapeDataString("سكر")));
        Assert.Equal(new[] { "أرز بسمتي" }, await NamesAsync(client, $"ItemNumber={read["itemNumber"]}"));
        // Page 2 with a page size of 1 still holds one item, because at least the two made here
        // exist.
        Assert.Single(await NamesAsync(client, "PageSize=1&CurrentPage=2"));
        Assert.Contains((await client.GetOkAsync("api/Item/index"))["items"]!.AsArray(), i => (string)i!["id"]! == other);
        // Preload's lastItemNumber is one past this item's number, because the other item was
        // created right after it.
        Assert.Equal((int)read["itemNumber"]! + 1, (int)(await client.GetOkAsync("api/Item/preload"))["lastItemNumber"]!);
        // A name already in use is refused, even with a new item number.
        Assert.Equal(Messages.ItemNameExist, await Books.RefusedAsync(client.PostAsJsonAsync("api/Item", new
        {
            Name = "سكر أبيض", ItemNumber = 99, CategoryId = (string)read["categoryId"]!, ItemMeasureUnits = new[] { new { MeasureUnitId = piece, Quantity = 1, Price = 5m } }
        })));

        // Finds an existing unit's id by its quantity, so that the PUT names each unit it edits.
        string Unit(int quantity) => (string)read["itemMeasureUnits"]!.AsArray().Single(u => (int)u!["quantity"]! == quantity)!["id"]!;
        await Books.OkAsync(client.PutAsJsonAsync($"api/Item/{item}", new
        {
            ItemId = item, Name = "أرز بسمتي هندي", ItemNumber = (int)read["itemNumber"]!, CategoryId = (string)read["categoryId"]!, MinimumQuantity = 6,
            ItemMeasureUnits = new[]
            {
                new { Id = Unit(1), MeasureUnitId = piece, Quantity = 1, Price = 11m, Barcode = "6001" },
                new { Id = Unit(12), MeasureUnitId = box, Quantity = 12, Price = 120m, Barcode = "60012" }
            }
        }));
        var updated = await client.GetOkAsync($"api/Item/{item}");
        Assert.Equal(("أرز بسمتي هندي", 6), ((string)updated["name"]!, (int)updated["minimumQuantity"]!));
        Assert.Equal(new[] { 11m, 120m }, updated["itemMeasureUnits"]!.AsArray().Select(u => (decimal)u!["price"]!).Order());

        await Books.OkAsync(client.DeleteAsync($"api/Item/{other}"));
        // Once the item is deleted, reading it gives ItemNotFound, and its box barcode "80012"
        // finds nothing.
        Assert.Equal(Messages.ItemNotFound, await Books.RefusedAsync(client.GetAsync($"api/Item/{other}")));
        Assert.Empty(await NamesAsync(client, "Barcode=80012"));
    }

    [Fact]
    public async Task Category_of_the_second_or_third_level_without_a_parent_is_refused_on_the_Wpf_form()
    {
        var client = await api.SignedInClientAsync();
        using var scope = api.Services.CreateScope();
        // Runs the business class as the Wpf does, with the user taken from the client's token.
        // Neither the second-level create nor the third-level edit names a parent, so both replies
        // are BadRequest.
        var created = await new CategoryBusiness(ApiFactory.WpfParameters(scope, client)).CreateAsync(new InputModel { Name = "خضار", CategoryLevel = CategoryLevel.SecondLevel });
        var edited = await new CategoryBusiness(ApiFactory.WpfParameters(scope, client)).EditAsync(Guid.NewGuid(), new EditModel { Name = "فواكه", CategoryLevel = CategoryLevel.Thirdlevel });

        Assert.Equal((ResponseState.BadRequest, ResponseState.BadRequest), (created.State, edited.State));
        Assert.Contains(nameof(InputModel.Name), created.Errors.Keys);
    }

    [Fact]
    public async Task Stock_delta_asks_for_a_baseline_without_a_cursor_and_leaves_the_last_minute_to_the_next_call()
    {
        var client = await api.SignedInClientAsync();
        // A call without a cursor asks for a baseline. The cursor it returns lies about a minute
        // behind now, and the 59 to 90 second range leaves room for a slow test.
        var baseline = await client.GetOkAsync("api/CatalogSync/stock-delta");
        Assert.True((bool)baseline["baselineRequired"]!);
        var cursor = DateTime.Parse((string)baseline["cursor"]!).ToLocalTime();
        Assert.InRange(DateTime.Now - cursor, TimeSpan.FromSeconds(59), TimeSpan.FromSeconds(90));

        var (item, piece, _) = await client.BoxedItemAsync("زيت", "900");
        var (_, account) = await client.SupplierAsync("مورد الزيت");
        await client.PurchaseAsync(account, item, piece, 5m, 4m, 0m);
        // The purchase made just now falls in the last minute. So a delta from an hour back, which
        // needs no baseline, leaves this item out.
        var delta = await client.GetOkAsync("api/CatalogSync/stock-delta?Cursor=" + Uri.EscapeDataString(DateTime.Now.AddHours(-1).ToString("O")));
        Assert.False((bool)delta["baselineRequired"]!);
        Assert.DoesNotContain(delta["items"]!.AsArray(), i => (string)i!["item"]!["key"]! == item);
    }

    [Fact]
    public async Task Stock_delta_pages_of_one_reach_each_item_changed_in_the_same_second_once()
    {
        var client = await api.SignedInClientAsync();
        var (_, account) = await client.SupplierAsync("مورد المكسرات");
        var items = new List<Guid>();
        foreach (var (name, barcode) in new[] { ("لوز", "910"), ("جوز", "920"), ("فستق", "930") })
        {
            var (item, piece, _) = await client.BoxedItemAsync(name, barcode);
            await client.PurchaseAsync(account, item, piece, 5m, 4m, 0m);
            items.Add(Guid.Parse(item));
        }
        // All three items' movements are moved back five minutes, so they share one CreatedAt and
        // lie outside the last-minute window.
        var changedAt = DateTime.Now.AddMinutes(-5);
        using (var scope = api.Services.CreateScope())
            await scope.ServiceProvider.GetRequiredService<ERPDbContext>().ItemMovements.Where(m => items.Contains(m.ItemMeasureUnit.ItemId))
                .ExecuteUpdateAsync(s => s.SetProperty(m => m.CreatedAt, changedAt));

        // Each page holds at most one item, and the next cursor comes from the reply. The loop
        // ends on an empty page, or once more pages than items have been read, so a cursor that
        // stops advancing can't loop forever.
        var (cursor, reached) = (changedAt.AddMinutes(-1).ToString("O"), new List<Guid>());
        for (var page = await client.GetOkAsync("api/CatalogSync/stock-delta?MaxItems=1&Cursor=" + Uri.EscapeDataString(cursor));
             page["items"]!.AsArray().Count > 0 && reached.Count <= items.Count;
             page = await client.GetOkAsync("api/CatalogSync/stock-delta?MaxItems=1&Cursor=" + Uri.EscapeDataString((string)page["cursor"]!)))
            reached.Add((Guid)page["items"]![0]!["item"]!["key"]!);

        // Sorted equality means each of the three items came once, none skipped or repeated, even
        // though they share one timestamp.
        Assert.Equal(items.Order(), reached.Order());
    }

    [Fact]
    public async Task Catalogue_page_and_items_by_ids_give_each_item_its_second_packaging_unit()
    {
        var client = await api.SignedInClientAsync();
        var (boxed, _, _) = await client.BoxedItemAsync("عسل", "950");
        var preload = await client.GetOkAsync("api/Item/preload");
        // Finds a measure unit's id by its name in preload's "meagureUnits" key/value list, as
        // that route spells it.
        object Unit(string name, int quantity, decimal price, string barcode) => new
        {
            MeasureUnitId = (string)preload["meagureUnits"]!.AsArray().First(u => (string)u!["value"]! == name)!["key"]!, Quantity = quantity, Price = price, Barcode = barcode
        };
        // The item gets a third unit of quantity 24, so it has two packaging units above the
        // piece.
        var item = (string)(await client.PostOkAsync("api/Item", new
        {
            Name = "تمر", ItemNumber = (int)preload["lastItemNumber"]! + 1, CategoryId = (string)preload["categoryIn"]!["thirdCategory"]!["key"]!,
            ItemMeasureUnits = new[] { Unit("قطعة", 1, 10m, "9601"), Unit("صندوق", 12, 110m, "96012"), Unit("شريط", 24, 200m, "96024") }
        }))["id"]!;

        var byIds = (await client.GetOkAsync($"api/CatalogSync/items?ids={item}&ids={boxed}")).AsArray();
        var page = (await client.GetOkAsync("api/CatalogSync?PageSize=200"))["data"]!.AsArray();
        foreach (var rows in new[] { byIds, page })
        {
            var row = rows.Single(r => (string)r!["item"]!["key"]! == item)!;
            // The quantity-12 unit is the first packaging, and the quantity-24 unit is the second,
            // with its quantity and barcode. The item with only a piece and a box has no second
            // packaging, and both routes must say so.
            Assert.Equal(("صندوق", "شريط", 24, "96024"), ((string)row["firstPackagingUnit"]!["value"]!, (string)row["secondPackagingUnit"]!["value"]!,
                (int)row["secondPackagingQuantity"]!, (string)row["secondPackagingBarcode"]!));
            Assert.Null(rows.Single(r => (string)r!["item"]!["key"]! == boxed)!["secondPackagingUnit"]);
        }
    }
}
