/*
 * CRUD tests over the reference-data routes, all sharing one ApiFactory and so one database, so
 * each test uses names of its own and checks its own ids. Most follow one path. They create
 * through POST and take the id from Books.OkAsync, then post the same name again to get the
 * duplicate refusal. They update through PUT and read back through GET and the list or preload
 * routes. Last they delete and expect the not-found message. Expense types, treasuries and payment
 * methods each keep a linked account, which the tests follow through api/Account by key and name.
 * Places and categories are trees, so they also check children and refused deletes of parents.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// The reference lists, each created, listed, read, updated and deleted through its route, with the
/// refusals its validators and handlers give.
/// </summary>
public class ReferenceDataTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    /// <summary>
    /// Reads a model's "id" as text; the tests compare ids as strings.
    /// </summary>
    private static string Id(JsonNode model) => (string)model["id"]!;

    [Fact]
    public async Task Currency_is_created_read_updated_and_deleted()
    {
        var client = await api.SignedInClientAsync();
        // The currency's exchange rate must be above zero, as the refusal two lines down shows.
        var id = Id(await Books.OkAsync(client.PostAsJsonAsync("api/Currency", new { Name = "دولار أمريكي", Code = "USD", ExchangeRate = 4.85m })));
        // The same name again is refused with the duplicate-name message, even with the same code
        // and rate.
        Assert.Equal("اسم العملة موجود مسبقاً", await Books.RefusedAsync(client.PostAsJsonAsync("api/Currency", new { Name = "دولار أمريكي", Code = "USD", ExchangeRate = 4.85m })));
        Assert.Equal("سعر الصرف يجب أن يكون أكبر من صفر", await Books.RefusedAsync(client.PostAsJsonAsync("api/Currency", new { Name = "يورو", Code = "EUR", ExchangeRate = 0m })));

        await Books.OkAsync(client.PutAsJsonAsync($"api/Currency/{id}", new { Name = "دولار", Code = "USD", ExchangeRate = 5.1m }));
        var read = await Books.OkAsync(client.GetAsync($"api/Currency/{id}"));
        // A currency created through the route reads back as editable, with the name and rate from
        // the update.
        Assert.Equal(("دولار", 5.1m, true), ((string)read["name"]!, (decimal)read["exchangeRate"]!, (bool)read["isEditable"]!));
        // The preload answer holds the list under "currencies"; the new id is in it now and gone
        // after the delete.
        Assert.Contains((await Books.OkAsync(client.GetAsync("api/Currency/preload")))["currencies"]!.AsArray(), c => Id(c!) == id);

        await Books.OkAsync(client.DeleteAsync($"api/Currency/{id}"));
        Assert.Equal(Messages.CurrencyNotFound, await Books.RefusedAsync(client.GetAsync($"api/Currency/{id}")));
        Assert.DoesNotContain((await Books.OkAsync(client.GetAsync("api/Currency/preload")))["currencies"]!.AsArray(), c => Id(c!) == id);
    }

    [Fact]
    public async Task Expense_type_is_created_renamed_with_its_account_and_deleted()
    {
        var client = await api.SignedInClientAsync();
        // Classification is sent as a number and read back the same way after the update.
        var id = Id(await Books.OkAsync(client.PostAsJsonAsync("api/Expense", new { Name = "إيجار المحل", Classification = 1 })));
        Assert.Equal("اسم المصروف موجود مسبقاً", await Books.RefusedAsync(client.PostAsJsonAsync("api/Expense", new { Name = "إيجار المحل", Classification = 1 })));
        // Creating an expense type also opens an account with the same name.
        Assert.Contains("إيجار المحل", AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync("api/Account"))));

        // Renaming the expense renames its account: the new name is listed and the old one is
        // gone.
        await Books.OkAsync(client.PutAsJsonAsync($"api/Expense/{id}", new { Name = "إيجار المخزن", Classification = 2 }));
        var read = await Books.OkAsync(client.GetAsync($"api/Expense/{id}"));
        Assert.Equal(("إيجار المخزن", 2), ((string)read["name"]!, (int)read["classification"]!));
        var accounts = AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync("api/Account")));
        Assert.Contains("إيجار المخزن", accounts);
        Assert.DoesNotContain("إيجار المحل", accounts);

        await Books.OkAsync(client.DeleteAsync($"api/Expense/{id}"));
        Assert.DoesNotContain(await AdminCalls.ListAsync(client.GetAsync("api/Expense/preload")), e => Id(e!) == id);
        // Deleting the expense removes its account as well.
        Assert.DoesNotContain("إيجار المخزن", AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync("api/Account"))));
    }

    [Fact]
    public async Task Bank_is_created_filtered_by_page_updated_and_deleted()
    {
        var client = await api.SignedInClientAsync();
        var id = Id(await Books.OkAsync(client.PostAsJsonAsync("api/Bank", new { Name = "مصرف الجمهورية" })));
        await Books.OkAsync(client.PostAsJsonAsync("api/Bank", new { Name = "مصرف الوحدة" }));
        await Books.OkAsync(client.PostAsJsonAsync("api/Bank", new { Name = "مصرف التجارة والتنمية" }));
        Assert.Equal("اسم البنك موجود مسبقاً", await Books.RefusedAsync(client.PostAsJsonAsync("api/Bank", new { Name = "مصرف الوحدة" })));

        // The three banks created above all match "مصرف". With pages of two, page 2 holds the
        // third: totalCount 3, pageNumber 2, one item.
        var page = await Books.OkAsync(client.GetAsync($"api/Bank/filter?name={Uri.EscapeDataString("مصرف")}&pageNumber=2&pageSize=2"));
        Assert.Equal((3, 2, 1), ((int)page["totalCount"]!, (int)page["pageNumber"]!, page["items"]!.AsArray().Count));
        // searchTerm narrows the filter to the one matching bank.
        var found = await Books.OkAsync(client.GetAsync($"api/Bank/filter?searchTerm={Uri.EscapeDataString("الوحدة")}"));
        Assert.Equal(new[] { "مصرف الوحدة" }, found["items"]!.AsArray().Select(b => (string)b!["name"]!));
        // The plain list route takes searchTerm as well.
        Assert.Equal(new[] { "مصرف الجمهورية" }, AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync($"api/Bank?searchTerm={Uri.EscapeDataString("الجمهورية")}"))));

        await Books.OkAsync(client.PutAsJsonAsync($"api/Bank/{id}", new { Name = "مصرف الجمهورية - فرع الظهرة" }));
        Assert.Equal("مصرف الجمهورية - فرع الظهرة", (string)(await Books.OkAsync(client.GetAsync($"api/Bank/{id}")))["name"]!);
        await Books.OkAsync(client.DeleteAsync($"api/Bank/{id}"));
        Assert.Equal(Messages.BankNotFound, await Books.RefusedAsync(client.GetAsync($"api/Bank/{id}")));

        // The default bank carries every branch's default payment method.
        var defaultBank = AdminCalls.KeyOf(await AdminCalls.ListAsync(client.GetAsync("api/Bank")), Titles.DefaultBank);
        Assert.Equal(Messages.BankHasItem, await Books.RefusedAsync(client.DeleteAsync($"api/Bank/{defaultBank}")));
    }

    [Fact]
    public async Task Treasury_is_created_with_its_account_renamed_and_deleted()
    {
        var client = await api.SignedInClientAsync();
        var treasury = await Books.OkAsync(client.PostAsJsonAsync("api/Treasury", new { Name = "خزينة المبيعات" }));
        // The create reply carries the id of the treasury's account.
        var (id, account) = (Id(treasury), (string)treasury["accountId"]!);
        Assert.Equal("اسم الخزينة موجود مسبقاً", await Books.RefusedAsync(client.PostAsJsonAsync("api/Treasury", new { Name = "خزينة المبيعات" })));

        await Books.OkAsync(client.PutAsJsonAsync($"api/Treasury/{id}", new { Name = "خزينة المشتريات" }));
        Assert.Contains(await AdminCalls.ListAsync(client.GetAsync("api/Treasury")), t => Id(t!) == id && (string)t!["name"]! == "خزينة المشتريات");
        // After the rename the account with that key carries the treasury's new name.
        Assert.Equal("خزينة المشتريات", (string)(await AdminCalls.ListAsync(client.GetAsync("api/Account"))).Single(a => (string)a!["key"]! == account)!["value"]!);

        await Books.OkAsync(client.DeleteAsync($"api/Treasury/{id}"));
        Assert.DoesNotContain(await AdminCalls.ListAsync(client.GetAsync("api/Treasury")), t => Id(t!) == id);
        // Deleting the treasury also removes its account from the list.
        Assert.DoesNotContain(await AdminCalls.ListAsync(client.GetAsync("api/Account")), a => (string)a!["key"]! == account);
    }

    [Theory]
    [InlineData("Locker", "lockers", "اسم المخزن موجود مسبقاً", nameof(Messages.Lockernotfound))]
    [InlineData("OrigenNumber", "origenNumbers", "اسم بلد المنشأ موجود مسبقاً", nameof(Messages.OrigenNumbernotfound))]
    [InlineData("MeasureUnit", "measureUnits", "اسم وحدة القياس موجود مسبقاً", nameof(Messages.Measureunitnotfound))]
    public async Task Named_item_reference_is_created_listed_renamed_and_deleted(string route, string preloadList, string duplicate, string notFound)
    {
        var client = await api.SignedInClientAsync();
        var id = Id(await Books.OkAsync(client.PostAsJsonAsync($"api/{route}", new { Name = "رف أ" })));
        Assert.Equal(duplicate, await Books.RefusedAsync(client.PostAsJsonAsync($"api/{route}", new { Name = "رف أ" })));

        await Books.OkAsync(client.PutAsJsonAsync($"api/{route}/{id}", new { Name = "رف ب" }));
        Assert.Equal("رف ب", (string)(await Books.OkAsync(client.GetAsync($"api/{route}/{id}")))["name"]!);
        Assert.Contains("رف ب", AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync($"api/{route}"))));
        // The preload answer holds the list under a property of its own for each route, given by
        // preloadList.
        Assert.Contains("رف ب", AdminCalls.Values((await Books.OkAsync(client.GetAsync($"api/{route}/preload")))[preloadList]!.AsArray()));

        await Books.OkAsync(client.DeleteAsync($"api/{route}/{id}"));
        Assert.DoesNotContain("رف ب", AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync($"api/{route}"))));
        // After the delete, a read by id gives that route's not-found message.
        Assert.Equal(Messages.ResourceManager.GetString(notFound), await Books.RefusedAsync(client.GetAsync($"api/{route}/{id}")));
    }

    [Fact]
    public async Task Places_form_a_country_city_location_street_tree()
    {
        var client = await api.SignedInClientAsync();
        // PlaceType 1 to 4 are the country, city, location and street levels. Each level sends the
        // ids and names of its parents, with an empty StreetName above the street level.
        var country = Id(await Books.OkAsync(client.PostAsJsonAsync("api/Place", new { PlaceType = 1, CountryName = "تونس", StreetName = "" })));
        var city = Id(await Books.OkAsync(client.PostAsJsonAsync("api/Place", new { PlaceType = 2, CountryId = country, CountryName = "تونس", CityName = "صفاقس", StreetName = "" })));
        var location = Id(await Books.OkAsync(client.PostAsJsonAsync("api/Place",
            new { PlaceType = 3, CountryId = country, CityId = city, CountryName = "تونس", CityName = "صفاقس", LocationyName = "المدينة", StreetName = "" })));
        var street = Id(await Books.OkAsync(client.PostAsJsonAsync("api/Place",
            new { PlaceType = 4, CountryId = country, CityId = city, LocationId = location, CountryName = "تونس", CityName = "صفاقس", LocationyName = "المدينة", StreetName = "شارع الحبيب" })));

        // The children of each place are exactly the one place created under it.
        Assert.Equal(new[] { "صفاقس" }, AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync($"api/Place/{country}/children"))));
        Assert.Equal(new[] { "المدينة" }, AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync($"api/Place/{city}/children"))));
        Assert.Equal(new[] { "شارع الحبيب" }, AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync($"api/Place/{location}/children"))));
        var streets = await AdminCalls.ListAsync(client.GetAsync($"api/Place?type=4&name={Uri.EscapeDataString("الحبيب")}"));
        // Filtering by type 4 and part of a name gives the street alone, with the location as its
        // parentPlaceId.
        Assert.Equal(new[] { (street, location) }, streets.Select(s => (Id(s!), (string)s!["parentPlaceId"]!)));
        Assert.Contains((await Books.OkAsync(client.GetAsync("api/Place/preload")))["countrys"]!.AsArray(), c => Id(c!) == country);

        // A second city of the same name under the same country is refused.
        Assert.Equal("اسم المكان موجود مسبقاً", await Books.RefusedAsync(client.PostAsJsonAsync("api/Place",
            new { PlaceType = 2, CountryId = country, CountryName = "تونس", CityName = "صفاقس", StreetName = "" })));
        // A city under an unknown country id is refused with the country not-found message.
        Assert.Equal(Messages.CountryNotFound, await Books.RefusedAsync(client.PostAsJsonAsync("api/Place",
            new { PlaceType = 2, CountryId = Guid.NewGuid(), CountryName = "مجهولة", CityName = "سوسة", StreetName = "" })));

        await Books.OkAsync(client.PutAsJsonAsync($"api/Place/{street}",
            new { PlaceType = 4, CountryId = country, CityId = city, LocationId = location, CountryName = "تونس", CityName = "صفاقس", LocationyName = "المدينة", StreetName = "شارع بورقيبة" }));
        Assert.Equal("شارع بورقيبة", (string)(await Books.OkAsync(client.GetAsync($"api/Place/{street}")))["name"]!);

        // The country still has children, so deleting it is refused.
        Assert.Equal(Messages.PlaceHasItem, await Books.RefusedAsync(client.DeleteAsync($"api/Place/{country}")));
        await Books.OkAsync(client.DeleteAsync($"api/Place/{street}"));
        // Once the street is deleted, the location has no children left.
        Assert.Empty(await AdminCalls.ListAsync(client.GetAsync($"api/Place/{location}/children")));
    }

    [Fact]
    public async Task Categories_form_a_three_level_tree_and_a_parent_is_kept_while_it_has_children()
    {
        var client = await api.SignedInClientAsync();
        // A level-1 category has no parent; levels 2 and 3 name the one above.
        var first = Id(await Books.OkAsync(client.PostAsJsonAsync("api/Category", new { Name = "مواد غذائية", ParentId = (Guid?)null, CategoryLevel = 1 })));
        var second = Id(await Books.OkAsync(client.PostAsJsonAsync("api/Category", new { Name = "ألبان", ParentId = first, CategoryLevel = 2 })));
        var third = Id(await Books.OkAsync(client.PostAsJsonAsync("api/Category", new { Name = "أجبان", ParentId = second, CategoryLevel = 3 })));
        // A duplicate name is refused even with no ParentId given.
        Assert.Equal("اسم الفئة موجود مسبقاً", await Books.RefusedAsync(client.PostAsJsonAsync("api/Category", new { Name = "مواد غذائية", CategoryLevel = 1 })));

        // The children route without parentId lists the top level.
        Assert.Contains("مواد غذائية", AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync("api/Category/children"))));
        Assert.Equal(new[] { "ألبان" }, AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync($"api/Category/children?parentId={first}"))));
        Assert.Equal(new[] { "أجبان" }, AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync($"api/Category/children?parentId={second}"))));
        // The preload nests each top category's children under "categories". Each level here has
        // one child, so [0][0] reaches the third level.
        var tree = (await Books.OkAsync(client.GetAsync("api/Category/preload")))["firstCategores"]!.AsArray().Single(c => Id(c!) == first)!;
        Assert.Equal(third, Id(tree["categories"]![0]!["categories"]![0]!));
        var edit = await Books.OkAsync(client.GetAsync($"api/Category/{second}"));
        // The edit read wraps the category under "categores".
        Assert.Equal(("ألبان", first), ((string)edit["categores"]!["name"]!, (string)edit["categores"]!["parentId"]!));

        // The update sends the category's id, its parent and its grandparent as GrindParentId.
        await Books.OkAsync(client.PutAsJsonAsync($"api/Category/{third}", new { Id = third, Name = "أجبان بيضاء", ParentId = second, GrindParentId = first, CategoryLevel = 3 }));
        Assert.Equal(new[] { "أجبان بيضاء" }, AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync($"api/Category/children?parentId={second}"))));

        // A category with children cannot be deleted.
        Assert.Equal(Messages.CategoryHaveChiledren, await Books.RefusedAsync(client.DeleteAsync($"api/Category/{first}")));
        // This fixed id is refused with CannotRemoveBaseCategory.
        Assert.Equal(Messages.CannotRemoveBaseCategory, await Books.RefusedAsync(client.DeleteAsync("api/Category/0dc0841c-96f4-488e-956c-08d86ef29810")));
        await Books.OkAsync(client.DeleteAsync($"api/Category/{third}"));
        Assert.Empty(await AdminCalls.ListAsync(client.GetAsync($"api/Category/children?parentId={second}")));
    }

    [Fact]
    public async Task Item_group_is_created_read_updated_and_deleted()
    {
        var client = await api.SignedInClientAsync();
        var id = Id(await Books.OkAsync(client.PostAsJsonAsync("api/ItemGroup", new { Name = "كرتونة 12", Sizelevel = 1, Quantity = 12m })));
        Assert.Equal("اسم مجموعة الأصناف موجود مسبقاً", await Books.RefusedAsync(client.PostAsJsonAsync("api/ItemGroup", new { Name = "كرتونة 12", Sizelevel = 1, Quantity = 12m })));
        // The list holds only this group, so no other test in the class creates item groups.
        Assert.Equal(new[] { id }, (await AdminCalls.ListAsync(client.GetAsync("api/ItemGroup"))).Select(g => Id(g!)));

        await Books.OkAsync(client.PutAsJsonAsync($"api/ItemGroup/{id}", new { Name = "كرتونة 24", Sizelevel = 2, Quantity = 24m }));
        var read = await Books.OkAsync(client.GetAsync($"api/ItemGroup/{id}"));
        Assert.Equal(("كرتونة 24", 2, 24m), ((string)read["name"]!, (int)read["sizelevel"]!, (decimal)read["quantity"]!));
        Assert.Contains((await Books.OkAsync(client.GetAsync("api/ItemGroup/preload")))["itemGroups"]!.AsArray(), g => Id(g!) == id);

        await Books.OkAsync(client.DeleteAsync($"api/ItemGroup/{id}"));
        // After the delete the item-group list is empty.
        Assert.Empty(await AdminCalls.ListAsync(client.GetAsync("api/ItemGroup")));
        Assert.Equal(Messages.itemGroupnotfound, await Books.RefusedAsync(client.GetAsync($"api/ItemGroup/{id}")));
    }

    [Fact]
    public async Task Fast_menu_is_created_listed_renamed_and_deleted()
    {
        var client = await api.SignedInClientAsync();
        var id = Id(await Books.OkAsync(client.PostAsJsonAsync("api/FastMenu", new { Name = "مشروبات" })));
        // The list holds only this menu, and the preload under "fastMenus" later holds only its
        // id.
        Assert.Equal(new[] { "مشروبات" }, (await AdminCalls.ListAsync(client.GetAsync("api/FastMenu"))).Select(m => (string)m!["name"]!));

        await Books.OkAsync(client.PutAsJsonAsync($"api/FastMenu/{id}", new { Name = "مشروبات باردة" }));
        Assert.Equal("مشروبات باردة", (string)(await Books.OkAsync(client.GetAsync($"api/FastMenu/{id}")))["name"]!);
        Assert.Equal(new[] { id }, (await Books.OkAsync(client.GetAsync("api/FastMenu/preload")))["fastMenus"]!.AsArray().Select(m => Id(m!)));

        await Books.OkAsync(client.DeleteAsync($"api/FastMenu/{id}"));
        Assert.Equal(Messages.FastMenunotfound, await Books.RefusedAsync(client.GetAsync($"api/FastMenu/{id}")));
        Assert.Empty(await AdminCalls.ListAsync(client.GetAsync("api/FastMenu")));
    }

    [Fact]
    public async Task Payment_method_opens_its_account_under_its_bank_is_renamed_moved_and_deleted()
    {
        var client = await api.SignedInClientAsync();
        var bank = Id(await Books.OkAsync(client.PostAsJsonAsync("api/Bank", new { Name = "بنك الأمان" })));
        // The default bank's key comes from the banks list of the payment-method read.
        var defaultBank = AdminCalls.KeyOf((await Books.OkAsync(client.GetAsync("api/PaymentMethod")))["banks"]!.AsArray(), Titles.DefaultBank);
        // The bank is passed in the query string, and the body holds the method's own fields.
        var id = Id(await Books.OkAsync(client.PostAsJsonAsync($"api/PaymentMethod?bankId={bank}", new { Name = "بطاقة الأمان", BankAccountNumber = "7001", DiscountPercentage = 2m })));
        // Creating the payment method opens an account under its name.
        var account = AdminCalls.KeyOf(await AdminCalls.ListAsync(client.GetAsync("api/Account")), "بطاقة الأمان");
        // The account's number is checked to begin with "10202".
        Assert.StartsWith("10202", (string)(await Books.OkAsync(client.GetAsync($"api/Account/{account}")))["number"]!);
        Assert.Contains((await Books.OkAsync(client.GetAsync("api/PaymentMethod")))["paymentMethods"]!.AsArray(), m => Id(m!) == id && (string)m!["bank"]!["key"]! == bank);

        // The update moves the method to the default bank through the query string and changes its
        // number and discount.
        await Books.OkAsync(client.PutAsJsonAsync($"api/PaymentMethod/{id}?bankId={defaultBank}", new { Name = "بطاقة الأمان الذهبية", BankAccountNumber = "7002", DiscountPercentage = 3m }));
        var read = await Books.OkAsync(client.GetAsync($"api/PaymentMethod/{id}"));
        Assert.Equal(("7002", 3m, defaultBank), ((string)read["bankAccountNumber"]!, (decimal)read["discountPercentage"]!, (string)read["bank"]!["key"]!));
        // Renaming the method renames its account too.
        Assert.Equal("بطاقة الأمان الذهبية", (string)(await Books.OkAsync(client.GetAsync($"api/Account/{account}")))["name"]!);

        await Books.OkAsync(client.DeleteAsync($"api/PaymentMethod/{id}"));
        Assert.Equal(Messages.PaymentMethodNotFound, await Books.RefusedAsync(client.GetAsync($"api/PaymentMethod/{id}")));
        // Deleting the method also removes its account.
        Assert.DoesNotContain(await AdminCalls.ListAsync(client.GetAsync("api/Account")), a => (string)a!["key"]! == account);
    }

    [Fact]
    public async Task Seeded_main_treasury_is_listed_on_a_fresh_database()
    {
        var client = await api.SignedInClientAsync();
        // The list must contain the main treasury the seed data creates, found by its title.
        Assert.Contains(await AdminCalls.ListAsync(client.GetAsync("api/Treasury")), t => (string)t!["name"]! == Titles.MainTreasury);
    }
}
