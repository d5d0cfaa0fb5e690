/*
 * Enters invoices through their pages and then reads the stock quantity back from the Api. The
 * purchase test raises stock from 0 to 4. The sales test lowers it from 50 to 47. The internal
 * sale moves 5 from the default warehouse into a new branch's warehouse. The private helpers
 * create a uniquely tagged item with optional opening stock, add a line in a form, and read an
 * item's available quantity.
 */
using IxdaLor.ERP.Web.Components.Pages;

namespace IxdaLor.ERP.Web.Tests;

/// <summary>
/// Purchase and sales invoices and the internal sale to a branch, entered through their pages:
/// each moves the stock the Api then reports.
/// </summary>
[Collection(ApiCollection.Name)]
public class InvoicePagesTests(ApiHost api) : PageTest(api)
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own 6-character tag and its
    /// own uniquely named items.
    /// </summary>
    private readonly string _tag = Guid.NewGuid().ToString("N")[..6];

    [Fact]
    public async Task PurchaseInvoicesPage_SavesAnInvoiceThatRaisesTheStockAndListsIt()
    {
        // The item starts at 0 so that the purchase of 4 at 25, paid 100, is the only stock it
        // holds.
        var (item, inventory) = await ItemAsync($"عدس {_tag}", 0m);
        var supplier = $"مورد {_tag}";
        await Api.PostAsync("api/Supplier", new
        {
            Name = supplier, Number = (int)(await Api.GetAsync("api/Supplier/preload"))["maxNumber"]!, PhoneNumber = "0911111111", Classification = 1,
            StartDate = DateTime.Today, IsActive = true, StreetId = (string)(await Api.GetAsync("api/Place?type=4"))[0]!["id"]!
        });

        var cut = Page<PurchaseInvoicesPage>();
        cut.Press("فاتورة مشتريات جديدة");
        Dialogs.Pick(Popovers, "المورد", supplier);
        Dialogs.Pick(Popovers, "المخزن", "مخزن الافتراضي");
        AddLine(Dialogs, $"عدس {_tag}", "4", "25");
        Dialogs.Type("المدفوع", "100");
        Dialogs.Press("حفظ");

        cut.Shows(supplier);
        Assert.Equal(4m, await QuantityAsync(inventory, item));
    }

    [Fact]
    public async Task SalesInvoicesPage_SellsFromTheStockAndShowsTheAnswersNumber()
    {
        // From an opening stock of 50, selling 3 pieces at 10 (30 paid) must leave 47.
        var (item, inventory) = await ItemAsync($"فول {_tag}", 50m);

        var cut = Page<SalesInvoicesPage>();
        cut.Press("فاتورة مبيعات جديدة");
        AddLine(Dialogs, $"فول {_tag}", "3", "10");
        Dialogs.Type("المدفوع", "30");
        Dialogs.Press("حفظ");

        Snacks.Shows("تم حفظ فاتورة المبيعات رقم");
        Assert.Equal(47m, await QuantityAsync(inventory, item));
    }

    [Fact]
    public async Task InternalSalePage_MovesTheStockToTheOtherBranch()
    {
        var (item, inventory) = await ItemAsync($"حمص {_tag}", 50m);
        // A new non-main branch under parent number "01" gets its own warehouse, which becomes the
        // target of the internal sale.
        var branch = (string)(await Api.PostAsync("api/Department", new { Name = $"فرع {_tag}", IsMain = false, ParentNumber = "01" }))["id"]!;
        var target = (string)(await Api.PostAsync("api/Inventory", new { Name = $"مخزن {_tag}", StartDate = DateTime.Today, DepartmentId = branch }))["id"]!;

        var cut = Page<InternalSalePage>();
        // The page's branch picker lists display values, so the new branch's value is looked up
        // from the department list by its key.
        cut.Pick(Popovers, "الفرع المستلم", (string)(await Api.GetAsync("api/Department")).AsArray().First(d => (string)d!["key"]! == branch)!["value"]!);
        AddLine(cut, $"حمص {_tag}", "5", "3");
        cut.Press("تنفيذ البيع");

        Snacks.Shows("تم البيع الداخلي للفرع");
        // Moving 5 of the 50 must leave 45 in the source and 5 in the target. Both quantities are
        // compared in one tuple.
        Assert.Equal((45m, 5m), (await QuantityAsync(inventory, item), await QuantityAsync(target, item)));
    }

    /// <summary>Finds the item in the lines' picker, takes it by the piece and adds the line.</summary>
    private void AddLine<T>(IRenderedComponent<T> form, string item, string quantity, string price) where T : Microsoft.AspNetCore.Components.IComponent
    {
        // Typing the item's name opens the picker's suggestions. Choosing the entry selects it
        // before the unit is picked.
        form.Type("الصنف", item);
        Popovers.Choose(item);
        form.Pick(Popovers, "الوحدة", "قطعة");
        form.Type("الكمية", quantity);
        form.Type("السعر", price);
        form.Press("إضافة");
    }

    /// <summary>A new item sold by the piece, with the given opening stock in the default warehouse.</summary>
    private async Task<(string Item, string Inventory)> ItemAsync(string name, decimal stock)
    {
        var preload = await Api.GetAsync("api/Item/preload");
        // "meagureUnits" is the preload key as it stands; the unit whose value is "قطعة" supplies
        // the key for the piece.
        var piece = (string)preload["meagureUnits"]!.AsArray().First(u => (string)u!["value"]! == "قطعة")!["key"]!;
        // The item number is one past the last, and the category is the preload's third-level
        // category. The barcode is "63" followed by an 11-digit random number, giving 13 digits.
        var item = (string)(await Api.PostAsync("api/Item", new
        {
            Name = name, ItemNumber = (int)preload["lastItemNumber"]! + 1, CategoryId = (string)preload["categoryIn"]!["thirdCategory"]!["key"]!,
            ItemMeasureUnits = new[] { new { MeasureUnitId = piece, Quantity = 1, Price = 10m, Barcode = $"63{Random.Shared.NextInt64(10_000_000_000, 99_999_999_999)}" } }
        }))["id"]!;
        // The default warehouse is the one flagged isDefault, which the pages' "مخزن الافتراضي"
        // also names.
        var inventory = (string)(await Api.GetAsync("api/Inventory")).AsArray().First(i => (bool)i!["isDefault"]!)!["id"]!;
        // Opening stock is posted only when stock is above zero, as an opening purchase at 1 per
        // piece, so paid and net both equal the quantity. For example, 50 pieces cost 50.
        if (stock > 0)
        {
            var opening = await Api.GetAsync("api/client/v1/PurchaseFirstProductos/preload");
            await Api.PostAsync("api/client/v1/PurchaseFirstProductos", new
            {
                AccountId = (string)opening["accounts"]!["key"]!, CurrencyId = (string)opening["currencies"]![0]!["id"]!, PaymentMethodId = (string)opening["paymentMethods"]![0]!["id"]!,
                InventoryId = inventory, Number = (int)opening["lastInvoiceNumber"]!, Type = 1, Classification = 2, Date = DateTime.Now, PaidValue = stock, TotelNet = stock,
                PurchaseInvoicedetails = new[] { new { ItemId = item, MeasureUnitId = piece, Quantity = stock, Price = 1m, Net = stock } }
            });
        }
        return (item, inventory);
    }

    /// <summary>
    /// Reads the item's available quantity in one warehouse from the sales invoice endpoint.
    /// </summary>
    private async Task<decimal> QuantityAsync(string inventory, string item)
        => (decimal)(await Api.GetAsync($"api/SalesInvoice/item-quantity?inventoryId={inventory}&itemId={item}"))["availableQuantity"]!;
}
