/*
 * Drives customers, suppliers, markets and marketers through the HTTP API of a shared ApiFactory
 * and checks each create, duplicate refusal, list or filter, update and delete. Where a party
 * opens a ledger account, it also checks that the account takes the party's name when renamed and
 * goes away when the party is deleted. Each test signs in its own client and builds request bodies
 * with small local functions, so a rename resends every other field unchanged. Street and city ids
 * are read from the API and the first one is indexed, so at least one of each must exist.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Business.Markets;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// Customers, suppliers, marketers and markets, each with the account it opens.
/// </summary>
public class PartiesTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    /// <summary>
    /// Reads the "id" string of a returned model; the null-forgiving cast throws if the property is
    /// absent.
    /// </summary>
    private static string Id(JsonNode model) => (string)model["id"]!;

    /// <summary>
    /// Takes the id of the first place api/Place returns for type 4 and uses it as the street of
    /// suppliers, markets and marketers; indexing [0] throws when the list is empty.
    /// </summary>
    private static async Task<string> StreetAsync(HttpClient client) => (string)(await client.GetOkAsync("api/Place?type=4")).AsArray()[0]!["id"]!;

    /// <summary>
    /// Searches accounts by a term escaped for the query string, so Arabic names and spaces
    /// survive. The tests use it to find the account a party opened and to see that account gone
    /// after a delete.
    /// </summary>
    private static async Task<JsonArray> AccountsNamedAsync(HttpClient client, string name)
        => (await client.GetOkAsync("api/Account?SearchTerm=" + Uri.EscapeDataString(name))).AsArray();

    [Fact]
    public async Task Customer_opens_its_account_under_customers_is_listed_renamed_and_deleted()
    {
        var client = await api.SignedInClientAsync();
        // Only the name and number vary, so the duplicate post below clashes on the name alone and
        // the update changes only the name.
        object Customer(string name, int number) => new
        {
            Name = name, AllowedValue = 500m, MaximumPaymentPeriod = 10, Number = number, PhoneNumber = "0912345679",
            IsActive = true, IsCompletedData = true, StartDate = Books.Today, PriceLevel = 2
        };
        // The list's maxNumber is sent as the new customer's number unchanged; after the post the
        // list reports number + 1.
        var number = (int)(await client.GetOkAsync("api/Customer"))["maxNumber"]!;
        var id = Id(await client.PostOkAsync("api/Customer", Customer("زبون خالد", number)));
        // Single fails unless exactly one account matches, so this also checks that posting the
        // customer opened one account.
        var account = (string)(await AccountsNamedAsync(client, "زبون خالد")).Single()!["key"]!;
        // The customer's account number must begin with 10301.
        Assert.StartsWith("10301", (string)(await client.GetOkAsync($"api/Account/{account}"))["number"]!);
        // A second customer with the same name but the next number is refused, so uniqueness is
        // checked on the name; the refusal text is what gets compared.
        Assert.Equal("اسم الزبون موجود مسبقاً", await Books.RefusedAsync(client.PostAsJsonAsync("api/Customer", Customer("زبون خالد", number + 1))));

        var listed = await client.GetOkAsync("api/Customer?Search=" + Uri.EscapeDataString("خالد"));
        // Searching part of the name finds only this customer, and maxNumber has moved on to
        // number + 1.
        Assert.Equal((1, number + 1), ((int)listed["total"]!, (int)listed["maxNumber"]!));
        await Books.OkAsync(client.PutAsJsonAsync($"api/Customer/{id}", Customer("زبون خالد علي", number)));
        // The PUT renamed the customer's account too, read back by its key.
        Assert.Equal("زبون خالد علي", (string)(await client.GetOkAsync($"api/Account/{account}"))["name"]!);

        await Books.OkAsync(client.DeleteAsync($"api/Customer/{id}"));
        Assert.Equal(0, (int)(await client.GetOkAsync("api/Customer?Search=" + Uri.EscapeDataString("خالد")))["total"]!);
        // The delete is also recorded as a Deleted event in the event store, found by searching
        // for the customer id; the first browsed item is taken.
        var deleted = (await client.GetOkAsync($"api/EventStore/browse?eventType=Deleted&search={id}"))["items"]![0]!;
        // The payload is itself a JSON string, so it is parsed a second time before
        // data.customerId is read.
        Assert.Equal(id, (string)JsonNode.Parse((string)deleted["payload"]!)!["data"]!["customerId"]!);
        // No account matches the original name after the delete, so the account was removed with
        // the customer.
        Assert.Empty(await AccountsNamedAsync(client, "زبون خالد"));
    }

    [Fact]
    public async Task Supplier_is_created_with_its_place_read_listed_updated_and_deleted()
    {
        var client = await api.SignedInClientAsync();
        var street = await StreetAsync(client);
        // Only the name and classification vary; Number stays 7 in the first post and in the
        // update.
        object Supplier(string name, int classification) => new
        {
            Name = name, Number = 7, PhoneNumber = "0911111112", Classification = classification, StartDate = Books.Today, IsActive = true, StreetId = street
        };
        var id = Id(await client.PostOkAsync("api/Supplier", Supplier("مورد الزيوت", 1)));
        // Posting the same body again is refused with the duplicate-name message.
        Assert.Equal("اسم المورد موجود مسبقاً", await Books.RefusedAsync(client.PostAsJsonAsync("api/Supplier", Supplier("مورد الزيوت", 1))));

        var read = await client.GetOkAsync($"api/Supplier/{id}");
        // Only the street is sent, yet the read returns ليبيا as the country value next to the
        // street key that was sent.
        Assert.Equal(("مورد الزيوت", street, "ليبيا"), ((string)read["name"]!, (string)read["street"]!["key"]!, (string)read["country"]!["value"]!));
        Assert.Contains((await client.GetOkAsync("api/Supplier"))["suppliers"]!.AsArray(), s => Id(s!) == id);
        // The new supplier must appear both in the plain list and in the preload list.
        Assert.Contains((await client.GetOkAsync("api/Supplier/preload"))["suppliers"]!.AsArray(), s => Id(s!) == id);

        await Books.OkAsync(client.PutAsJsonAsync($"api/Supplier/{id}", Supplier("مورد الزيوت والسمن", 2)));
        Assert.Equal(("مورد الزيوت والسمن", 2), ((string)(await client.GetOkAsync($"api/Supplier/{id}"))["name"]!, (int)(await client.GetOkAsync($"api/Supplier/{id}"))["classification"]!));
        // Single shows that the rename left one account under the new name rather than opening a
        // second one.
        Assert.Single(await AccountsNamedAsync(client, "مورد الزيوت والسمن"));

        await Books.OkAsync(client.DeleteAsync($"api/Supplier/{id}"));
        Assert.DoesNotContain((await client.GetOkAsync("api/Supplier"))["suppliers"]!.AsArray(), s => Id(s!) == id);
        // The search uses the old name, which the new name begins with, so an empty result means
        // the renamed account was removed as well.
        Assert.Empty(await AccountsNamedAsync(client, "مورد الزيوت"));
    }

    [Fact]
    public async Task Supplier_list_filtered_by_its_country_and_city_counts_it()
    {
        var client = await api.SignedInClientAsync();
        var id = Id(await client.PostOkAsync("api/Supplier", new
        {
            Name = "مورد البلد", Number = 8, PhoneNumber = "0911111113", Classification = 1, StartDate = Books.Today, IsActive = true, StreetId = await StreetAsync(client)
        }));
        var read = await client.GetOkAsync($"api/Supplier/{id}");
        // The country and city keys come from the supplier's own read, so the filters match it by
        // construction; the name search narrows the page to it and count is 1.
        var page = await client.GetOkAsync($"api/Supplier?Search={Uri.EscapeDataString("مورد البلد")}&Country.Key={read["country"]!["key"]}&City.Key={read["city"]!["key"]}");
        Assert.Equal((1, id), ((int)page["count"]!, Id(page["suppliers"]![0]!)));
    }

    [Fact]
    public async Task Market_opens_its_account_and_customer_is_numbered_filtered_read_updated_and_deleted()
    {
        var client = await api.SignedInClientAsync();
        var street = await StreetAsync(client);
        // The preload's number is the next free market number, and the body below reuses it.
        var number = (int)(await client.GetOkAsync("api/Market/preload"))["number"]!;
        object Market(string name, int classification) => new
        {
            Name = name, OwnerName = "عمر", AllowedValue = 2000m, StartDate = Books.Today, IsActive = true, IsCompletedData = true,
            Classification = classification, Number = number, PhoneNumber = "0913333334", StreetId = street
        };
        var market = await client.PostOkAsync("api/Market", Market("سوق الثلاثاء", 2));
        var id = Id(market);
        // The post echoes streetId and a cityId equal to the first city the preload lists.
        Assert.Equal((street, (string)(await client.GetOkAsync("api/Market/preload"))["cities"]![0]!["key"]!), ((string)market["streetId"]!, (string)market["cityId"]!));
        Assert.Equal(number + 1, (int)(await client.GetOkAsync("api/Market/preload"))["number"]!);
        // The desktop path, MarketBusiness built from WpfParameters over a fresh scope and the
        // same client, must load the same next number as the API preload.
        using (var scope = api.Services.CreateScope())
            Assert.Equal(number + 1, (await new MarketBusiness(ApiFactory.WpfParameters(scope, client)).LoadAsync()).Model.Number);
        // The same number under another name is refused with the number message: markets clash on
        // the number, where customers clash on the name.
        Assert.Equal("رقم السوق موجود مسبقاً", await Books.RefusedAsync(client.PostAsJsonAsync("api/Market", Market("سوق آخر", 2))));
        var account = (string)(await AccountsNamedAsync(client, "سوق الثلاثاء")).Single()!["key"]!;
        // A market's account also starts with 10301.
        Assert.StartsWith("10301", (string)(await client.GetOkAsync($"api/Account/{account}"))["number"]!);

        var page = await client.GetOkAsync("api/Market?CurrentPage=1&PageSize=10&Name=" + Uri.EscapeDataString("الثلاثاء"));
        // The paged list and the filter endpoint both find exactly this market when searching by
        // part of its name.
        Assert.Equal(new[] { id }, page["data"]!.AsArray().Select(m => Id(m!)));
        Assert.Equal(new[] { id }, (await client.GetOkAsync("api/Market/filter?Name=" + Uri.EscapeDataString("الثلاثاء")))["data"]!.AsArray().Select(m => Id(m!)));
        await Books.OkAsync(client.PutAsJsonAsync($"api/Market/{id}", Market("سوق الثلاثاء الكبير", 1)));
        var read = await client.GetOkAsync($"api/Market/{id}");
        Assert.Equal(("سوق الثلاثاء الكبير", 1), ((string)read["name"]!, (int)read["classification"]!));
        // The rename of the market carries over to its account.
        Assert.Equal("سوق الثلاثاء الكبير", (string)(await client.GetOkAsync($"api/Account/{account}"))["name"]!);

        await Books.OkAsync(client.DeleteAsync($"api/Market/{id}"));
        // After the delete, reading the market is refused with MarketNotFound.
        Assert.Equal(Messages.MarketNotFound, await Books.RefusedAsync(client.GetAsync($"api/Market/{id}")));
    }

    [Fact]
    public async Task Marketer_is_paged_filtered_read_updated_and_deleted()
    {
        var client = await api.SignedInClientAsync();
        var street = await StreetAsync(client);
        var preload = await client.GetOkAsync("api/Marketer/preload");
        // number is the next marketer number and city is the first preloaded city, which is sent
        // as the marketing area.
        var (number, city) = ((int)preload["number"]!, (string)preload["cities"]![0]!["key"]!);
        object Marketer(string name, int n, int classification) => new
        {
            Name = name, Number = n, PhoneNumber = "0922222223", IsActive = true, IsCompletedData = true, StartDate = Books.Today,
            StreetId = street, MarketingAreaId = city, Classification = classification
        };
        var id = Id(await client.PostOkAsync("api/Marketer", Marketer("مندوب سعيد", number, 1)));
        await client.PostOkAsync("api/Marketer", Marketer("مندوب علي", number + 1, 1));
        // Two posts with number and number + 1 move the preload to number + 2.
        Assert.Equal(number + 2, (int)(await client.GetOkAsync("api/Marketer/preload"))["number"]!);

        var page = await client.GetOkAsync("api/Marketer?CurrentPage=2&PageSize=1");
        // Page 2 with size 1 returns one row, while total counts both marketers posted here.
        Assert.Equal((2, 1), ((int)page["total"]!, page["data"]!.AsArray().Count));
        Assert.Equal(new[] { id }, (await client.GetOkAsync("api/Marketer/filter?Name=" + Uri.EscapeDataString("سعيد")))["data"]!.AsArray().Select(m => Id(m!)));
        await Books.OkAsync(client.PutAsJsonAsync($"api/Marketer/{id}", Marketer("مندوب سعيد علي", number, 2)));
        var read = await client.GetOkAsync($"api/Marketer/{id}");
        // The marketing area comes back keyed by the city that was sent.
        Assert.Equal(("مندوب سعيد علي", 2, city), ((string)read["name"]!, (int)read["classification"]!, (string)read["marketingArea"]!["key"]!));

        await Books.OkAsync(client.DeleteAsync($"api/Marketer/{id}"));
        Assert.Equal(Messages.MarketerNotFound, await Books.RefusedAsync(client.GetAsync($"api/Marketer/{id}")));
    }
}
