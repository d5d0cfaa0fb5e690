/*
 * Drives the administration and report pages against the shared Api host. Each test first builds
 * what it needs through Api calls, then renders the page and operates it the way a user would. It
 * then checks the result twice: once in the rendered markup and once by querying the Api directly,
 * so that a page change which never reached the server fails the test. The event log test switches
 * a global setting on, and its finally block switches it back off so later tests in the collection
 * see the default.
 */
using System.Net.Http.Json;
using IxdaLor.ERP.Api.Tests;
using IxdaLor.ERP.Web.Components.Pages;
using IxdaLor.ERP.Web.Infrastructure;

namespace IxdaLor.ERP.Web.Tests;

/// <summary>
/// Through xUnit's collection fixture, every class marked with this collection shares one ApiHost,
/// and their tests do not run in parallel with each other.
/// </summary>
[Collection(ApiCollection.Name)]
public class AdminReportPagesTests(ApiHost api) : PageTest(api)
{
    [Fact]
    public async Task CommissionsPage_PaysTheChosenCommissionFromAPaymentAccount()
    {
        var client = Api.Client();
        // The Guid suffix makes the marketer's name unique, which the account search and the final
        // DoesNotContain checks rely on. The prefix is 6 characters, so cutting to 12 keeps 6 hex
        // digits.
        var rep = $"مندوب {Guid.NewGuid():N}"[..12];
        var (item, unit, inventory) = await client.StockedItemAsync($"صنف {rep}", 5m);
        // The marketer's number and marketing area both come from the preload endpoint, which is
        // read once for each value. The street is the first place of type 4.
        await client.PostOkAsync("api/Marketer", new
        {
            Name = rep, Number = (int)(await client.GetOkAsync("api/Marketer/preload"))["number"]!, PhoneNumber = "0922222222", IsActive = true,
            StartDate = Books.Today, StreetId = (string)(await client.GetOkAsync("api/Place?type=4")).AsArray()[0]!["id"]!,
            MarketingAreaId = (string)(await client.GetOkAsync("api/Marketer/preload"))["cities"]![0]!["key"]!, Classification = 1
        });
        // The Api creates the marketer's account itself, so the test finds it by searching for the
        // unique name. Single fails the test if the search matches none, or more than one.
        var account = (string)(await client.GetOkAsync("api/Account?SearchTerm=" + Uri.EscapeDataString(rep))).AsArray().Single()!["key"]!;
        var sales = await client.GetOkAsync("api/SalesInvoice/preload");
        // Five pieces at 10 each give a net of 50, paid in full from the treasury and linked to
        // the marketer with OrdersCommission 10. The total of 5.00 asserted below equals 10
        // percent of that 50.
        await client.PostOkAsync("api/SalesInvoice", new
        {
            Type = 1, TotalValue = 50m, NetValue = 50m, PaidValue = 50m, Date = Books.Now, InventoryId = inventory,
            PaymentAccountId = Books.IdOf(sales["paymentAccounts"]!, Books.Treasury),
            InvoiceDetails = new[] { new { ItemId = item, MeasureUnitId = unit, Quantity = 5m, Price = 10m, TotalPrice = 50m, NetValue = 50m } },
            TargetAccount = sales["cashCustomer"], MarketerAccount = new { AccountId = account, Name = rep, Type = 2 }, OrdersCommission = 10m
        });

        var cut = Page<CommissionsPage>();
        cut.Shows(rep);
        // Clicking the marketer's row selects it for payment. The click goes through InvokeAsync
        // so it runs on the renderer's dispatcher.
        await cut.InvokeAsync(() => cut.FindAll("tr").First(r => r.TextContent.Contains(rep)).Click());
        cut.Shows("الإجمالي 5.00");
        // The payment account chosen is the first one the commission endpoint offers, matched by
        // its display value.
        cut.Pick(Popovers, "حساب الدفع", (string)(await Api.GetAsync("api/CustomerCommission"))["paymentAccounts"]![0]!["value"]!);
        cut.Press("صرف المحدد");
        Snacks.Shows("تم صرف العمولات");
        // A paid commission leaves the list, so the row must vanish from the markup within 10
        // seconds and from the Api's list as well.
        cut.WaitForAssertion(() => Assert.DoesNotContain(rep, cut.Markup), TimeSpan.FromSeconds(10));
        Assert.DoesNotContain(rep, await Api.TextAsync("api/CustomerCommission"));
    }

