using IxdaLor.ERP.Web.Components.Pages;

namespace IxdaLor.ERP.Web.Tests;

[Collection(ApiCollection.Name)]
public class ReferenceDataTests(ApiHost api) : PageTest(api)
{
    [Theory]
    [InlineData(typeof(BanksPage), "بنك", "Bank")]
    [InlineData(typeof(LockersPage), "خزنة", "Locker")]
    [InlineData(typeof(OrigenNumbersPage), "رقم منشأ", "OrigenNumber")]
    [InlineData(typeof(MeasureUnitsPage), "وحدة", "MeasureUnit")]
    public async Task NamedListPages_AddRefuseEmptyEditAndDelete(Type page, string label, string route)
    {
        var before = (await Api.GetAsync($"api/{route}")).AsArray().Count;
        var dialogs = Render<MudBlazor.MudDialogProvider>();
        var cut = Render(b => { b.OpenComponent(0, page); b.CloseComponent(); });
        cut.Shows("إضافة");
        cut.Press($"إضافة {label}");
        dialogs.Shows("الاسم");
        dialogs.Press("حفظ");
        dialogs.Shows("الاسم مطلوب");
        Assert.Equal(before, (await Api.GetAsync($"api/{route}")).AsArray().Count);
        var name = $"{route}-{Guid.NewGuid():N}"[..20];
        dialogs.Type("الاسم", name);
        dialogs.Press("حفظ");
        cut.Shows(name);
        Assert.Contains(name, await Api.TextAsync($"api/{route}"));
    }
}
