using System.Net.Http.Json;
using System.Text.Json.Nodes;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// Items with their units, prices and barcodes, and the stock delta the catalogue sync serves.
/// </summary>
public class ItemsTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    private static async Task<string[]> NamesAsync(HttpClient client, string query)
        => (await client.GetOkAsync("api/Item?" + query))["items"]!.AsArray().Select(i => (string)i!["name"]!).ToArray();

    [Fact]
    public async Task Item_is_created_with_units_prices_and_barcodes_found_updated_and_deleted()
    {
        var client = await api.SignedInClientAsync();
        var (item, piece, box) = await client.BoxedItemAsync("أرز بسمتي", "600");
        var (other, _, _) = await client.BoxedItemAsync("سكر أبيض", "800");

        var read = await client.GetOkAsync($"api/Item/{item}");
        Assert.Equal(new[] { ("قطعة", 1, 10m, "6001"), ("صندوق", 12, 110m, "60012") },
            read["itemMeasureUnits"]!.AsArray().Select(u => ((string)u!["measureUnitName"]!, (int)u["quantity"]!, (decimal)u["price"]!, (string)u["barcode"]!)).OrderBy(u => u.Item2));
        Assert.Equal(new[] { "أرز بسمتي" }, await NamesAsync(client, "Barcode=60012"));
        Assert.Equal(new[] { "سكر أبيض" }, await NamesAsync(client, "Name=" + Uri.EscapeDataString("سكر")));
        Assert.Equal(new[] { "أرز بسمتي" }, await NamesAsync(client, $"ItemNumber={read["itemNumber"]}"));
        Assert.Single(await NamesAsync(client, "PageSize=1&CurrentPage=2"));
        Assert.Contains((await client.GetOkAsync("api/Item/index"))["items"]!.AsArray(), i => (string)i!["id"]! == other);
        Assert.Equal((int)read["itemNumber"]! + 1, (int)(await client.GetOkAsync("api/Item/preload"))["lastItemNumber"]!);
        Assert.Equal(Messages.ItemNameExist, await Books.RefusedAsync(client.PostAsJsonAsync("api/Item", new
        {
            Name = "سكر أبيض", ItemNumber = 99, CategoryId = (string)read["categoryId"]!, ItemMeasureUnits = new[] { new { MeasureUnitId = piece, Quantity = 1, Price = 5m } }
        })));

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
        Assert.Equal(Messages.ItemNotFound, await Books.RefusedAsync(client.GetAsync($"api/Item/{other}")));
        Assert.Empty(await NamesAsync(client, "Barcode=80012"));
    }

    [Fact]
    public async Task Stock_delta_asks_for_a_baseline_without_a_cursor_and_leaves_the_last_minute_to_the_next_call()
    {
        var client = await api.SignedInClientAsync();
        var baseline = await client.GetOkAsync("api/CatalogSync/stock-delta");
        Assert.True((bool)baseline["baselineRequired"]!);
        var cursor = DateTime.Parse((string)baseline["cursor"]!).ToLocalTime();
        Assert.InRange(DateTime.Now - cursor, TimeSpan.FromSeconds(59), TimeSpan.FromSeconds(90));

        var (item, piece, _) = await client.BoxedItemAsync("زيت", "900");
        var (_, account) = await client.SupplierAsync("مورد الزيت");
        await client.PurchaseAsync(account, item, piece, 5m, 4m, 0m);
        var delta = await client.GetOkAsync("api/CatalogSync/stock-delta?Cursor=" + Uri.EscapeDataString(DateTime.Now.AddHours(-1).ToString("O")));
        Assert.False((bool)delta["baselineRequired"]!);
        Assert.DoesNotContain(delta["items"]!.AsArray(), i => (string)i!["item"]!["key"]! == item);
    }
}
