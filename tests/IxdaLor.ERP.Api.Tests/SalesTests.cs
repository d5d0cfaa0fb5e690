/*
 * Drives sales through the Api and checks, after each step, the stock left in the inventory, the
 * balances of the affected accounts, and what the list and read endpoints report. ShopAsync gives
 * each test its own customer, item and stock, so the tests share one ApiFactory without touching
 * each other's figures. Invoice builds a one-line invoice body. Trial balance checks compare
 * snapshots taken before and after, because other tests post to the same accounts. Some checks
 * bypass HTTP and query ERPDbContext or call business classes built inside a service scope.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Infrastructure;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// Sales invoices, certified at once or kept as drafts, and the tajir cart: each lowers the stock
/// and posts its value when certified.
/// </summary>
public class SalesTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    /// <summary>
    /// A customer allowed 1000 on credit, and a boxed item with 10 boxes (120 pieces) in stock.
    /// </summary>
    private static async Task<(JsonNode Customer, string Item, string Piece, string Box, string Inventory, string Treasury)> ShopAsync(HttpClient client, string customer, string item)
    {
        // Number is taken from the list endpoint's maxNumber.
        await client.PostOkAsync("api/Customer", new
        {
            Name = customer, AllowedValue = 1000m, MaximumPaymentPeriod = 30, Number = (int)(await client.GetOkAsync("api/Customer"))["maxNumber"]!,
            PhoneNumber = "0912345678", IsActive = true, IsCompletedData = true, StartDate = Books.Today
        });
        // Single needs the customer name to be unique, which is why each test passes its own name.
        var account = (await client.GetOkAsync("api/SalesInvoice/search-accounts?name=" + Uri.EscapeDataString(customer))).AsArray().Single()!;
        // The barcode is built from the item name's length followed by "55", so a three-letter
        // name gives "355".
        var (id, piece, box) = await client.BoxedItemAsync(item, item.Length.ToString() + "55");
        var (_, supplier) = await client.SupplierAsync("مورد " + item);
        // Buying 10 boxes at 100 is what puts the stock in place, and the returned id is the
        // inventory that holds it.
        var inventory = await client.PurchaseAsync(supplier, id, box, 10m, 100m, 0m);
        // The treasury is looked up in the sales preload, so invoices pay into the account whose
        // balance the tests read back.
        var treasury = Books.IdOf((await client.GetOkAsync("api/SalesInvoice/preload"))["paymentAccounts"]!, Books.Treasury);
        return (account, id, piece, box, inventory, treasury);
    }

    /// <summary>
    /// Type follows the payment: 2 when nothing is paid, otherwise 1. UserId defaults to the empty
    /// Guid, which the draft endpoint refuses with CurrentUserNotFound.
    /// </summary>
    private static object Invoice(JsonNode customer, string item, string unit, decimal quantity, decimal price, decimal paid, string inventory, string treasury, string? user = null)
        => new
        {
            UserId = user ?? Guid.Empty.ToString(), Type = paid == 0m ? 2 : 1, TotalValue = quantity * price, NetValue = quantity * price, PaidValue = paid, Date = Books.Now,
            InventoryId = inventory, PaymentAccountId = treasury, TargetAccount = customer,
            InvoiceDetails = new[] { new { ItemId = item, MeasureUnitId = unit, Quantity = quantity, Price = price, TotalPrice = quantity * price, NetValue = quantity * price } }
        };

    [Fact]
    public async Task Account_search_is_refused_to_a_user_without_a_sales_permission()
    {
        var client = await api.SignedInClientAsync();
        // The group holds only ViewUser and no sales permission.
        var group = await client.PostOkAsync("api/Group", new { Name = "أمناء المخزن", PermissionNames = new[] { "ViewUser" } });
        var branch = AdminCalls.KeyOf(await AdminCalls.ListAsync(client.GetAsync("api/Department")), "01 - الادارة الرئيسية");
        await client.PostOkAsync("api/User", new { Name = "أمين مخزن", Number = 80, Password = "Store-123", GroupId = group["id"], DepartmentId = branch });
        var clerk = api.CreateClient();
        ApiFactory.Authorize(clerk, (string)(await ApiFactory.LoginAsync(clerk, "أمين مخزن", "Store-123"))["model"]!["token"]!);
        ApiFactory.Authorize(clerk, (string)(await ApiFactory.ChangePasswordAsync(clerk, "Store-123", "Store-456"))["model"]!);

        // Even a search with an empty name is refused for this user.
        await Books.RefusedAsync(clerk.GetAsync("api/SalesInvoice/search-accounts?name="));
    }

    [Fact]
    public async Task Certified_sale_lowers_the_stock_takes_the_payment_and_charges_the_customer_the_rest()
    {
        var client = await api.SignedInClientAsync();
        var (customer, item, piece, box, inventory, treasury) = await ShopAsync(client, "زبون سالم", "أرز");
        // The snapshot is taken before the sale because the trial balance accounts are shared with
        // other tests.
        var before = await client.TrialBalanceAsync();
        var sale = (await client.GetOkAsync("api/SalesInvoice/preload"))["inventories"]!.AsArray();
        Assert.Contains(sale, i => (string)i!["id"]! == inventory);

        // Mixed units: 1 box at 120 plus 5 pieces at 11 makes 175, of which 100 is paid and 75 is
        // left on credit.
        var answer = await client.PostOkAsync("api/SalesInvoice", new
        {
            Type = 2, TotalValue = 175m, NetValue = 175m, PaidValue = 100m, Date = Books.Now, InventoryId = inventory, PaymentAccountId = treasury, TargetAccount = customer,
            InvoiceDetails = new[]
            {
                new { ItemId = item, MeasureUnitId = box, Quantity = 1m, Price = 120m, TotalPrice = 120m, NetValue = 120m },
                new { ItemId = item, MeasureUnitId = piece, Quantity = 5m, Price = 11m, TotalPrice = 55m, NetValue = 55m }
            }
        });

        var quantity = await client.GetOkAsync($"api/SalesInvoice/item-quantity?inventoryId={inventory}&itemId={item}");
        // 1 box of 12 pieces plus 5 pieces takes 17 from 120, leaving 103. That is shown as 8
        // boxes (96 pieces) and 7 pieces.
        Assert.Equal((103m, 8, 7m), ((decimal)quantity["availableQuantity"]!, (int)quantity["boxQuantity"]!, (decimal)quantity["piceQuantity"]!));
        var after = await client.TrialBalanceAsync();
        // Treasury 10201 rises by the 100 paid, 10301 rises by the 75 on credit, and 302 falls by
        // the full 175.
        Assert.Equal((before.GetValueOrDefault("10201") + 100m, before.GetValueOrDefault("10301") + 75m, before.GetValueOrDefault("302") - 175m), (after["10201"], after["10301"], after["302"]));
        // The customer is new, so its whole balance is this sale's 75.
        Assert.Equal(75m, await client.BalanceAsync((string)customer["accountId"]!));
        using (var scope = api.Services.CreateScope())
        {
            // The daily sales report is called directly on the business class, with parameters
            // built from the scope and the signed-in client.
            var daily = await new SalesReportBusiness(ApiFactory.WpfParameters(scope, client))
                .GetDailySalesReportAsync(new Core.Models.SalesInvoiceDetail.FilterModel { StartDate = DateTime.Today, EndDate = DateTime.Today });
            // The item's row must appear exactly once, and its barcode may be either of the two
            // values.
            Assert.Contains(daily.Model.Single(r => r.ItemName == "أرز").ItemBarcode, new[] { "3551", "35512" });
        }

        var listed = (await client.GetOkAsync($"api/SalesInvoice/filter?StartDate={Books.Today}&EndDate={Books.Today}")).AsArray()
            .Single(i => (string)i!["targetAccountName"]! == "زبون سالم")!;
        // The listing shows the invoice as certified, with the number that the post returned as
        // key.
        Assert.Equal((175m, 100m, true, (int)answer["key"]!), ((decimal)listed["netValue"]!, (decimal)listed["paidValue"]!, (bool)listed["isCertified"]!, (int)listed["number"]!));
        var read = await client.GetOkAsync($"api/SalesInvoice/{listed["id"]}");
        // Quantities are ordered before comparing, so the order in which the lines come back does
        // not matter.
        Assert.Equal(new[] { 1m, 5m }, read["invoiceDetails"]!.AsArray().Select(d => (decimal)d!["quantity"]!).Order());
        // 50 boxes are 600 pieces against 103 left, so the sale is refused.
        Assert.Equal(Messages.ItemQuantityNotAvailable,
            await Books.RefusedAsync(client.PostAsJsonAsync("api/SalesInvoice", Invoice(customer, item, box, 50m, 110m, 0m, inventory, treasury))));
    }

    [Fact]
    public async Task Draft_is_kept_out_of_stock_and_books_until_it_is_certified_and_can_be_edited_or_deleted_before()
    {
        var client = await api.SignedInClientAsync();
        var (customer, item, piece, _, inventory, treasury) = await ShopAsync(client, "زبون جمال", "دقيق");
        var user = client.UserId();
        // A draft needs the real user id, and the draft's id comes back in value.
        var draft = await client.PostOkAsync("api/SalesInvoice/draft", Invoice(customer, item, piece, 3m, 10m, 0m, inventory, treasury, user));
        var id = (string)draft["value"]!;
        var read = await client.GetOkAsync($"api/SalesInvoice/{id}");
        // A draft is not certified and takes nothing from stock, which stays at 120.
        Assert.Equal((false, 120m), ((bool)read["isCertified"]!, await client.QuantityAsync(inventory, item)));

        // The edit body is the invoice as a JSON node with the draft's Id and its existing line's
        // Id added, so the same line changes from 3 to 4 pieces.
        var edit = System.Text.Json.JsonSerializer.SerializeToNode(Invoice(customer, item, piece, 4m, 10m, 0m, inventory, treasury, user))!;
        edit["Id"] = id;
        edit["InvoiceDetails"]![0]!["Id"] = (string)read["invoiceDetails"]![0]!["id"]!;
        await Books.OkAsync(client.PutAsJsonAsync("api/SalesInvoice/draft", edit));
        // 4 pieces at 10 give a net value of 40.
        Assert.Equal(40m, (decimal)(await client.GetOkAsync($"api/SalesInvoice/{id}"))["netValue"]!);

        var before = await client.TrialBalanceAsync();
        // Certifying takes the 4 pieces out of stock: 120 - 4 = 116.
        await client.PostOkAsync($"api/SalesInvoice/{id}/certify", Invoice(customer, item, piece, 4m, 10m, 0m, inventory, treasury, user));
        Assert.Equal(116m, await client.QuantityAsync(inventory, item));
        var after = await client.TrialBalanceAsync();
        // Nothing is paid, so 10301 rises by 40 and 302 falls by 40.
        Assert.Equal((before.GetValueOrDefault("10301") + 40m, before.GetValueOrDefault("302") - 40m), (after["10301"], after["302"]));
        // A second certify is refused, and deleting a certified invoice through the draft endpoint
        // is refused too.
        Assert.Equal("الفاتورة معتمدة بالفعل.", await Books.RefusedAsync(client.PostAsJsonAsync($"api/SalesInvoice/{id}/certify", Invoice(customer, item, piece, 4m, 10m, 0m, inventory, treasury, user))));
        Assert.Equal("حذف المسودات فقط — للفواتير المعتمدة استخدم الإلغاء (Reverse).", await Books.RefusedAsync(client.DeleteAsync($"api/SalesInvoice/draft/{id}")));

        // A fresh draft can be deleted, and reading it afterwards reports that it is not found.
        var other = (string)(await client.PostOkAsync("api/SalesInvoice/draft", Invoice(customer, item, piece, 2m, 10m, 0m, inventory, treasury, user)))["value"]!;
        await Books.OkAsync(client.DeleteAsync($"api/SalesInvoice/draft/{other}"));
        Assert.Equal(Messages.SaleInvoiceNotFound, await Books.RefusedAsync(client.GetAsync($"api/SalesInvoice/{other}")));
        // Without a user the invoice carries the empty Guid, and the draft is refused.
        Assert.Equal(Messages.CurrentUserNotFound, await Books.RefusedAsync(client.PostAsJsonAsync("api/SalesInvoice/draft", Invoice(customer, item, piece, 1m, 10m, 0m, inventory, treasury))));
    }

    [Fact]
    public async Task Return_of_a_certified_sale_puts_the_stock_back_credits_the_customer_and_is_listed()
    {
        var client = await api.SignedInClientAsync();
        var (customer, item, _, box, inventory, treasury) = await ShopAsync(client, "زبون راجع", "زيتون");
        // 2 boxes at 110 on credit: stock falls to 96 and the customer owes 220.
        await client.PostOkAsync("api/SalesInvoice", Invoice(customer, item, box, 2m, 110m, 0m, inventory, treasury));
        var sale = (await client.GetOkAsync($"api/SalesInvoice/filter?StartDate={Books.Today}&EndDate={Books.Today}")).AsArray().Single(i => (string)i!["targetAccountName"]! == "زبون راجع")!;
        // The return must point at a line of the sale, so the line's id is read from the invoice.
        var line = (string)(await client.GetOkAsync($"api/SalesInvoice/{sale["id"]}"))["invoiceDetails"]![0]!["id"]!;
        var number = (int)(await client.GetOkAsync("api/RecoveredSale/preload"))["maxNumber"]!;

        await client.PostOkAsync("api/RecoveredSale", new
        {
            SalesInvoiceId = (string)sale["id"]!, Number = number, Date = Books.Now, Total = 110m, PaymentAccountId = treasury,
            RecoveredDetails = new[] { new { SalesDetailId = line, Item = new { Key = item, Value = "زيتون" }, MeasureUnit = new { Key = box, Value = "صندوق" }, Quantity = 1m, Price = 110m, TotalPrice = 110m } }
        });

        // One box comes back, so stock is 96 + 12 = 108 and the customer's 220 falls to 110.
        Assert.Equal((108m, 110m), (await client.QuantityAsync(inventory, item), await client.BalanceAsync((string)customer["accountId"]!)));
        // The return is found by its sale's number and carries its own number and total.
        var listed = (await client.GetOkAsync($"api/RecoveredSale?StartDate={Books.Today}&EndDate={Books.Today}")).AsArray().Single(r => (int)r!["salesInvoiceNumber"]! == (int)sale["number"]!)!;
        Assert.Equal((number, 110m), ((int)listed["number"]!, (decimal)listed["total"]!));
    }

    [Fact]
    public async Task Cash_return_with_no_session_refunds_from_the_treasury_in_the_cashiers_session_and_is_edited()
    {
        var client = await api.SignedInClientAsync();
        var (customer, item, _, box, inventory, treasury) = await ShopAsync(client, "زبون مسترد نقدا", "تمر");
        await client.PostOkAsync("api/SalesInvoice", Invoice(customer, item, box, 2m, 110m, 0m, inventory, treasury));
        var sale = (await client.GetOkAsync($"api/SalesInvoice/filter?StartDate={Books.Today}&EndDate={Books.Today}")).AsArray().Single(i => (string)i!["targetAccountName"]! == "زبون مسترد نقدا")!;
        var line = (string)(await client.GetOkAsync($"api/SalesInvoice/{sale["id"]}"))["invoiceDetails"]![0]!["id"]!;
        var number = (int)(await client.GetOkAsync("api/RecoveredSale/preload"))["maxNumber"]!;
        // The treasury balance is kept here to measure the refund against.
        var cash = await client.BalanceAsync(treasury);

        await client.PostOkAsync("api/RecoveredSale", new
        {
            SalesInvoiceId = (string)sale["id"]!, Number = number, Date = Books.Now, Total = 110m, PaidValue = 40m, PaymentAccountId = treasury,
            RecoveredDetails = new[] { new { SalesDetailId = line, Item = new { Key = item, Value = "تمر" }, MeasureUnit = new { Key = box, Value = "صندوق" }, Quantity = 1m, Price = 110m, TotalPrice = 110m } }
        });
        // Of the 110 returned, 40 is paid out, so the customer is at 220 - 110 + 40 = 150 and the
        // treasury is down 40.
        Assert.Equal((108m, 150m, cash - 40m), (await client.QuantityAsync(inventory, item), await client.BalanceAsync((string)customer["accountId"]!), await client.BalanceAsync(treasury)));

        var id = (string)(await client.GetOkAsync($"api/RecoveredSale?StartDate={Books.Today}&EndDate={Books.Today}")).AsArray().Single(r => (int)r!["number"]! == number)!["id"]!;
        // The edit sends no lines and only raises the payment to 60. Stock stays at 108, the
        // customer goes to 170, and the treasury is down 60 in all.
        await Books.OkAsync(client.PutAsJsonAsync("api/RecoveredSale", new { Id = id, Number = number, Date = Books.Now, Total = 110m, PaidValue = 60m, PaymentAccountId = treasury }));
        Assert.Equal((108m, 170m, cash - 60m), (await client.QuantityAsync(inventory, item), await client.BalanceAsync((string)customer["accountId"]!), await client.BalanceAsync(treasury)));
        using var scope = api.Services.CreateScope();
        // The cashier's open session holds -40 for the first refund and -20 for the edit's
        // difference, not a second -60.
        Assert.Equal(new[] { -40m, -20m }, await scope.ServiceProvider.GetRequiredService<ERPDbContext>().SessionDetails
            .Where(d => d.OperationNumber == number && d.OperationType == OperationType.RecoveredSale && d.Session.UserId == Guid.Parse(client.UserId()) && d.Session.EndDate == null)
            .Select(d => d.Value).OrderBy(v => v).ToArrayAsync());
    }

    [Fact]
    public async Task Manual_return_enters_the_goods_as_a_new_batch_and_credits_the_customer()
    {
        var client = await api.SignedInClientAsync();
        var (customer, item, _, _, inventory, _) = await ShopAsync(client, "زبون بلا فاتورة", "برتقال");
        // The box is the unit holding 12 pieces, found among the item's own units.
        var box = (string)(await client.GetOkAsync($"api/Item/{item}"))["itemMeasureUnits"]!.AsArray().Single(u => (int)u!["quantity"]! == 12)!["id"]!;
        // The setting is switched on for this post and deleted right after, so it does not stay on
        // for the other tests.
        await Books.OkAsync(client.PutAsJsonAsync("api/Setting", new { Key = "ManualRecoveredSale.Enabled", Value = "true" }));
        var created = await client.PostOkAsync("api/ManualRecoveredSale", new
        {
            Number = 1, Date = Books.Now, Total = 220m, TargetAccountId = (string)customer["accountId"]!, InventoryId = inventory, UserId = client.UserId(),
            Details = new[] { new { ItemMeasureUnitId = box, Quantity = 2m, Price = 110m } }
        });
        await Books.OkAsync(client.DeleteAsync("api/Setting?key=ManualRecoveredSale.Enabled"));

        // 2 boxes come in as 24 pieces, giving 120 + 24 = 144, and the customer is credited to
        // -220.
        Assert.Equal((144m, -220m), (await client.QuantityAsync(inventory, item), await client.BalanceAsync((string)customer["accountId"]!)));
        var line = (await client.GetOkAsync($"api/ManualRecoveredSale/{created["id"]}/details")).AsArray().Single()!;
        Assert.Equal(("برتقال", 2m, 220m), ((string)line["item"]!, (decimal)line["quantity"]!, (decimal)line["totalPrice"]!));
    }

    [Fact]
    public async Task Reversed_sale_puts_its_stock_back_and_undoes_its_entries_once()
    {
        var client = await api.SignedInClientAsync();
        var (customer, item, _, box, inventory, treasury) = await ShopAsync(client, "زبون ملغاة فاتورته", "بن");
        var before = await client.TrialBalanceAsync();
        // 3 boxes at 110 with 100 paid, so the sale moves 10201, 10301 and 302.
        await client.PostOkAsync("api/SalesInvoice", Invoice(customer, item, box, 3m, 110m, 100m, inventory, treasury));
        var number = (int)(await client.GetOkAsync($"api/SalesInvoice/filter?StartDate={Books.Today}&EndDate={Books.Today}")).AsArray()
            .Single(i => (string)i!["targetAccountName"]! == "زبون ملغاة فاتورته")!["number"]!;

        // Reversal is addressed by the invoice number, not by its id.
        await client.PostOkAsync($"api/SalesInvoice/{number}/reverse", new { });

        // The 36 pieces sold come back, so stock is 120 again.
        Assert.Equal(120m, await client.QuantityAsync(inventory, item));
        var after = await client.TrialBalanceAsync();
        // GetValueOrDefault on both sides treats a missing account as zero, so all three balances
        // must equal their values from before the sale.
        Assert.Equal((before.GetValueOrDefault("10201"), before.GetValueOrDefault("10301"), before.GetValueOrDefault("302")), (after.GetValueOrDefault("10201"), after.GetValueOrDefault("10301"), after.GetValueOrDefault("302")));
        // A second reversal is refused with a message that names the invoice number.
        Assert.Equal($"فاتورة المبيعات رقم {number} تم إلغاؤها مسبقاً", await Books.RefusedAsync(client.PostAsync($"api/SalesInvoice/{number}/reverse", null)));
    }

    [Fact]
    public async Task Draft_certified_with_a_payment_posts_it_to_the_treasury_and_the_cashiers_open_session()
    {
        var client = await api.SignedInClientAsync();
        var (customer, item, piece, _, inventory, treasury) = await ShopAsync(client, "زبون سعيد", "مشمش");
        var user = client.UserId();
        var id = (string)(await client.PostOkAsync("api/SalesInvoice/draft", Invoice(customer, item, piece, 3m, 10m, 0m, inventory, treasury, user)))["value"]!;
        var before = await client.TrialBalanceAsync();

        // Certifies with 20 paid on 3 pieces at 10, and the invoice number comes back as key.
        var number = (int)(await client.PostOkAsync($"api/SalesInvoice/{id}/certify", Invoice(customer, item, piece, 3m, 10m, 20m, inventory, treasury, user)))["key"]!;

        // Stock is 120 - 3 = 117, and the customer owes 30 - 20 = 10.
        Assert.Equal((117m, 10m), (await client.QuantityAsync(inventory, item), await client.BalanceAsync((string)customer["accountId"]!)));
        Assert.Equal(before.GetValueOrDefault("10201") + 20m, (await client.TrialBalanceAsync())["10201"]);
        using var scope = api.Services.CreateScope();
        // Exactly one entry of 20 sits in the user's open session for this invoice number.
        Assert.Equal(20m, await scope.ServiceProvider.GetRequiredService<ERPDbContext>().SessionDetails
            .Where(d => d.OperationNumber == number && d.Session.UserId == Guid.Parse(user) && d.Session.EndDate == null).Select(d => d.Value).SingleAsync());
    }

    [Fact]
    public async Task Draft_of_a_sales_rep_certified_gives_the_rep_the_commission()
    {
        var client = await api.SignedInClientAsync();
        var (customer, item, piece, _, inventory, treasury) = await ShopAsync(client, "زبون المندوب", "كمون");
        var preload = await client.GetOkAsync("api/Marketer/preload");
        await client.PostOkAsync("api/Marketer", new
        {
            Name = "مندوب خالد", Number = (int)preload["number"]!, PhoneNumber = "0922222224", IsActive = true, StartDate = Books.Today,
            StreetId = (string)(await client.GetOkAsync("api/Place?type=4")).AsArray()[0]!["id"]!, MarketingAreaId = (string)preload["cities"]![0]!["key"]!, Classification = 1
        });
        // The rep's account id is found by name after the marketer is created.
        var rep = await client.AccountNamedAsync("مندوب خالد");
        var invoice = System.Text.Json.JsonSerializer.SerializeToNode(Invoice(customer, item, piece, 5m, 10m, 50m, inventory, treasury, client.UserId()))!;
        // The rep and the commission are set on the JSON node because Invoice has no such fields.
        invoice["MarketerAccount"] = new JsonObject { ["AccountId"] = rep, ["Name"] = "مندوب خالد", ["Type"] = 2 };
        invoice["OrdersCommission"] = 10m;
        var id = (string)(await client.PostOkAsync("api/SalesInvoice/draft", invoice))["value"]!;

        // The same body, rep included, is posted when certifying.
        await client.PostOkAsync($"api/SalesInvoice/{id}/certify", invoice);

        var commission = (await client.GetOkAsync("api/CustomerCommission"))["commissions"]!.AsArray().Single(c => (string)c!["account"]!["key"]! == rep)!;
        // OrdersCommission 10 on a net of 50 gives the rep a commission of 5.
        Assert.Equal(5m, (decimal)commission["commissionValue"]!);
    }

    [Fact]
    public async Task Cart_becomes_a_cash_customer_draft_at_the_items_prices_once_per_client_request()
    {
        var client = await api.SignedInClientAsync();
        var (_, item, _, box, inventory, _) = await ShopAsync(client, "زبون التاجر", "شعير");
        // Every call repeats the same line and the same ClientRequestId, so a second post is the
        // same request. The lines argument sets how many lines there are, with 0 giving an empty
        // cart.
        object Cart(int lines) => new { Lines = Enumerable.Repeat(new { ItemId = item, MeasureUnitId = box, Quantity = 2m }, lines), ClientRequestId = "tajir-1" };

        var cart = await client.PostOkAsync("api/SalesInvoice/cart", Cart(1));
        // The request carries no price. The 110 per box comes from the item, making 2 x 110 = 220,
        // and the first post is not a duplicate.
        Assert.Equal((220m, false, 110m), ((decimal)cart["total"]!, (bool)cart["duplicate"]!, (decimal)cart["lines"]![0]!["price"]!));
        var again = await client.PostOkAsync("api/SalesInvoice/cart", Cart(1));
        // The repeated request returns the first draft's id and is marked as a duplicate instead
        // of creating another draft.
        Assert.Equal(((string)cart["id"]!, true), ((string)again["id"]!, (bool)again["duplicate"]!));

        var status = await client.GetOkAsync($"api/SalesInvoice/cart/{cart["id"]}");
        Assert.Equal(((int)cart["number"]!, false, 220m), ((int)status["number"]!, (bool)status["isCertified"]!, (decimal)status["total"]!));
        // The cart is an uncertified draft, so stock stays at 120.
        Assert.Equal(120m, await client.QuantityAsync(inventory, item));
        Assert.Equal("السلة فارغة", await Books.RefusedAsync(client.PostAsJsonAsync("api/SalesInvoice/cart", Cart(0))));
    }

    [Fact]
    public async Task Return_opened_for_edit_gives_each_line_its_invoice_line_and_units_beside_the_invoices_returnable_lines()
    {
        var client = await api.SignedInClientAsync();
        var (customer, item, piece, box, inventory, treasury) = await ShopAsync(client, "زبون معدل", "عدس");
        // 1 box at 120 and 5 pieces at 10, all on credit, for a total of 170.
        await client.PostOkAsync("api/SalesInvoice", new
        {
            Type = 2, TotalValue = 170m, NetValue = 170m, PaidValue = 0m, Date = Books.Now, InventoryId = inventory, PaymentAccountId = treasury, TargetAccount = customer,
            InvoiceDetails = new[]
            {
                new { ItemId = item, MeasureUnitId = box, Quantity = 1m, Price = 120m, TotalPrice = 120m, NetValue = 120m },
                new { ItemId = item, MeasureUnitId = piece, Quantity = 5m, Price = 10m, TotalPrice = 50m, NetValue = 50m }
            }
        });
        var sale = (string)(await client.GetOkAsync($"api/SalesInvoice/filter?StartDate={Books.Today}&EndDate={Books.Today}")).AsArray().Single(i => (string)i!["targetAccountName"]! == "زبون معدل")!["id"]!;
        // Lines are keyed by quantity: 1 for the box line and 5 for the piece line. The two
        // quantities differ, so the keys are unique.
        var lines = (await client.GetOkAsync($"api/SalesInvoice/{sale}"))["invoiceDetails"]!.AsArray().ToDictionary(d => (decimal)d!["quantity"]!, d => (string)d!["id"]!);
        await client.PostOkAsync("api/RecoveredSale", new
        {
            SalesInvoiceId = sale, Number = (int)(await client.GetOkAsync("api/RecoveredSale/preload"))["maxNumber"]!, Date = Books.Now, Total = 120m, PaymentAccountId = treasury,
            RecoveredDetails = new[] { new { SalesDetailId = lines[1m], Item = new { Key = item, Value = "عدس" }, MeasureUnit = new { Key = box, Value = "صندوق" }, Quantity = 1m, Price = 120m, TotalPrice = 120m } }
        });
        var id = (await client.GetOkAsync($"api/RecoveredSale?StartDate={Books.Today}&EndDate={Books.Today}")).AsArray().Single(r => (string)r!["targetAccount"]! == "زبون معدل")!["id"]!;

        var read = await client.GetOkAsync($"api/RecoveredSale/{id}");
        var line = read["recoveredSalesDetails"]!.AsArray().Single()!;
        // The return line reads back with its sale, its invoice line, the box unit and quantity 1.
        Assert.Equal((sale, lines[1m], box, 1m), ((string)line["salesInvoiceId"]!, (string)line["salesDetailId"]!, (string)line["measureUnit"]!["key"]!, (decimal)line["quantity"]!));
        // measureUnites, as the response spells it, lists both of the item's units, and both sides
        // are ordered before comparing.
        Assert.Equal(new[] { box, piece }.Order(), line["measureUnites"]!.AsArray().Select(u => (string)u!["id"]!).Order());
        // salesDetails lists every line of the invoice with its quantity, the returned line
        // included.
        Assert.Equal(new[] { (lines[1m], 1m), (lines[5m], 5m) }.Order(), read["salesDetails"]!.AsArray().Select(d => ((string)d!["salesDetailId"]!, (decimal)d["quantity"]!)).Order());
    }

    [Fact]
    public async Task Session_report_of_a_session_that_does_not_exist_is_not_found()
    {
        var client = await api.SignedInClientAsync();
        using var scope = api.Services.CreateScope();

        // Called directly on the business class with a random id that matches no session.
        var report = await new SessionBusiness(ApiFactory.WpfParameters(scope, client)).GetSessionReportAsync(Guid.NewGuid());

        Assert.Equal((ResponseState.NotFound, Messages.SessionNotFound), (report.State, report.Message));
    }

    [Fact]
    public async Task Reversed_sale_brings_the_running_balances_of_its_accounts_back()
    {
        var client = await api.SignedInClientAsync();
        var (customer, item, _, box, inventory, treasury) = await ShopAsync(client, "زبون رصيده يعود", "هيل");
        var (account, sales) = ((string)customer["accountId"]!, await client.AccountNamedAsync(Titles.Sales));
        // 2 boxes at 80 make 160 with 100 paid, so the customer owes 60.
        var number = (int)(await client.PostOkAsync("api/SalesInvoice", Invoice(customer, item, box, 2m, 80m, 100m, inventory, treasury)))["key"]!;
        // Running balances after the sale are kept to compare the reversal against.
        var (treasurySold, salesSold) = (await client.RunningBalanceAsync(treasury), await client.RunningBalanceAsync(sales));

        await client.PostOkAsync($"api/SalesInvoice/{number}/reverse", new { });

        // The reversal clears the new customer's balance to 0, takes the 100 back out of the
        // treasury and adds 160 back to sales.
        Assert.Equal((0m, treasurySold - 100m, salesSold + 160m),
            (await client.RunningBalanceAsync(account), await client.RunningBalanceAsync(treasury), await client.RunningBalanceAsync(sales)));
    }

    [Fact]
    public async Task Return_in_pieces_of_a_box_line_opens_for_edit_with_that_line_and_its_edit_moves_the_stock()
    {
        var client = await api.SignedInClientAsync();
        var (customer, item, piece, box, inventory, treasury) = await ShopAsync(client, "زبون بالقطعة", "فستق");
        // 1 box at 120 on credit leaves 108 pieces.
        await client.PostOkAsync("api/SalesInvoice", Invoice(customer, item, box, 1m, 120m, 0m, inventory, treasury));
        var sale = (string)(await client.GetOkAsync($"api/SalesInvoice/filter?StartDate={Books.Today}&EndDate={Books.Today}")).AsArray().Single(i => (string)i!["targetAccountName"]! == "زبون بالقطعة")!["id"]!;
        var boxLine = (string)(await client.GetOkAsync($"api/SalesInvoice/{sale}"))["invoiceDetails"]![0]!["id"]!;
        var number = (int)(await client.GetOkAsync("api/RecoveredSale/preload"))["maxNumber"]!;
        // Pieces are returned against a line that was sold in boxes, so the return's unit differs
        // from the line's unit.
        await client.PostOkAsync("api/RecoveredSale", new
        {
            SalesInvoiceId = sale, Number = number, Date = Books.Now, Total = 30m, PaymentAccountId = treasury,
            RecoveredDetails = new[] { new { SalesDetailId = boxLine, Item = new { Key = item, Value = "فستق" }, MeasureUnit = new { Key = piece, Value = "قطعة" }, Quantity = 3m, Price = 10m, TotalPrice = 30m } }
        });
        var id = (string)(await client.GetOkAsync($"api/RecoveredSale?StartDate={Books.Today}&EndDate={Books.Today}")).AsArray().Single(r => (int)r!["number"]! == number)!["id"]!;

        var line = (await client.GetOkAsync($"api/RecoveredSale/{id}"))["recoveredSalesDetails"]!.AsArray().Single()!;
        // When the return is read back, its line still points at the box line.
        Assert.Equal(boxLine, (string)line["salesDetailId"]!);
        // The edit from 3 to 4 pieces sends back the line's own Id, item and unit as read.
        await Books.OkAsync(client.PutAsJsonAsync("api/RecoveredSale", new
        {
            Id = id, SalesInvoiceId = sale, Number = number, Date = Books.Now, Total = 40m, PaymentAccountId = treasury,
            RecoveredDetails = new[] { new { Id = (string)line["id"]!, SalesDetailId = (string)line["salesDetailId"]!, Item = line["item"], MeasureUnit = line["measureUnit"], Quantity = 4m, Price = 10m, TotalPrice = 40m } }
        }));
        // Stock is 108 + 4 = 112 and the customer owes 120 - 40 = 80, so the edit moved one more
        // piece, not four.
        Assert.Equal((112m, 80m), (await client.QuantityAsync(inventory, item), await client.BalanceAsync((string)customer["accountId"]!)));
    }
}
