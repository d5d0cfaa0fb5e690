/*
 * Checks warehouses and the operations that change stock in them by calling the API through
 * signed-in clients from the shared ApiFactory fixture. The operations covered are counts
 * (adjustments), damage, moves between warehouses, internal sales to another branch and
 * manufacturing. Each test buys a fresh boxed item with its own name and barcode through
 * BoughtAsync and finds its batch through BatchAsync. It then posts an operation and reads
 * quantities, batch prices, listings, ledgers or the trial balance back. Stock is checked in
 * pieces, with 12 pieces to a box, and values follow from the price of 100 a box, so one piece
 * costs 100/12.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// Warehouses and what moves stock inside them: adjustments, internal sales to another branch and
/// manufacturing.
/// </summary>
public class StockTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    /// <summary>
    /// A boxed item with 10 boxes (120 pieces) bought at 100 a box into the default inventory.
    /// </summary>
    private static async Task<(string Item, string Piece, string Box, string Inventory)> BoughtAsync(HttpClient client, string name, string barcode)
    {
        // The returned piece and box unit ids let callers size later operations in either unit.
        var (item, piece, box) = await client.BoxedItemAsync(name, barcode);
        var (_, account) = await client.SupplierAsync("مورد " + name);
        // PurchaseAsync's result is used as the inventory the goods went into, so every later
        // quantity and batch lookup for this item targets it.
        return (item, piece, box, await client.PurchaseAsync(account, item, box, 10m, 100m, 0m));
    }

    /// <summary>
    /// Lists every batch in the inventory and picks the one for this item. Single throws when the
    /// item has no batch or more than one there, so callers depend on one purchase making exactly
    /// one batch.
    /// </summary>
    private static async Task<JsonNode> BatchAsync(HttpClient client, string inventory, string item)
        => (await client.GetOkAsync($"api/Inventory/details?SearchInventoryId={inventory}")).AsArray().Single(d => (string)d!["item"]!["key"]! == item)!;

    [Fact]
    public async Task Warehouse_is_created_read_updated_listed_and_deleted_unless_it_holds_stock()
    {
        var client = await api.SignedInClientAsync();
        // The main department is found by its display name and its key is the DepartmentId for the
        // new warehouse.
        var branch = (string)(await client.GetOkAsync("api/Inventory/preload"))["departments"]!.AsArray().First(d => (string)d!["value"]! == "الادارة الرئيسية")!["key"]!;
        // Create and update share this body and differ only in name and rent.
        object Warehouse(string name, decimal rent) => new { Name = name, PlaseId = "", Area = 120f, RentValue = rent, StartDate = Books.Today, DepartmentId = branch };
        var id = (string)(await client.PostOkAsync("api/Inventory", Warehouse("مخزن الميناء", 500m)))["id"]!;
        // The same name with a different rent is still refused with the name-exists text, so
        // uniqueness rests on the name alone.
        Assert.Equal("اسم المخزن موجود مسبقاً", await Books.RefusedAsync(client.PostAsJsonAsync("api/Inventory", Warehouse("مخزن الميناء", 1m))));

        await Books.OkAsync(client.PutAsJsonAsync($"api/Inventory/{id}", Warehouse("مخزن الميناء الجديد", 600m)));
        var read = await client.GetOkAsync($"api/Inventory/{id}");
        // A warehouse created this way is not the default one.
        Assert.Equal(("مخزن الميناء الجديد", 600m, false), ((string)read["name"]!, (decimal)read["rentValue"]!, (bool)read["isDefault"]!));
        Assert.Contains((await client.GetOkAsync("api/Inventory")).AsArray(), w => (string)w!["id"]! == id);
        Assert.Contains((await client.GetOkAsync("api/Inventory/preload"))["inventory"]!.AsArray(), w => (string)w!["id"]! == id);

        // After deletion a read is refused with InventoryNotFound, not answered with an empty
        // body.
        await Books.OkAsync(client.DeleteAsync($"api/Inventory/{id}"));
        Assert.Equal(Messages.InventoryNotFound, await Books.RefusedAsync(client.GetAsync($"api/Inventory/{id}")));
        var (item, _, _, inventory) = await BoughtAsync(client, "عدس", "100");
        var batch = await BatchAsync(client, inventory, item);
        // 10 boxes × 12 = 120 pieces. The purchase price is stored per piece, 100/12 ≈ 8.333, and
        // is compared to 10 decimal places.
        Assert.Equal(120m, (decimal)batch["quantity"]!);
        Assert.Equal(100m / 12, (decimal)batch["purchasePrice"]!, 10);
        // A warehouse that holds a batch cannot be deleted.
        Assert.Equal(Messages.InventoryHasItem, await Books.RefusedAsync(client.DeleteAsync($"api/Inventory/{inventory}")));
    }

    [Fact]
    public async Task Inventory_adjustments_set_a_batch_to_its_counted_quantity_and_value_the_difference()
    {
        var client = await api.SignedInClientAsync();
        var (item, _, _, inventory) = await BoughtAsync(client, "فول", "200");
        var batch = (string)(await BatchAsync(client, inventory, item))["id"]!;
        // The next adjustment number comes from the field "namber", spelled as the API returns it.
        var number = (int)(await client.GetOkAsync("api/InventoryAdjustment/preload"))["namber"]!;
        // Each adjustment line targets the item's single batch and gives the counted stock as
        // boxes plus loose pieces.
        object Line(int boxes, int pieces) => new { ItemId = item, InventoryId = inventory, InventoryDetailId = batch, SizingBoxQuantity = boxes, SizingPieceQuantity = pieces };

        // A count of 9 boxes and 2 pieces is 9 × 12 + 2 = 110 pieces, so the batch drops from 120
        // to 110.
        await Books.OkAsync(client.PostAsJsonAsync("api/InventoryAdjustment", new
        {
            UserId = client.UserId(), Note = "جرد", Date = Books.Now, Number = number, ItemDamageDetils = new[] { Line(9, 2) }
        }));
        Assert.Equal(110m, await client.QuantityAsync(inventory, item));
        // The v2 endpoint takes one detail instead of an array and no date. A count of 10 boxes
        // brings the batch back to 120.
        await Books.OkAsync(client.PostAsJsonAsync("api/InventoryAdjustment/v2", new { UserId = client.UserId(), Note = "جرد ثان", Number = number + 1, ItemDamageDetil = Line(10, 0) }));
        Assert.Equal(120m, await client.QuantityAsync(inventory, item));

        var listed = (await client.GetOkAsync("api/InventoryAdjustment")).AsArray();
        decimal Value(int n) => (decimal)listed.Single(a => (int)a!["number"]! == n)!["totalPrice"]!;
        // The value is the difference times the piece price: (110 − 120) × 100/12 = −1000/12 for
        // the first count, then (120 − 110) × 100/12 = +1000/12.
        Assert.Equal(-1000m / 12, Value(number), 10);
        Assert.Equal(1000m / 12, Value(number + 1), 10);
        var details = (await client.GetOkAsync($"api/InventoryAdjustment/{listed.Single(a => (int)a!["number"]! == number + 1)!["id"]}/details")).AsArray().Single()!;
        // oldQuantity is the batch quantity just before the second count, 110, left by the first
        // adjustment.
        Assert.Equal((10, 110m), ((int)details["sizingBoxQuantity"]!, (decimal)details["oldQuantity"]!));
        var row = (await client.GetOkAsync($"api/InventoryAdjustment/search-v3?InventoryId={inventory}"))["data"]!.AsArray().Single(r => (string)r!["item"]!["key"]! == item)!;
        // search-v3 reports the item as adjusted and shows its current 120 pieces.
        Assert.Equal((120m, true), ((decimal)row["availableQuantity"]!, (bool)row["itemAdjustment"]!));
        Assert.Contains((await client.GetOkAsync($"api/InventoryAdjustment/inventory-details?InventoryId={inventory}&Number={number}")).AsArray(),
            d => (string)d!["inventoryDetailId"]! == batch);

        // Sets the batch expiry directly, outside any adjustment. It is read back as a midnight
        // timestamp.
        await Books.OkAsync(client.PutAsync($"api/InventoryAdjustment/expiration-date?InventoryDetailId={batch}&ExpirationDate=2027-06-30", null));
        Assert.Equal("2027-06-30T00:00:00", (string)(await BatchAsync(client, inventory, item))["itemExpiryDate"]!);
        // The filter endpoints match on part of a name, so "مخزن" finds the default warehouse and
        // "الحبوب" finds the new locker.
        Assert.Contains((await client.GetOkAsync("api/InventoryAdjustment/filter-inventories?Name=" + Uri.EscapeDataString("مخزن"))).AsArray(), i => (string)i!["key"]! == inventory);
        var locker = (string)(await client.PostOkAsync("api/Locker", new { Name = "رف الحبوب" }))["id"]!;
        Assert.Equal(locker, (string)(await client.GetOkAsync("api/InventoryAdjustment/filter-lockers?Name=" + Uri.EscapeDataString("الحبوب"))).AsArray().Single()!["key"]!);
    }

    [Fact]
    public async Task Item_damage_takes_the_damaged_pieces_out_of_their_batch_at_its_purchase_price()
    {
        var client = await api.SignedInClientAsync();
        var (item, _, _, inventory) = await BoughtAsync(client, "سكر", "600");
        var preload = await client.GetOkAsync("api/ItemDamage/preload");
        Assert.Contains(preload["inventorys"]!.AsArray(), i => (string)i!["key"]! == inventory);
        var number = (int)preload["namber"]!;

        // The response body of the damage post is its total value.
        var total = await client.PostOkAsync("api/ItemDamage", new
        {
            UserId = client.UserId(), Note = "تلف بالرطوبة", Date = Books.Now, Number = number, ItemDamageDetils = new[]
            {
                new { ItemId = item, InventoryId = inventory, InventoryDetailId = (string)(await BatchAsync(client, inventory, item))["id"]!, SizingBoxQuantity = 1, SizingPieceQuantity = 6 }
            }
        });

        // 1 box + 6 pieces = 18 pieces, and 18 × 100/12 = 150. Stock falls from 120 to 102.
        Assert.Equal(150m, (decimal)total, 10);
        Assert.Equal(102m, await client.QuantityAsync(inventory, item));
        // The damage is listed under DamageState=1 with its note and total.
        var damage = (await client.GetOkAsync("api/ItemDamage/filter?DamageState=1")).AsArray().Single(d => (int)d!["number"]! == number)!;
        Assert.Equal("تلف بالرطوبة", (string)damage["note"]!);
        Assert.Equal(150m, (decimal)damage["totalPrice"]!, 10);
        // Posting a damage advances the next number offered by preload by one.
        Assert.Equal(number + 1, (int)(await client.GetOkAsync("api/ItemDamage/preload"))["namber"]!);
    }

    [Fact]
    public async Task Inventory_movement_moves_a_batch_to_another_warehouse_at_its_purchase_price()
    {
        var client = await api.SignedInClientAsync();
        var (item, _, _, inventory) = await BoughtAsync(client, "ملح", "700");
        var branch = (string)(await client.GetOkAsync("api/Inventory/preload"))["departments"]!.AsArray().First(d => (string)d!["value"]! == "الادارة الرئيسية")!["key"]!;
        // A second warehouse in the main department, given only the fields it needs, receives the
        // moved stock.
        var target = (string)(await client.PostOkAsync("api/Inventory", new { Name = "مخزن الصالة", StartDate = Books.Today, DepartmentId = branch }))["id"]!;
        var preload = await client.GetOkAsync("api/InventoryMovement/preload");
        Assert.Contains(preload["inventorys"]!.AsArray(), i => (string)i!["key"]! == target);
        var number = (int)preload["namber"]!;

        // The batch id travels as InvoiceDetailId. The box size is given by
        // SizingBoxMeasureUnitQuantity, so 2 × 12 + 3 = 27 pieces move, leaving 120 − 27 = 93 in
        // the source.
        await Books.OkAsync(client.PostAsJsonAsync("api/InventoryMovement", new
        {
            UserId = client.UserId(), FromInventoryId = inventory, ToInventoryId = target, Note = "نقل للصالة", Date = Books.Now, Number = number,
            InventoryMovementDetails = new[]
            {
                new { ItemId = item, InvoiceDetailId = (string)(await BatchAsync(client, inventory, item))["id"]!, SizingBoxQuantity = 2, SizingBoxMeasureUnitQuantity = 12, SizingPieceQuantity = 3 }
            }
        }));

        Assert.Equal((93m, 27m), (await client.QuantityAsync(inventory, item), await client.QuantityAsync(target, item)));
        // The batch made in the target keeps the source purchase price of 100/12 a piece.
        Assert.Equal(100m / 12, (decimal)(await BatchAsync(client, target, item))["purchasePrice"]!, 10);
        var moved = (await client.GetOkAsync($"api/InventoryMovement/filter?Number={number}")).AsArray().Single()!;
        // The source is listed under the default warehouse's name.
        Assert.Equal(("مخزن الافتراضي", "مخزن الصالة"), ((string)moved["fromInventoryName"]!, (string)moved["toInventoryName"]!));
    }

    [Fact]
    public async Task Internal_sale_moves_stock_to_the_other_branch_through_the_inter_branch_accounts()
    {
        var client = await api.SignedInClientAsync();
        var (item, _, _, inventory) = await BoughtAsync(client, "حمص", "300");
        // A new non-main branch is created under the department numbered "01" and gets its own
        // warehouse.
        var branch = (string)(await client.PostOkAsync("api/Department", new { Name = "فرع مصراتة", IsMain = false, ParentNumber = "01" }))["id"]!;
        var target = (string)(await client.PostOkAsync("api/Inventory", new { Name = "مخزن مصراتة", StartDate = Books.Today, DepartmentId = branch }))["id"]!;
        // The box unit is picked as the item's unit that holds 12 pieces.
        var box = (string)(await client.GetOkAsync($"api/Item/{item}"))["itemMeasureUnits"]!.AsArray().Single(u => (int)u!["quantity"]! == 12)!["id"]!;
        var currency = (string)(await client.GetOkAsync("api/PurchaseInvoice/preload"))["currencies"]![0]!["id"]!;
        // The target department is a parameter, so the same sale can be retried against a
        // department that does not own the target warehouse.
        object Sale(string to) => new
        {
            Date = Books.Now, Note = "تحويل للفرع", TargetDepartmentId = to, SourceInventoryId = inventory, TargetInventoryId = target, CurrencyId = currency,
            Items = new[] { new { ItemMeasureUnitId = box, Quantity = 2m, UnitPrice = 105m } }
        };
        // Balances are compared by difference, because other tests in the shared fixture post to
        // the same accounts. GetValueOrDefault covers an account that has no balance yet.
        var before = await client.TrialBalanceAsync();

        var invoices = await client.PostOkAsync("api/InternalSale", Sale(branch));

        // The response key is a non-empty Guid.
        Assert.NotEqual(Guid.Empty, (Guid)invoices["key"]!);
        // 2 boxes = 24 pieces leave the source (120 − 24 = 96) and arrive in the branch warehouse.
        Assert.Equal((96m, 24m), (await client.QuantityAsync(inventory, item), await client.QuantityAsync(target, item)));
        var after = await client.TrialBalanceAsync();
        // 2 boxes × 105 = 210. Across all branches, account 302 falls by 210 and account 10401
        // rises by 210.
        Assert.Equal((before.GetValueOrDefault("302") - 210m, before.GetValueOrDefault("10401") + 210m), (after["302"], after["10401"]));
        // Seen from the branch alone with crossBranches on, account 10401 holds −210.
        Assert.Equal(-210m, (await client.TrialBalanceAsync($"?departmentId={branch}&crossBranches=true"))["10401"]);
        // The first listed department that is not the new branch becomes the mismatching target.
        var main = (string)(await client.GetOkAsync("api/Inventory/preload"))["departments"]!.AsArray().First(d => (string)d!["key"]! != branch)!["key"]!;
        // Naming that department while the target warehouse belongs to the new branch is refused
        // with CrossDepartmentOperationNotAllowed.
        Assert.Equal(Messages.CrossDepartmentOperationNotAllowed, await Books.RefusedAsync(client.PostAsJsonAsync("api/InternalSale", Sale(main))));
    }

    [Fact]
    public async Task Manufacturing_takes_raw_materials_out_of_stock_puts_the_product_in_at_their_cost_and_an_update_or_delete_posts_its_expenses_once()
    {
        var client = await api.SignedInClientAsync();
        var (rice, piece, box, inventory) = await BoughtAsync(client, "أرز", "400");
        var (bag, _, _) = await client.BoxedItemAsync("أرز معبأ", "500");
        var expense = (string)(await client.PostOkAsync("api/Expense", new { Name = "كهرباء المصنع", Classification = 1 }))["id"]!;
        // The ledger accounts for the expense and the treasury are found by name for the later net
        // checks.
        var (expenseAccount, treasury) = (await client.AccountNamedAsync("كهرباء المصنع"), await client.AccountNamedAsync("الخزينة الرئيسية"));
        const string route = "api/client/v1/Manufacturing/Manufacturing";
        // The process is dated two days back, and the ledger query starts from that date.
        var date = DateTime.Now.AddDays(-2);
        var preload = await client.GetOkAsync($"{route}/Preload");
        Assert.Contains(preload["items"]!.AsArray(), i => (string)i!["key"]! == bag);
        // DetailType 1 is the raw rice taken out and DetailType 2 is the bagged product put in.
        // There are two expenses, 12 per rice box plus a fixed 3, each paid in full from the
        // treasury.
        object Process(decimal boxes, decimal bags, string? id = null) => new
        {
            Id = id, InventoryId = inventory, Number = (int)preload["lastProcessNumber"]!, Date = date.ToString("s"), Note = "تعبئة", Status = 3,
            ProcessDetails = new[]
            {
                new { ItemId = rice, ItemMeasureUnitId = box, Quantity = boxes, DetailType = 1 },
                new { ItemId = bag, ItemMeasureUnitId = piece, Quantity = bags, DetailType = 2 }
            },
            ManufacturingExpenses = new[] { 12m * boxes, 3m }.Select(value => new { Expense = new { Key = expense }, Value = value, PaymentType = 1, PaymentMethod = new { Key = treasury }, PaidValue = value })
        };
        // Returns the pieces of rice and of the bagged product in the inventory.
        async Task<(decimal, decimal)> Stock() => (await client.QuantityAsync(inventory, rice), await client.QuantityAsync(inventory, bag));

        // A voucher of 50 against the treasury is posted first. That is more than the 27 the first
        // process pays from it.
        var vouchers = await client.GetOkAsync("api/Voucher/preload?type=1");
        await client.PostOkAsync("api/Voucher", new
        {
            Number = (int)vouchers["maxNumber"]!, Type = 2, Date = Books.Now, Value = 50m, Paid = 50m, TargetAccountId = Books.IdOf(vouchers["targetAccounts"]!, Books.CashCustomer), PaymentAccountId = treasury
        });
        // 2 boxes of rice = 24 pieces go out (120 → 96) and 24 bags come in.
        await client.PostOkAsync(route, Process(2m, 24m));

        Assert.Equal((96m, 24m), await Stock());
        // Bag cost = rice 24 × 100/12 = 200 plus expenses 12 × 2 + 3 = 27, so 227 in all, spread
        // over 24 bags.
        Assert.Equal(227m / 24, (decimal)(await BatchAsync(client, inventory, bag))["purchasePrice"]!, 10);
        // Single requires this to be the only manufacturing process in the fixture.
        var id = (string)(await client.GetOkAsync(route)).AsArray().Single()!["id"]!;
        var read = await client.GetOkAsync($"{route}/{id}");
        // Details are ordered by type so the raw line comes before the product line.
        Assert.Equal(new[] { ("أرز", 2m, 1), ("أرز معبأ", 24m, 2) },
            read["processDetails"]!.AsArray().Select(d => ((string)d!["itemName"]!, (decimal)d["quantity"]!, (int)d["detailType"]!)).OrderBy(d => d.Item3));

        // The update replaces the quantities rather than adding to them: rice 120 − 12 = 108 and
        // bags 12.
        await Books.OkAsync(client.PutAsJsonAsync($"{route}/{id}", Process(1m, 12m, id)));
        Assert.Equal((108m, 12m), await Stock());
        // Net sums debit minus credit over ledger entries whose note contains the manufacturing
        // text, from the process date to today.
        async Task<decimal> Net(string account) => (await client.GetOkAsync($"api/Account/{account}/ledger?startDate={date:yyyy-MM-dd}&endDate={Books.Today}"))["entries"]!.AsArray()
            .Where(e => ((string)e!["note"]!).Contains("عملية تصنيع")).Sum(e => (decimal)e!["debtor"]! - (decimal)e["creditor"]!);
        // After the update the expenses are 12 × 1 + 3 = 15. Had the first posting of 27 stayed,
        // the net would be 42.
        Assert.Equal((15m, -15m), (await Net(expenseAccount), await Net(treasury)));
        // Deleting restores the full 120 pieces of rice, removes the bags and brings both nets to
        // zero.
        await Books.OkAsync(client.DeleteAsync($"{route}/{id}"));
        Assert.Equal((120m, 0m), await Stock());
        Assert.Equal((0m, 0m), (await Net(expenseAccount), await Net(treasury)));
        Assert.Empty((await client.GetOkAsync(route)).AsArray());
    }

    [Fact]
    public async Task Item_damage_of_boxes_and_pieces_puts_both_in_the_item_movements()
    {
        var client = await api.SignedInClientAsync();
        var (item, _, _, inventory) = await BoughtAsync(client, "دقيق", "800");
        var number = (int)(await client.GetOkAsync("api/ItemDamage/preload"))["namber"]!;

        await client.PostOkAsync("api/ItemDamage", new
        {
            UserId = client.UserId(), Note = "تلف", Date = Books.Now, Number = number, ItemDamageDetils = new[]
            {
                new { ItemId = item, InventoryId = inventory, InventoryDetailId = (string)(await BatchAsync(client, inventory, item))["id"]!, SizingBoxQuantity = 1, SizingPieceQuantity = 6 }
            }
        });

        // Movement type 6 for today is filtered down to this item and this damage number.
        var movements = (await client.GetOkAsync($"api/ItemMovement?ItemId={item}&ItemMovementType=6&DateFrom={Books.Today}&DateTo={Books.Today}T23:59:59&PageSize=100"))["data"]!.AsArray()
            .Where(m => (string)m!["itemId"]! == item && (int)m["operationNumber"]! == number);
        // The damage gives one movement per unit, 1 box and 6 pieces, rather than a single
        // 18-piece line. The lines are ordered by quantity for the comparison.
        Assert.Equal(new[] { (1m, "صندوق"), (6m, "قطعة") }, movements.Select(m => ((decimal)m!["quantity"]!, (string)m["measureUnitName"]!)).OrderBy(m => m.Item1));
    }
}
