/*
 * Adds a top-level category through its dialog, checks it with the Api, then uses the node's first
 * action button to add a branch named after it.
 */
using IxdaLor.ERP.Web.Components.Pages;

namespace IxdaLor.ERP.Web.Tests;

[Collection(ApiCollection.Name)]
public class CategoriesTests(ApiHost api) : PageTest(api)
{
    [Fact]
    public async Task CategoriesPage_AddsAMainCategoryAndABranchUnderIt()
    {
        var cut = Page<CategoriesPage>();
        cut.Press("إضافة فئة رئيسية");
        Dialogs.Press("حفظ");
        Dialogs.Shows("الاسم مطلوب");
        var name = $"فئة {Guid.NewGuid():N}"[..12];
        Dialogs.Type("الاسم", name);
        Dialogs.Press("حفظ");
        cut.Shows(name);
        Assert.Contains(name, await Api.TextAsync("api/Category/children"));
        // This is a lambda so the node is looked up again on each call, since a re-render replaces
        // the elements.
        var node = () => cut.FindAll(".cat-node").First(n => n.QuerySelector(".cat-name")!.TextContent == name);
        cut.InvokeAsync(() => node().QuerySelectorAll(".cat-actions button")[0].Click());
        Dialogs.Type("الاسم", name + " فرع");
        Dialogs.Press("حفظ");
        cut.Shows(name + " فرع");
    }
}
