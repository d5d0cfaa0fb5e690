/*
 * Drives purchase invoices, purchase returns with and without an invoice, and opening stock
 * through the API. It checks the stock left in the inventory, trial-balance deltas, account and
 * running balances, and what each list shows. The Trade extensions build the fixtures that the
 * purchasing and sales tests share. A typical chain is SupplierAsync, then BoxedItemAsync, then
 * PurchaseAsync with the supplier's account, then QuantityAsync on the inventory PurchaseAsync
 * returns. Two tests go past the API, into PurchaseInvoiceBusiness and the unit of work, through a
 * scope from the factory's services.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Business.PurchaseInvoices;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// Calls the stock, purchasing and sales tests share: an item sold by the piece and by the box,
/// a supplier, a purchase, an item's quantity in an inventory and the signed-in user's id.
/// </summary>
internal static class Trade
{
    /// <summary>
    /// A new item sold by the piece at 10 (barcode + "1") and by the box of 12 at 110 (barcode + "12").
    /// </summary>
    public static async Task<(string Item, string Piece, string Box)> BoxedItemAsync(this HttpClient client, string name, string barcode)
    {
        var preload = await client.GetOkAsync("api/Item/preload");
        // Finds a measure unit by its Arabic display value in the preload's meagureUnits list;
        // First throws if no unit has that value.
        string Unit(string unit) => (string)preload["meagureUnits"]!.AsArray().First(u => (string)u!["value"]! == unit)!["key"]!;
        var (piece, box) = (Unit("قطعة"), Unit("صندوق"));
        // The item number is one past lastItemNumber, and the category is the key of the preload's
        // thirdCategory.
        var item = await client.PostOkAsync("api/Item", new
        {
            Name = name, ItemNumber = (int)preload["lastItemNumber"]! + 1, CategoryId = (string)preload["categoryIn"]!["thirdCategory"]!["key"]!,
            ItemMeasureUnits = new[]
            {
                new { MeasureUnitId = piece, Quantity = 1, Price = 10m, Barcode = barcode + "1" },
                new { MeasureUnitId = box, Quantity = 12, Price = 110m, Barcode = barcode + "12" }
            }
        });
        return ((string)item["id"]!, piece, box);
    }

    /// <summary>
    /// Reads availableQuantity from a sales endpoint; the tests read it in pieces, so 10 boxes read
    /// as 120.
    /// </summary>
    public static async Task<decimal> QuantityAsync(this HttpClient client, string inventory, string item)
        => (decimal)(await client.GetOkAsync($"api/SalesInvoice/item-quantity?inventoryId={inventory}&itemId={item}"))["availableQuantity"]!;

    /// <summary>
    /// A new supplier and its account.
    /// </summary>
    public static async Task<(string Supplier, string Account)> SupplierAsync(this HttpClient client, string name)
    {
        // The supplier's number is the preload's maxNumber sent as is, and its street is the first
        // type 4 place.
        var supplier = await client.PostOkAsync("api/Supplier", new
        {
            Name = name, Number = (int)(await client.GetOkAsync("api/Supplier/preload"))["maxNumber"]!, PhoneNumber = "0911111111",
            Classification = 1, StartDate = Books.Today, IsActive = true, StreetId = (string)(await client.GetOkAsync("api/Place?type=4")).AsArray()[0]!["id"]!
        });
        // Single needs exactly one account to match the name, so each caller uses a distinct
        // supplier name.
        var account = (await client.GetOkAsync("api/Account?SearchTerm=" + Uri.EscapeDataString(name))).AsArray().Single()!["key"]!;
        return ((string)supplier["id"]!, (string)account);
    }

    /// <summary>
    /// A certified, received purchase of one line on credit, part paid from the treasury, into the
    /// default inventory; returns that inventory.
    /// </summary>
    public static async Task<string> PurchaseAsync(this HttpClient client, string account, string item, string unit, decimal quantity, decimal price, decimal paid)
    {
        var preload = await client.GetOkAsync("api/PurchaseInvoice/preload");
        // The inventory is picked by its display value, and its id is returned so callers can read
        // stock from it.
        var inventory = (string)preload["inventorys"]!.AsArray().First(i => (string)i!["value"]! == "مخزن الافتراضي")!["key"]!;
        // No discount is sent, so TotalPrice, TotalPurchaseLiby, TotelNet and the line's Net are
        // all quantity × price; 10 boxes at 100 give 1000.
        var total = quantity * price;
        await client.PostOkAsync("api/PurchaseInvoice", new
        {
            AccountId = account, CurrencyId = (string)preload["currencies"]![0]!["id"]!, PaymentMethodId = Books.IdOf(preload["paymentMethods"]!, Books.Treasury),
            InventoryId = inventory, Number = (int)preload["lastInvoiceNumber"]!, Date = Books.Now, Type = 2, Classification = 2, NewExchangeRate = 1m,
            TotalPrice = total, TotalPurchaseLiby = total, TotelNet = total, PaidValue = paid, SupplierInvoiceNumber = "S-77", SupplierInvoiceDate = Books.Today,
            PurchaseInvoicedetails = new[] { new { ItemId = item, MeasureUnitId = unit, Quantity = quantity, Price = price, LibyPrice = price, Net = total } }
        });
        return inventory;
    }

    /// <summary>
    /// Parses the bearer token in the Authorization header without validating it and returns the
    /// value of the claim whose type ends in nameidentifier; the header must already be set.
    /// </summary>
    public static string UserId(this HttpClient client)
        => new JwtSecurityTokenHandler().ReadJwtToken(client.DefaultRequestHeaders.Authorization!.Parameter)
            .Claims.First(c => c.Type.EndsWith("nameidentifier")).Value;
}

/// <summary>
/// Purchase invoices and opening stock: each raises the stock and posts its value.
/// </summary>
public class PurchasingTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    [Fact]
    public async Task Purchase_invoice_raises_the_stock_credits_the_supplier_and_pays_from_the_treasury()
    {
        var client = await api.SignedInClientAsync();
        var (supplier, account) = await client.SupplierAsync("مورد الحبوب");
        var (item, _, box) = await client.BoxedItemAsync("أرز بسمتي", "600");
        // The trial balance and the next invoice number are captured before the purchase, so the
        // checks compare deltas.
        var (before, number) = (await client.TrialBalanceAsync(), (int)(await client.GetOkAsync("api/PurchaseInvoice/preload"))["lastInvoiceNumber"]!);

        // 10 boxes at 100 with 400 paid: 120 pieces enter the stock, worth 1000, with 600 left
        // owing.
        var inventory = await client.PurchaseAsync(account, item, box, 10m, 100m, 400m);

        Assert.Equal(120m, await client.QuantityAsync(inventory, item));
        var after = await client.TrialBalanceAsync();
        // 20101 falls by the 600 unpaid, 10201 by the 400 paid, and 404 rises by the whole 1000;
        // GetValueOrDefault covers accounts that had no balance before.
        Assert.Equal((before.GetValueOrDefault("20101") - 600m, before.GetValueOrDefault("10201") - 400m, before.GetValueOrDefault("404") + 1000m),
            (after["20101"], after["10201"], after["404"]));
        var ledger = (await client.GetOkAsync($"api/Supplier/{supplier}/ledger?startDate={Books.Today}&endDate={Books.Today}"))["entries"]!.AsArray();
        // The supplier's ledger for today holds one entry: a credit of 600 with a balance of 600,
        // carrying the invoice number as its operation number.
        Assert.Equal((600m, 600m, number), ((decimal)ledger.Single()!["creditor"]!, (decimal)ledger.Single()!["balance"]!, (int)ledger.Single()!["operationNumber"]!));
        Assert.Equal(number + 1, (int)(await client.GetOkAsync("api/PurchaseInvoice/preload"))["lastInvoiceNumber"]!);

        var invoice = (await client.GetOkAsync($"api/PurchaseInvoice/filter?DateFrom={Books.Today}&DateTo={Books.Today}")).AsArray().Single(i => (int)i!["number"]! == number)!;
        Assert.Equal((1000m, 400m, "مورد الحبوب"), ((decimal)invoice["totel"]!, (decimal)invoice["paidValue"]!, (string)invoice["targetAccountName"]!));
        var line = (await client.GetOkAsync($"api/PurchaseInvoice/{invoice["id"]}"))["purchaseInvoicedetails"]!.AsArray().Single()!;
        Assert.Equal(("أرز بسمتي", 10m, 100m), ((string)line["itemName"]!, (decimal)line["quantity"]!, (decimal)line["price"]!));
        // The end date carries T23:59:59 so that movements made at any time today are included.
        var movement = (await client.GetOkAsync($"api/ItemMovement?DateFrom={Books.Today}&DateTo={Books.Today}T23:59:59&PageSize=100"))["data"]!.AsArray()
            .Single(m => (string)m!["itemId"]! == item)!;
        // The movement is recorded in the unit bought, 10 boxes, with value -1000 and 120 pieces
        // after it.
        Assert.Equal((10m, "صندوق", -1000m, 120m), ((decimal)movement["quantity"]!, (string)movement["measureUnitName"]!, (decimal)movement["value"]!, (decimal)movement["quantityAfter"]!));
    }

    [Fact]
    public async Task Purchase_invoice_lines_are_added_changed_and_removed_and_deleting_it_takes_back_its_stock_and_entries()
    {
        var client = await api.SignedInClientAsync();
        var (_, account) = await client.SupplierAsync("مورد العسل");
        var (item, piece, box) = await client.BoxedItemAsync("عسل", "500");
        // Captured before the purchase so the end of the test can check that deleting the invoice
        // undoes all of its postings.
        var before = await client.TrialBalanceAsync();
        var inventory = await client.PurchaseAsync(account, item, box, 10m, 100m, 400m);
        var id = (string)(await client.GetOkAsync($"api/PurchaseInvoice/filter?DateFrom={Books.Today}&DateTo={Books.Today}")).AsArray().Single(i => (string)i!["targetAccountName"]! == "مورد العسل")!["id"]!;
        // Lines are sorted by quantity, so the piece line (7) comes before the box line (10)
        // whatever order they are stored in.
        async Task<(string, decimal, decimal)[]> Lines() => (await client.GetOkAsync($"api/PurchaseInvoice/{id}"))["purchaseInvoicedetails"]!.AsArray()
            .Select(l => ((string)l!["measureUnitName"]!, (decimal)l["quantity"]!, (decimal)l["price"]!)).OrderBy(l => l.Item2).ToArray();
        object Line(decimal quantity, decimal price) => new { ItemId = item, MeasureUnitId = piece, Quantity = quantity, Price = price, LibyPrice = price };

        // Adding a detail returns the new line's id as a bare string.
        var line = (string)(await client.PostOkAsync($"api/PurchaseInvoice/{id}/details", Line(5m, 9m)))!;
        await Books.OkAsync(client.PutAsJsonAsync($"api/PurchaseInvoice/{id}/details/{line}", Line(7m, 8m)));
        // The PUT replaced 5 at 9 with 7 at 8 on the same line, which sits next to the original
        // box line.
        Assert.Equal(new[] { ("قطعة", 7m, 8m), ("صندوق", 10m, 100m) }, await Lines());
        await Books.OkAsync(client.DeleteAsync($"api/PurchaseInvoice/{id}/details/{line}"));
        // Once the extra line is removed, completing leaves only the box line and sets
        // invoiceStatus to 4.
        await client.PostOkAsync($"api/PurchaseInvoice/{id}/complete", new { });
        Assert.Equal(new[] { ("صندوق", 10m, 100m) }, await Lines());
        Assert.Equal(4, (int)(await client.GetOkAsync($"api/PurchaseInvoice/{id}"))["invoiceStatus"]!);

        await Books.OkAsync(client.DeleteAsync($"api/PurchaseInvoice/{id}"));
        // Deleting the invoice takes its 120 pieces back out, leaving 0.
        Assert.Equal(0m, await client.QuantityAsync(inventory, item));
        var after = await client.TrialBalanceAsync();
        // Both sides use GetValueOrDefault, so an account emptied back to no balance still
        // compares equal.
        Assert.Equal((before.GetValueOrDefault("20101"), before.GetValueOrDefault("10201"), before.GetValueOrDefault("404")),
            (after.GetValueOrDefault("20101"), after.GetValueOrDefault("10201"), after.GetValueOrDefault("404")));
        Assert.DoesNotContain((await client.GetOkAsync($"api/PurchaseInvoice/filter?DateFrom={Books.Today}&DateTo={Books.Today}")).AsArray(), i => (string)i!["id"]! == id);
    }

    [Fact]
    public async Task Purchase_return_takes_the_goods_out_of_their_batch_and_debits_the_supplier()
    {
        var client = await api.SignedInClientAsync();
        var (_, account) = await client.SupplierAsync("مورد الزيت");
        var (item, _, box) = await client.BoxedItemAsync("زيت", "800");
        // Nothing is paid, so the supplier's balance after the purchase is -1000.
        var inventory = await client.PurchaseAsync(account, item, box, 10m, 100m, 0m);
        // A return must name the purchase line it comes from; that id is read from the inventory's
        // batch detail for this item.
        var line = (string)(await client.GetOkAsync($"api/Inventory/details?SearchInventoryId={inventory}")).AsArray().Single(d => (string)d!["item"]!["key"]! == item)!["purchaseInvoiceDetailId"]!;
        var invoice = (string)(await client.GetOkAsync($"api/PurchaseInvoice/filter?DateFrom={Books.Today}&DateTo={Books.Today}")).AsArray().Single(i => (string)i!["targetAccountName"]! == "مورد الزيت")!["id"]!;
        var preload = await client.GetOkAsync("api/RecoveredPurchase/preload");

        await client.PostOkAsync("api/RecoveredPurchase", new
        {
            PurchaseInvoiceId = invoice, Number = (int)preload["lastInvoiceNumber"]!, Date = Books.Now, TotelPrice = 200m, UserId = client.UserId(), PaymentAccountId = (string)preload["paymentAccounts"]![0]!["key"]!,
            RecoveredPurchaseDetails = new[] { new { PurchaseInvoiceDetailId = line, ItemId = item, ItemName = "زيت", MeasureUnitId = box, Quantity = 2m, Price = 100m } }
        });

        // Returning 2 boxes removes 24 pieces, 120 - 24 = 96, and debits the supplier 200, taking
        // it from -1000 to -800.
        Assert.Equal((96m, -800m), (await client.QuantityAsync(inventory, item), await client.BalanceAsync(account)));
        var listed = (await client.GetOkAsync($"api/RecoveredPurchase?DateFrom={Books.Today}&DateTo={Books.Today}")).AsArray().Single(r => (string)r!["supplierName"]! == "مورد الزيت")!;
        Assert.Equal(200m, (decimal)listed["totelPrice"]!);
    }

    [Fact]
    public async Task Manual_purchase_return_takes_the_goods_out_of_stock_and_debits_the_supplier()
    {
        var client = await api.SignedInClientAsync();
        var (_, account) = await client.SupplierAsync("مورد البن");
        var (item, _, box) = await client.BoxedItemAsync("بن", "900");
        var inventory = await client.PurchaseAsync(account, item, box, 10m, 100m, 0m);
        // Manual returns refer to the item's own measure-unit row, the one with quantity 12, not
        // to the shared box unit id.
        var unit = (string)(await client.GetOkAsync($"api/Item/{item}"))["itemMeasureUnits"]!.AsArray().Single(u => (int)u!["quantity"]! == 12)!["id"]!;
        // ManualRecoveredPurchase.Enabled is switched on only around this post and deleted right
        // after it.
        await Books.OkAsync(client.PutAsJsonAsync("api/Setting", new { Key = "ManualRecoveredPurchase.Enabled", Value = "true" }));
        await client.PostOkAsync("api/ManualRecoveredPurchase", new
        {
            Number = 1, Date = Books.Now, Total = 300m, TargetAccountId = account, InventoryId = inventory, UserId = client.UserId(),
            Details = new[] { new { ItemMeasureUnitId = unit, Quantity = 3m, Price = 100m } }
        });
        await Books.OkAsync(client.DeleteAsync("api/Setting?key=ManualRecoveredPurchase.Enabled"));

        // 3 boxes out leave 120 - 36 = 84 pieces, and the supplier moves from -1000 to -700.
        Assert.Equal((84m, -700m), (await client.QuantityAsync(inventory, item), await client.BalanceAsync(account)));
        // Single expects this to be the only manual purchase return listed for today.
        var listed = (await client.GetOkAsync($"api/ManualRecoveredPurchase/filter?StartDate={Books.Today}&EndDate={Books.Today}")).AsArray().Single()!;
        Assert.Equal((300m, "مورد البن"), ((decimal)listed["total"]!, (string)listed["targetAccountName"]!));
    }

    [Fact]
    public async Task Opening_stock_enters_the_inventory_at_its_value_and_posts_it_against_capital()
    {
        var client = await api.SignedInClientAsync();
        var (item, piece, _) = await client.BoxedItemAsync("ملح", "700");
        // Opening stock goes through the client v1 route, whose preload supplies the account,
        // currencies, payment methods, inventories and next number.
        var opening = await client.GetOkAsync("api/client/v1/PurchaseFirstProductos/preload");
        var inventory = (string)opening["inventorys"]![0]!["key"]!;
        var before = await client.TrialBalanceAsync();

        // The Web sends the total as PaidValue; the value posted is PaidValue.
        await client.PostOkAsync("api/client/v1/PurchaseFirstProductos", new
        {
            AccountId = (string)opening["accounts"]!["key"]!, CurrencyId = (string)opening["currencies"]![0]!["id"]!,
            PaymentMethodId = Books.IdOf(opening["paymentMethods"]!, Books.Treasury), InventoryId = inventory, Number = (int)opening["lastInvoiceNumber"]!,
            Type = 1, Classification = 2, Date = Books.Now, PaidValue = 100m, TotelNet = 100m,
            PurchaseInvoicedetails = new[] { new { ItemId = item, MeasureUnitId = piece, Quantity = 50m, Price = 2m, Net = 100m } }
        });

        // 50 pieces enter; 501 rises by the 100 posted and 202 falls by it.
        Assert.Equal(50m, await client.QuantityAsync(inventory, item));
        var after = await client.TrialBalanceAsync();
        Assert.Equal((before.GetValueOrDefault("501") + 100m, before.GetValueOrDefault("202") - 100m), (after["501"], after["202"]));
        var batch = (await client.GetOkAsync($"api/Inventory/details?SearchInventoryId={inventory}")).AsArray().Single(d => (string)d!["item"]!["key"]! == item)!;
        // The batch records 50 pieces at a purchase price of 2, which is 100 / 50.
        Assert.Equal((50m, 2m), ((decimal)batch["quantity"]!, (decimal)batch["purchasePrice"]!));

        // 7001 is the item's piece barcode, "700" plus "1". 9999 matches nothing and yields 400
        // with ItemNotFound as the raw body.
        var found = await ApiFactory.ReadAsync(await client.GetAsync("api/client/v1/PurchaseFirstProductos/FilterItemByBarcode?filterModel=7001"));
        Assert.Equal(item, (string)found["item"]!["key"]!);
        var missing = await client.GetAsync("api/client/v1/PurchaseFirstProductos/FilterItemByBarcode?filterModel=9999");
        Assert.Equal((HttpStatusCode.BadRequest, Messages.ItemNotFound), (missing.StatusCode, await missing.Content.ReadAsStringAsync()));
    }

    [Fact]
    public async Task Purchase_invoice_edited_then_deleted_keeps_the_running_balances_of_its_accounts()
    {
        var client = await api.SignedInClientAsync();
        var (_, account) = await client.SupplierAsync("مورد التمر");
        var (item, _, box) = await client.BoxedItemAsync("تمر", "400");
        var preload = await client.GetOkAsync("api/PurchaseInvoice/preload");
        var (number, treasury) = ((int)preload["lastInvoiceNumber"]!, Books.IdOf(preload["paymentMethods"]!, Books.Treasury));
        // 2 boxes at 100 with 50 paid leave the supplier's running balance at -150.
        var inventory = await client.PurchaseAsync(account, item, box, 2m, 100m, 50m);
        var id = (string)(await client.GetOkAsync($"api/PurchaseInvoice/filter?DateFrom={Books.Today}&DateTo={Books.Today}")).AsArray().Single(i => (int)i!["number"]! == number)!["id"]!;
        // The existing purchase line's id is sent below as PurchaseInvoiceDetailsId in the edited
        // line.
        var line = (string)(await client.GetOkAsync($"api/Inventory/details?SearchInventoryId={inventory}")).AsArray().Single(d => (string)d!["item"]!["key"]! == item)!["purchaseInvoiceDetailId"]!;
        var (discount, purchases) = (await client.AccountNamedAsync(Titles.EarnedDiscount), await client.AccountNamedAsync(Titles.PurchasesForSale));
        // Balances taken after the purchase are the baseline the final checks move from.
        var (treasuryBought, purchasesBought) = (await client.RunningBalanceAsync(treasury), await client.RunningBalanceAsync(purchases));

        // The Wpf's invoice form edits through Update, which has no Api route: a discount of 20 lowers the supplier's due by 20.
        using (var scope = api.Services.CreateScope())
        {
            var edited = await new PurchaseInvoiceBusiness(ApiFactory.WpfParameters(scope, client)).Update(Guid.Parse(id), new EditModel
            {
                AccountId = Guid.Parse(account), CurrencyId = Guid.Parse((string)preload["currencies"]![0]!["id"]!), PaymentMethodId = Guid.Parse(treasury), InventoryId = Guid.Parse(inventory),
                Number = number, Date = DateTime.Now, SupplierInvoiceDate = DateTime.Today, Type = PaymentType.Delayed, Classification = InvoiceClassification.Actual, NewExchangeRate = 1m,
                TotalPrice = 200m, TotalPurchaseLiby = 180m, TotelNet = 180m, TotelReduction = 20m, PaidValue = 50m, SupplierInvoiceNumber = "S-77",
                PurchaseInvoicedetails = [new() { PurchaseInvoiceDetailsId = Guid.Parse(line), ItemId = Guid.Parse(item), MeasureUnitId = Guid.Parse(box), Quantity = 2m, Price = 100m, LibyPrice = 100m, TotelReduction = 20m, Net = 180m }]
            });
            Assert.True(edited.IsValid, edited.Message);
        }
        // -130 is -(180 - 50): the net owed after the 20 discount, less the 50 paid; the discount
        // account holds -20.
        Assert.Equal((-130m, -20m), (await client.RunningBalanceAsync(account), await client.RunningBalanceAsync(discount)));

        await Books.OkAsync(client.DeleteAsync($"api/PurchaseInvoice/{id}"));

        // After the delete the supplier and the discount are back at 0, the 50 paid returns to the
        // treasury, and the 200 of purchases is removed.
        Assert.Equal((0m, 0m, treasuryBought + 50m, purchasesBought - 200m),
            (await client.RunningBalanceAsync(account), await client.RunningBalanceAsync(discount), await client.RunningBalanceAsync(treasury), await client.RunningBalanceAsync(purchases)));
    }

    [Fact]
    public async Task Inventory_value_history_of_a_period_before_a_purchase_is_empty()
    {
        var client = await api.SignedInClientAsync();
        var (_, account) = await client.SupplierAsync("مورد الهيل");
        var (item, piece, _) = await client.BoxedItemAsync("هيل", "650");
        // The purchase is dated today, so yesterday's period holds no movement.
        await client.PurchaseAsync(account, item, piece, 5m, 4m, 0m);

        using var scope = api.Services.CreateScope();
        var yesterday = DateTime.Today.AddDays(-1);
        // The repository is called directly through the unit of work, and both values of the pair
        // it returns are 0.
        Assert.Equal((0m, 0m), await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().InventoryDetailAccountingHistories
            .GetInventoryDetailAccountingHistoryAsync(new Core.Models.ProfitReports.FilterModel { StartDate = yesterday, EndDate = yesterday }));
    }
}