    [Fact]
    public async Task AccountingReportsPage_ShowsTheTrialBalanceAndBalanceSheetTheApiComputes()
    {
        var client = Api.Client();
        // Posting a type 2 voucher of 125 from the cash customer to the treasury puts at least one
        // movement in the books for the reports to show.
        var voucher = await client.GetOkAsync("api/Voucher/preload?type=2");
        await client.PostOkAsync("api/Voucher", new
        {
            Number = (int)voucher["maxNumber"]!, Type = 2, Date = Books.Now, Value = 125m, Paid = 125m,
            TargetAccountId = Books.IdOf(voucher["targetAccounts"]!, Books.CashCustomer), PaymentAccountId = Books.IdOf(voucher["paymentAccounts"]!, Books.Treasury)
        });
        var cut = Page<AccountingReportsPage>();
        foreach (var (tab, url) in new[] { ("ميزان المراجعة", "trial-balance"), ("الميزانية العمومية", "balance-sheet") })
        {
            // Each tab is found by its trimmed caption, so stray whitespace in the tab markup does
            // not break the match.
            await cut.InvokeAsync(() => cut.FindAll(".mud-tab").First(t => t.TextContent.Trim() == tab).Click());
            var rows = (await Api.GetAsync($"api/AccountingReport/{url}")).AsArray();
            // An empty report would let the row loop below pass without checking anything.
            Assert.NotEmpty(rows);
            // Every row the Api returns must appear as a table row carrying its number, its name
            // and its balance as formatted by Fmt.Money.
            foreach (var row in rows)
                cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("tr"), tr => tr.TextContent.Contains((string)row!["number"]!)
                    && tr.TextContent.Contains((string)row["name"]!) && tr.TextContent.Contains(Fmt.Money((decimal)row["balance"]!))), TimeSpan.FromSeconds(10));
        }
    }

    [Fact]
    public async Task SettingsPage_SetsAGlobalValueThenDeletesIt()
    {
        // "Test." is 5 characters, so the key keeps 11 hex digits and does not collide with real
        // settings or earlier runs.
        var key = $"Test.{Guid.NewGuid():N}"[..16];
        var cut = Page<SettingsPage>();
        cut.Type("المفتاح", key);
        cut.Type("القيمة", "v42");
        cut.Press("حفظ");
        Snacks.Shows("تم حفظ الإعداد");
        // Typing the key into the search box narrows the table so the new row can be found.
        await cut.InvokeAsync(() => cut.Find("input[placeholder='بحث...']").Input(key));
        // Scope 0 is the global scope the page saved into, and the value is read back by its key.
        Assert.Equal("v42", (string)(await Api.GetAsync("api/Setting?scope=0"))[key]!);
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("tr"), r => r.TextContent.Contains(key) && r.TextContent.Contains("v42")), TimeSpan.FromSeconds(10));
        // The row's first button is the one that opens the delete confirmation; the dialog's "حذف"
        // button then confirms it.
        await cut.InvokeAsync(() => cut.FindAll("tr").First(r => r.TextContent.Contains(key)).QuerySelector("button")!.Click());
        Dialogs.Press("حذف");
        cut.WaitForAssertion(() => Assert.DoesNotContain(cut.FindAll("tr"), r => r.TextContent.Contains(key)), TimeSpan.FromSeconds(10));
        Assert.DoesNotContain(key, await Api.TextAsync("api/Setting?scope=0"));
    }

    [Fact]
    public async Task EventLogPage_CountsFiltersAndOpensTheStoredEvents()
    {
        var tag = Guid.NewGuid().ToString("N")[..8];
        // Event sourcing is turned on so the two bank creations are stored as events.
        await Api.Client().PutAsJsonAsync("api/Setting", new { Key = "EventSourcing.Enabled", Value = "true", Scope = 0 });
        try
        {
            foreach (var name in new[] { $"bank{tag}a", $"bank{tag}b" })
                await Api.PostAsync("api/Bank", new { Name = name });
            var stats = await Api.GetAsync("api/EventStore/stats");
            // Single requires exactly one Bank entry in the per-type statistics, and its count is
            // the figure the page must show.
            var banks = (int)stats["aggregateTypes"]!.AsArray().Single(t => (string)t!["aggregateType"]! == "Bank")!["count"]!;

            var cut = Page<EventLogPage>();
            // N0 formats the total without decimals and with the current culture's group
            // separators.
            cut.Shows($"إجمالي الأحداث: {(int)stats["total"]!:N0}");
            cut.Shows($"Bank: {banks}");
            cut.Pick(Popovers, "نوع الكيان", "Bank");
            // After filtering by type, the pager text shows the first page of at most 25 rows. For
            // example, 30 banks show "1–25 من 30" and 7 banks show "1–7 من 7".
            cut.Shows($"عرض 1–{Math.Min(banks, 25)} من {banks}");
            await cut.InvokeAsync(() => cut.Find("input[placeholder='بحث...']").Input($"bank{tag}a"));
            // Searching for the first bank's unique name leaves exactly one event, whose row then
            // opens a dialog that shows that name.
            cut.Shows("عرض 1–1 من 1");
            await cut.InvokeAsync(() => cut.Find("tbody tr").Click());
            Dialogs.Shows($"bank{tag}a");
        }
        finally
        {
            await Api.Client().PutAsJsonAsync("api/Setting", new { Key = "EventSourcing.Enabled", Value = "false", Scope = 0 });
        }
    }
}
