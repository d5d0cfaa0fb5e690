using IxdaLor.ERP.Web.Components.Pages;
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Services.Categories;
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
        for (var level = 1; level <= 3; level++)
        {
            Assert.True((await categories.CreateAsync($"فئة{level} {tag}", parent, level)).IsSuccess);
            parent = (await categories.GetChildrenAsync(parent)).Value!.Single(c => c.Value == $"فئة{level} {tag}").Key;
        }
        Assert.True((await Services.GetRequiredService<IReferenceApi>().CreateAsync("MeasureUnit", new NameForm { Name = $"علبة {tag}" })).IsSuccess);

        var name = $"صنف {tag}";
        var barcode = $"62{Random.Shared.NextInt64(10_000_000_000, 99_999_999_999)}";
        await AddThroughDialogAsync<ItemsIndex>("إضافة صنف", "اسم الصنف مطلوب", "api/Item", name, () =>
        {
            Dialogs.Pick(Popovers, "الفئة الأولى", $"فئة1 {tag}");
            Dialogs.Pick(Popovers, "الفئة الثانية", $"فئة2 {tag}");
            Dialogs.Pick(Popovers, "الفئة الثالثة", $"فئة3 {tag}");
            Dialogs.Type("الوحدة", $"علبة {tag}");
            Popovers.Choose($"علبة {tag}");
        }, ("اسم الصنف", name), ("السعر", "12.5"), ("الباركود", barcode));
        var id = (string)(await Api.GetAsync($"api/Item?Name={Uri.EscapeDataString(name)}"))["items"]![0]!["id"]!;
        var item = await Api.TextAsync($"api/Item/{id}");
        Assert.Contains(barcode, item);
        Assert.Contains("12.5", item);
    }
}
