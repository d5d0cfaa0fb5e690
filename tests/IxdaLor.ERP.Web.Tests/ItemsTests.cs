/*
 * Creates categories, units and items through the Web's typed Api services taken from the test's
 * service provider. It then works the items page: first adding an item through its dialog in a
 * three-level category chain, then opening an existing item of a top-level category for editing.
 */
using IxdaLor.ERP.Web.Components.Pages;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Services.Categories;
using IxdaLor.ERP.Web.Services.Items;
using IxdaLor.ERP.Web.Services.MeasureUnits;
using IxdaLor.ERP.Web.Services.Reference;
using Microsoft.Extensions.DependencyInjection;

namespace IxdaLor.ERP.Web.Tests;

[Collection(ApiCollection.Name)]
public class ItemsTests(ApiHost api) : PageTest(api)
{
    [Fact]
    public async Task ItemsPage_AddsAnItemInAThirdLevelCategoryWithAUnitPriceAndBarcode()
    {
        var tag = Guid.NewGuid().ToString("N")[..6];
        var categories = Services.GetRequiredService<ICategoryApi>();
        Guid? parent = null;
        // Each level is created under the key of the one before. Level 1 has a null parent, and
        // the created child's key is found by its unique name to become the next parent.
        for (var level = 1; level <= 3; level++)
        {
            Assert.True((await categories.CreateAsync($"فئة{level} {tag}", parent, level)).IsSuccess);
            parent = (await categories.GetChildrenAsync(parent)).Value!.Single(c => c.Value == $"فئة{level} {tag}").Key;
        }
        // A uniquely named box unit is created so the item dialog's unit search finds only this
        // one.
        Assert.True((await Services.GetRequiredService<IReferenceApi>().CreateAsync("MeasureUnit", new NameForm { Name = $"علبة {tag}" })).IsSuccess);

        var name = $"صنف {tag}";
        // The barcode is "62" followed by 11 random digits, so its 13 digits are unlikely to
        // repeat between runs.
        var barcode = $"62{Random.Shared.NextInt64(10_000_000_000, 99_999_999_999)}";
        // Inside the add dialog, the extra step picks the three categories in order and chooses
        // the new unit from the search suggestions. The pairs are the labels and values to type.
        await AddThroughDialogAsync<ItemsIndex>("إضافة صنف", "اسم الصنف مطلوب", "api/Item", name, () =>
        {
            Dialogs.Pick(Popovers, "الفئة الأولى", $"فئة1 {tag}");
            Dialogs.Pick(Popovers, "الفئة الثانية", $"فئة2 {tag}");
            Dialogs.Pick(Popovers, "الفئة الثالثة", $"فئة3 {tag}");
            Dialogs.Type("الوحدة", $"علبة {tag}");
            Popovers.Choose($"علبة {tag}");
        }, ("اسم الصنف", name), ("السعر", "12.5"), ("الباركود", barcode));
        // The new item's id is found by filtering on its name, then the full item is read to check
        // the barcode and the 12.5 price.
        var id = (string)(await Api.GetAsync($"api/Item?Name={Uri.EscapeDataString(name)}"))["items"]![0]!["id"]!;
        var item = await Api.TextAsync($"api/Item/{id}");
        Assert.Contains(barcode, item);
        Assert.Contains("12.5", item);
    }

    [Fact]
    public async Task ItemsPage_OpensAnItemOfATopLevelCategoryForEdit()
    {
        var name = $"صنف {Guid.NewGuid():N}"[..10];
        var categories = Services.GetRequiredService<ICategoryApi>();
        Assert.True((await categories.CreateAsync(name, null, 1)).IsSuccess);
        var category = (await categories.GetChildrenAsync(null)).Value!.Single(c => c.Value == name).Key;
        var unit = (await Services.GetRequiredService<IMeasureUnitApi>().GetAllAsync()).Value![0].Key;
        var items = Services.GetRequiredService<IItemApi>();
        // The item number is one past the last from the preload. Its single unit is the first
        // measure unit listed, at quantity 1 and price 3.
        Assert.True((await items.CreateAsync(new ItemForm { Name = name, ItemNumber = (await items.PreloadAsync()).Value!.LastItemNumber + 1,
            CategoryId = category, ItemMeasureUnits = [new() { MeasureUnitId = unit, Quantity = 1, Price = 3 }] })).IsSuccess);
        var cut = Page<ItemsIndex>();
        cut.Shows(name);
        cut.InvokeAsync(() => cut.FindAll("tr").First(r => r.TextContent.Contains(name)).QuerySelector("button")!.Click());
        // The dialog counts as opened for editing once one of its inputs holds the item's name.
        Dialogs.WaitForAssertion(() => Assert.Contains(Dialogs.FindAll("input"), i => i.GetAttribute("value") == name), TimeSpan.FromSeconds(10));
    }
}
