/*
 * Integration tests drive the Api over HTTP with a signed-in client from the shared ApiFactory
 * fixture, and check both the Response model and the refusal messages. Books unwraps each call:
 * OkAsync fails the test unless isValid is true and returns the model, and RefusedAsync reads the
 * message of a failed 200 Response or of a 400 validation body. Helpers build on one another:
 * TreeNodeAsync finds a node's id by number, OpenAccountAsync adds a node under it and then an
 * account in it, and StockedItemAsync creates an item and then an opening-stock invoice for it.
 * ChartOfAccountsTests checks the numbers the Api derives for new nodes and accounts, then
 * renames, searches and deletes them.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// Calls the accounting tests share: the Response's model after checking it succeeded, a refusal's
/// message, an account's balance and the seeded accounts the money jobs use.
/// </summary>
internal static class Books
{
    /// <summary>
    /// Numbers of seeded accounts, matched by exact string against the number field of lists such
    /// as the opening invoice's paymentMethods.
    /// </summary>
    public const string Treasury = "1020100001";
    public const string CashCustomer = "1030100001";

    /// <summary>
    /// Local time in the sortable "s" format (yyyy-MM-ddTHH:mm:ss, no zone), sent as invoice dates.
    /// </summary>
    public static string Now => DateTime.Now.ToString("s");

    /// <summary>
    /// Used as both startDate and endDate of the ledger, so only today's entries come back.
    /// </summary>
    public static string Today => DateTime.Today.ToString("yyyy-MM-dd");

    public static async Task<JsonNode> OkAsync(Task<HttpResponseMessage> call)
    {
        // The whole body is passed as the assertion's message, so a failing call shows the Api's
        // own message in the test output.
        var body = await ApiFactory.ReadAsync(await call);
        Assert.True((bool)body["isValid"]!, body.ToJsonString());
        return body["model"]!;
    }

    public static Task<JsonNode> GetOkAsync(this HttpClient client, string url) => OkAsync(client.GetAsync(url));

    public static Task<JsonNode> PostOkAsync(this HttpClient client, string url, object body) => OkAsync(client.PostAsJsonAsync(url, body));

    /// <summary>
    /// The message of a refusal: a failed Response (200) or a 400 from validation.
    /// </summary>
    public static async Task<string> RefusedAsync(Task<HttpResponseMessage> call)
    {
        var response = await call;
        var body = JsonNode.Parse(await response.Content.ReadAsStringAsync())!;
        // A 400 carries the validation errors under details, and only the first one's message is
        // returned.
        if (response.StatusCode == HttpStatusCode.BadRequest)
            return (string)body["details"]![0]!["message"]!;
        // Any status other than 400 must be a 200 whose isValid is false, otherwise the test fails
        // here.
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.False((bool)body["isValid"]!);
        return (string)body["message"]!;
    }

    /// <summary>
    /// Debit minus credit, as api/Account/{id} gives them.
    /// </summary>
    public static async Task<decimal> BalanceAsync(this HttpClient client, string accountId)
    {
        var account = await client.GetOkAsync($"api/Account/{accountId}");
        // For example, debtor 150 and creditor 40 give 110, and a fresh account gives 0.
        return (decimal)account["debtor"]! - (decimal)account["creditor"]!;
    }

    /// <summary>
    /// The running balance the account's last ledger entry of today carries.
    /// </summary>
    public static async Task<decimal> RunningBalanceAsync(this HttpClient client, string accountId)
        => (decimal)(await client.GetOkAsync($"api/Account/{accountId}/ledger?startDate={Today}&endDate={Today}"))["entries"]!.AsArray().Last()!["balance"]!;

    /// <summary>
    /// The id of the active account of exactly that name, such as a seeded one.
    /// </summary>
    public static async Task<string> AccountNamedAsync(this HttpClient client, string name)
        => (string)(await client.GetOkAsync("api/Account?SearchTerm=" + Uri.EscapeDataString(name))).AsArray().First(a => (string)a!["value"]! == name)!["key"]!;

    /// <summary>
    /// First throws when no entry has that number, which fails the calling test instead of
    /// returning null.
    /// </summary>
    public static string IdOf(JsonNode list, string number)
        => (string)list.AsArray().First(a => (string)a!["number"]! == number)!["id"]!;

    /// <summary>
    /// Loads the whole tree on each call and picks the node by its number, such as "401".
    /// </summary>
    public static async Task<string> TreeNodeAsync(this HttpClient client, string number)
        => IdOf(await client.GetOkAsync("api/AccountsTree"), number);

    /// <summary>
    /// Opens an account under a new node of the given tree node.
    /// </summary>
    public static async Task<string> OpenAccountAsync(this HttpClient client, string parentNumber, string name)
    {
        // The new node takes its number from the Api under the parent, and the account is then
        // opened in that node.
        var node = await client.PostOkAsync($"api/AccountsTree/under/{await client.TreeNodeAsync(parentNumber)}", new { Name = name });
        var account = await client.PostOkAsync("api/Account", new { AccountTreeId = (string)node["id"]!, Name = name });
        return (string)account["id"]!;
    }

    /// <summary>
    /// A new item of one unit (a piece, priced 10) with an opening stock of the given quantity bought at
    /// 3 into the default inventory.
    /// </summary>
    public static async Task<(string Item, string Unit, string Inventory)> StockedItemAsync(this HttpClient client, string name, decimal quantity)
    {
        var preload = await client.GetOkAsync("api/Item/preload");
        // The unit is found by its display name, the piece of the summary, in the preload's
        // measure units.
        var unit = (string)preload["meagureUnits"]!.AsArray().First(u => (string)u!["value"]! == "قطعة")!["key"]!;
        // The next free item number is the preload's lastItemNumber plus 1, and the item gets one
        // unit priced 10.
        var item = (string)(await client.PostOkAsync("api/Item", new
        {
            Name = name, ItemNumber = (int)preload["lastItemNumber"]! + 1, CategoryId = (string)preload["categoryIn"]!["thirdCategory"]!["key"]!,
            ItemMeasureUnits = new[] { new { MeasureUnitId = unit, Quantity = 1, Price = 10m } }
        }))["id"]!;
        var opening = await client.GetOkAsync("api/client/v1/PurchaseFirstProductos/preload");
        var inventory = (string)opening["inventorys"]![0]!["key"]!;
        // The opening stock is recorded as a first-purchase invoice. For a quantity of 5 at a
        // price of 3, both TotelNet and the line's Net are 15, and the sale price stays 10.
        await client.PostOkAsync("api/client/v1/PurchaseFirstProductos", new
        {
            AccountId = (string)opening["accounts"]!["key"]!, CurrencyId = (string)opening["currencies"]![0]!["id"]!,
            PaymentMethodId = IdOf(opening["paymentMethods"]!, Treasury), InventoryId = inventory, Number = (int)opening["lastInvoiceNumber"]!,
            TotelNet = quantity * 3m, Date = Now, Type = 2, Classification = 2,
            PurchaseInvoicedetails = new[] { new { ItemId = item, MeasureUnitId = unit, Quantity = quantity, Price = 3m, Net = quantity * 3m, PiceSalePrice = 10m } }
        });
        // Callers use the inventory to read or move this stock, and the unit to price later
        // invoices.
        return (item, unit, inventory);
    }

    /// <summary>
    /// The balance of each trial balance row, by number.
    /// </summary>
    public static async Task<Dictionary<string, decimal>> TrialBalanceAsync(this HttpClient client, string query = "")
        => (await client.GetOkAsync("api/AccountingReport/trial-balance" + query)).AsArray()
            .ToDictionary(r => (string)r!["number"]!, r => (decimal)r!["balance"]!);
}

/// <summary>
/// The chart of accounts and its accounts.
/// </summary>
public class ChartOfAccountsTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    [Fact]
    public async Task Tree_node_is_added_under_its_parent_renamed_and_deleted()
    {
        var client = await api.SignedInClientAsync();
        var tree = await client.GetOkAsync("api/AccountsTree");
        // Node 401 of the tree is the parent, and its number, nature and level are what the new
        // node is checked against.
        var parent = tree.AsArray().First(n => (string)n!["number"]! == "401")!;

        var node = await client.PostOkAsync($"api/AccountsTree/under/{parent["id"]}", new { Name = "مصاريف الصيانة" });
        var id = (string)node["id"]!;
        // The expected number is the parent's 401 followed by 01. Nature is copied from the
        // parent, and the level is one deeper.
        Assert.Equal("40101", (string)node["number"]!);
        Assert.Equal((int)parent["nature"]!, (int)node["nature"]!);
        Assert.Equal((int)parent["level"]! + 1, (int)node["level"]!);

        await OkPutAsync(client, $"api/AccountsTree/{id}", new { Name = "مصاريف الصيانة والنظافة" });
        Assert.Equal("مصاريف الصيانة والنظافة", (string)(await client.GetOkAsync($"api/AccountsTree/{id}"))["name"]!);

        await Books.OkAsync(client.DeleteAsync($"api/AccountsTree/{id}"));
        // Once deleted, the node is no longer found, and its GET gives a failed Response with
        // AccountsTreeNotFound.
        Assert.Equal(Messages.AccountsTreeNotFound, await Books.RefusedAsync(client.GetAsync($"api/AccountsTree/{id}")));
    }

    [Fact]
    public async Task Tree_node_without_a_name_a_base_node_and_a_node_holding_accounts_are_refused()
    {
        var client = await api.SignedInClientAsync();
        var general = await client.TreeNodeAsync("402");

        // A node with an empty name is refused with the name-required message, whether that comes
        // back as a 400 or as a failed Response.
        Assert.Equal("اسم الحساب مطلوب", await Books.RefusedAsync(client.PostAsJsonAsync($"api/AccountsTree/under/{general}", new { Name = "" })));
        // Node 402 is a base node of the chart, so deleting it is refused.
        Assert.Equal(Messages.CannotRemoveBaseAccountTree, await Books.RefusedAsync(client.DeleteAsync($"api/AccountsTree/{general}")));

        var node = await client.PostOkAsync($"api/AccountsTree/under/{general}", new { Name = "شحن بحري" });
        await client.PostOkAsync("api/Account", new { AccountTreeId = (string)node["id"]!, Name = "شركة الشحن" });
        // After an account is opened in the new node, the node can no longer be deleted.
        Assert.Equal(Messages.CannotRemoveAccountTreeHasAccount, await Books.RefusedAsync(client.DeleteAsync($"api/AccountsTree/{node["id"]}")));
    }

    [Fact]
    public async Task Account_is_opened_under_a_tree_node_renamed_found_and_disabled()
    {
        var client = await api.SignedInClientAsync();
        var node = await client.PostOkAsync($"api/AccountsTree/under/{await client.TreeNodeAsync("405")}", new { Name = "رواتب الفرع" });
        var preload = await client.GetOkAsync("api/Account/preload");
        Assert.Contains(preload["accountsTrees"]!.AsArray(), t => (string)t!["key"]! == (string)node["id"]!);

        var account = await client.PostOkAsync("api/Account", new { AccountTreeId = (string)node["id"]!, Name = "راتب المحاسب" });
        var id = (string)account["id"]!;
        // The first account in a node is numbered as the node's number followed by 00001.
        Assert.Equal((string)node["number"]! + "00001", (string)account["number"]!);
        Assert.Equal(0m, await client.BalanceAsync(id));

        await OkPutAsync(client, $"api/Account/{id}", new { AccountId = id, Name = "راتب المحاسب الأول" });
        Assert.Equal("راتب المحاسب الأول", (string)(await client.GetOkAsync($"api/Account/{id}"))["name"]!);
        var found = await client.GetOkAsync("api/Account?SearchTerm=" + Uri.EscapeDataString("المحاسب الأول"));
        // A search on part of the new name must find exactly this account, so Single fails on zero
        // or on several matches.
        Assert.Equal(id, (string)found.AsArray().Single()!["key"]!);

        // A second account with the same name in the same node is refused with AccountNameExist.
        Assert.Equal(Messages.AccountNameExist, await Books.RefusedAsync(client.PostAsJsonAsync("api/Account",
            new { AccountTreeId = (string)node["id"]!, Name = "راتب المحاسب الأول" })));

        await Books.OkAsync(client.DeleteAsync($"api/Account/{id}"));
        // After the delete, the same search returns an empty list.
        Assert.Empty((await client.GetOkAsync("api/Account?SearchTerm=" + Uri.EscapeDataString("المحاسب الأول"))).AsArray());
    }

    /// <summary>
    /// Sends a PUT and then unwraps it as OkAsync does, failing unless isValid is true.
    /// </summary>
    private static Task<JsonNode> OkPutAsync(HttpClient client, string url, object body) => Books.OkAsync(client.PutAsJsonAsync(url, body));
}
