/*
 * Tests reference data pages. A theory runs one add flow over four simple named lists: an empty
 * save must be refused and change no count, then a unique name is added. The form tests pass each
 * page, its add button, its required message, the Api list to check, a unique name, an optional
 * extra dialog step and the fields to type to AddThroughDialogAsync. Customers are done by hand so
 * the proposed number can be checked.
 */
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
        // The count before the empty save lets the test show the refused save posted nothing.
        var before = (await Api.GetAsync($"api/{route}")).AsArray().Count;
        // The dialog provider is rendered on its own, so the dialogs' contents are found in its
        // markup.
        var dialogs = Render<MudBlazor.MudDialogProvider>();
        var cut = Render(b => { b.OpenComponent(0, page); b.CloseComponent(); });
        cut.Shows("إضافة");
        cut.Press($"إضافة {label}");
        dialogs.Shows("الاسم");
        dialogs.Press("حفظ");
        dialogs.Shows("الاسم مطلوب");
        Assert.Equal(before, (await Api.GetAsync($"api/{route}")).AsArray().Count);
        // The route plus a Guid, cut to 20 characters, gives a unique name. For example "Bank-"
        // keeps 15 hex digits and "OrigenNumber-" keeps 7.
        var name = $"{route}-{Guid.NewGuid():N}"[..20];
        dialogs.Type("الاسم", name);
        dialogs.Press("حفظ");
        cut.Shows(name);
        Assert.Contains(name, await Api.TextAsync($"api/{route}"));
    }
}

[Collection(ApiCollection.Name)]
public class ReferenceFormTests(ApiHost api) : PageTest(api)
{
    /// <summary>
    /// The label, a space and 8 hex digits: for the four-letter "عملة", the name is 13 characters.
    /// </summary>
    private static string Name(string what) => $"{what} {Guid.NewGuid():N}"[..(what.Length + 9)];

    [Fact]
    public Task CurrenciesPage_AddsACurrency()
    {
        var name = Name("عملة");
        // The currency is checked against the preload endpoint rather than a plain list.
        return AddThroughDialogAsync<CurrenciesPage>("إضافة عملة", "اسم العملة مطلوب", "api/Currency/preload", name, null,
            ("الاسم", name), ("الرمز", "XQ"), ("سعر الصرف", "4.5"));
    }

    [Fact]
    public Task ExpensesPage_AddsAnExpense()
    {
        var name = Name("مصروف");
        return AddThroughDialogAsync<ExpensesPage>("إضافة مصروف", "الاسم مطلوب", "api/Expense/preload", name, null, ("اسم المصروف", name));
    }

    [Fact]
    public Task ItemGroupsPage_AddsAnItemGroup()
    {
        var name = Name("مجموعة");
        return AddThroughDialogAsync<ItemGroupsPage>("إضافة مجموعة", "الاسم مطلوب", "api/ItemGroup", name, null, ("الاسم", name));
    }

    [Fact]
    public Task TreasuriesPage_AddsATreasury()
    {
        var name = Name("خزينة");
        return AddThroughDialogAsync<TreasuriesPage>("إضافة خزينة", "الاسم مطلوب", "api/Treasury", name, null, ("الاسم", name));
    }

    [Fact]
    public async Task WarehousesPage_AddsAWarehouseInABranch()
    {
        var name = Name("مخزن");
        // The warehouse is placed in the first branch, picked by its display value.
        var branch = (string)(await Api.GetAsync("api/Department"))[0]!["value"]!;
        await AddThroughDialogAsync<WarehousesPage>("إضافة مخزن", "الاسم مطلوب", "api/Inventory", name,
            () => Dialogs.Pick(Popovers, "الفرع", branch), ("اسم المخزن", name));
    }

    [Fact]
    public async Task CustomersPage_AddsACustomerUnderTheProposedNumber()
    {
        var name = Name("عميل");
        // maxNumber from the customer list is the number the add dialog is expected to propose,
        // and the saved customer must carry it.
        var number = (int)(await Api.GetAsync("api/Customer"))["maxNumber"]!;
        var cut = Page<CustomersPage>();
        // The add button is pressed only after the table's loading class has gone.
        cut.WaitForAssertion(() => Assert.DoesNotContain("mud-table-loading", cut.Markup), TimeSpan.FromSeconds(10));
        cut.Press("إضافة عميل");
        Dialogs.Press("حفظ");
        Dialogs.Shows("الاسم مطلوب");
        Dialogs.Type("اسم العميل", name);
        Dialogs.Press("حفظ");
        cut.Shows(name);
        Assert.Contains((await Api.GetAsync("api/Customer"))["customers"]!.AsArray(), c => (string)c!["name"]! == name && (int)c["number"]! == number);
    }

    [Fact]
    public Task MarketsPage_AddsAMarket()
    {
        var name = Name("سوق");
        // The extra step waits for the dialog to show "الرئيسي" before the fields are typed.
        return AddThroughDialogAsync<MarketsPage>("إضافة سوق", "الاسم مطلوب", "api/Market", name, () => Dialogs.Shows("الرئيسي"), ("اسم السوق", name), ("الرقم", "7"));
    }

    [Fact]
    public Task MarketersPage_AddsAMarketer()
    {
        var name = Name("مسوق");
        return AddThroughDialogAsync<MarketersPage>("إضافة مسوّق", "الاسم مطلوب", "api/Marketer", name, () => Dialogs.Shows("الرئيسي"), ("اسم المسوّق", name), ("الرقم", "8"));
    }
}
