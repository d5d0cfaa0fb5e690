/*
 * Runs the accounting reports against one shared set of postings and compares each report's JSON
 * rows with the table its PDF endpoint renders. ReportApiFactory swaps in a renderer that stores
 * the DataTable passed to the real PDF renderer under the report name and still returns the real
 * PDF bytes. Each test signs in and awaits BooksAsync, so the postings exist once per factory. It
 * then reads the JSON report, requests the PDF, and takes the recorded table through PdfAsync. The
 * PDF must be requested before Rendered is read for that report, because the table is stored only
 * when rendering happens.
 */
using System.Collections.Concurrent;
using System.Data;
using System.Globalization;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using IxdaLor.ERP.Api.Services.Reporting;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// The Api's host whose report renderer keeps, by report name, the last table it rendered to PDF.
/// </summary>
public class ReportApiFactory : ApiFactory
{
    /// <summary>
    /// Guards the check-and-assign of _books so that concurrent callers share one posting task
    /// instead of each starting their own.
    /// </summary>
    private readonly object _gate = new();
    /// <summary>
    /// Null until the first BooksAsync call. After that it holds that one task for every later
    /// caller, whether it is still running, done or faulted.
    /// </summary>
    private Task<(string Treasury, string Supplier)>? _books;

    /// <summary>
    /// Filled by Recorder, keyed by report name and holding the last DataTable passed to the
    /// renderer for that report. A later render of the same report replaces the entry.
    /// </summary>
    public ConcurrentDictionary<string, DataTable> Rendered { get; } = new();

    /// <summary>
    /// Posted once: a receipt voucher of 500 from the cash customer (450 paid, 50 allowed discount), 100
    /// paid to a new expense account, a payment voucher of 60 to a new supplier (55 paid, 5 earned
    /// discount), and an item's opening stock of 12.
    /// </summary>
    public Task<(string Treasury, string Supplier)> BooksAsync()
    {
        // The task is cached, not its result, so callers that arrive while posting is still
        // running await the same work instead of posting twice.
        lock (_gate)
            return _books ??= PostBooksAsync();
    }

    private async Task<(string Treasury, string Supplier)> PostBooksAsync()
    {
        // The type 2 preload supplies the next voucher number and the account lists that the
        // postings below pick from by name.
        var client = await SignedInClientAsync();
        var preload = await client.GetOkAsync("api/Voucher/preload?type=2");
        var treasury = Books.IdOf(preload["paymentAccounts"]!, Books.Treasury);
        await client.PostOkAsync("api/Voucher", new
        {
            Number = (int)preload["maxNumber"]!, Type = 2, Date = Books.Now, Value = 500m, Paid = 450m, Discount = 50m,
            TargetAccountId = Books.IdOf(preload["targetAccounts"]!, Books.CashCustomer), PaymentAccountId = treasury
        });
        // Opens account 401. The income statement test later reads its balance of 100 under that
        // number.
        var rent = await client.OpenAccountAsync("401", "إيجار المخزن");
        await client.PostOkAsync("api/TransferVoucher", new
        {
            Number = 1, Type = 1, Date = Books.Now, Value = 100m, Paid = 100m, TargetAccountId = rent, PaymentAccountId = treasury
        });
        // The first place of type 4 is taken as the supplier's street.
        var street = (string)(await client.GetOkAsync("api/Place?type=4")).AsArray()[0]!["id"]!;
        var supplier = (string)(await client.PostOkAsync("api/Supplier", new
        {
            Name = "مورد القرطاسية", Number = 1, PhoneNumber = "0911111111", Classification = 1, StartDate = Books.Today,
            IsActive = true, StreetId = street
        }))["id"]!;
        // Single requires the search to match exactly one account, the one created for the new
        // supplier.
        var supplierAccount = (await client.GetOkAsync("api/Account?SearchTerm=" + Uri.EscapeDataString("مورد القرطاسية"))).AsArray().Single()!["key"]!;
        // This type 1 voucher takes 55 out of the treasury, so the treasury ends at 450 - 100 - 55
        // = 295.
        await client.PostOkAsync("api/Voucher", new
        {
            Number = 1, Type = 1, Date = Books.Now, Value = 60m, Paid = 55m, Discount = 5m,
            TargetAccountId = (string)supplierAccount, PaymentAccountId = treasury
        });
        await client.StockedItemAsync("دفتر", 12m);
        // Both ids are returned because the ledger test builds its URLs from the treasury account
        // and the supplier.
        return (treasury, supplier);
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        base.ConfigureWebHost(builder);
        // Registered in ConfigureTestServices after the Api's own services, so resolving
        // IReportPdfRenderer yields this Recorder as the last registration.
        builder.ConfigureTestServices(services => services.AddSingleton<IReportPdfRenderer>(new Recorder(Rendered)));
    }

    /// <summary>
    /// Records and then delegates, so the endpoints still return a real PDF while the test can
    /// inspect the exact table.
    /// </summary>
    private sealed class Recorder(ConcurrentDictionary<string, DataTable> rendered) : IReportPdfRenderer
    {
        private readonly ReportPdfRenderer _renderer = new();

        public byte[] RenderPdf(string reportName, DataTable table, params Microsoft.Reporting.NETCore.ReportParameter[] parameters)
        {
            // Stored before rendering, so the table is kept even if the real renderer throws.
            rendered[reportName] = table;
            return _renderer.RenderPdf(reportName, table, parameters);
        }
    }
}

/// <summary>
/// The accounting reports as data and as PDF, on the factory's books.
/// </summary>
public class ReportTests(ReportApiFactory api) : IClassFixture<ReportApiFactory>
{
    /// <summary>
    /// Checks that the response is a PDF by its content type and by its first five bytes, then
    /// returns the table recorded under the report name. A KeyNotFoundException here means the
    /// endpoint never rendered that report.
    /// </summary>
    private async Task<DataTable> PdfAsync(HttpClient client, string url, string report)
    {
        var response = await client.GetAsync(url);
        Assert.Equal("application/pdf", response.Content.Headers.ContentType?.MediaType);
        Assert.StartsWith("%PDF-", System.Text.Encoding.ASCII.GetString(await response.Content.ReadAsByteArrayAsync(), 0, 5));
        return api.Rendered[report];
    }

    /// <summary>
    /// Some PDF table columns hold formatted text rather than decimals. Parsing with the invariant
    /// culture turns them back into numbers whatever the machine's culture is.
    /// </summary>
    private static decimal Money(object cell) => decimal.Parse((string)cell, CultureInfo.InvariantCulture);

    [Fact]
    public async Task Trial_balance_is_balanced_and_its_pdf_carries_its_rows()
    {
        var client = await api.SignedInClientAsync();
        await api.BooksAsync();
        var rows = (await client.GetOkAsync("api/AccountingReport/trial-balance")).AsArray();
        // Rows are keyed by account number, and ToDictionary throws if a number repeats.
        var balance = rows.ToDictionary(r => (string)r!["number"]!, r => (decimal)r!["balance"]!);
        // A positive balance is a debit and a negative one a credit. Treasury is 295, the cash
        // customer -500, level 3 is -5 from the earned discount, level 4 is 150 from rent 100 plus
        // allowed discount 50, and level 2 is 60 from the supplier payment.
        Assert.Equal((450m - 100m - 55m, -500m, -5m, 100m + 50m, 60m), (balance["10201"], balance["10301"], balance["3"], balance["4"], balance["2"]));
        // Summing only the accounts with single-character numbers, the top levels, must give zero.
        Assert.Equal(0m, balance.Where(r => r.Key.Length == 1).Sum(r => r.Value));

        var table = await PdfAsync(client, "api/Reports/accounting/trial-balance", "AccountingReport");
        // Each PDF row must match the JSON row at the same position. A positive balance goes to
        // Debtor, a negative balance goes negated to Creditor, and the other side is zero.
        Assert.Equal(rows.Select(r => ((string)r!["name"]!, Math.Max((decimal)r["balance"]!, 0m), Math.Max(-(decimal)r["balance"]!, 0m))),
            table.Rows.Cast<DataRow>().Select(r => ((string)r["Name"], (decimal)r["Debtor"], (decimal)r["Creditor"])));
        // The sum columns are read from the first row; equal sums mean the PDF balances as well.
        Assert.Equal(table.Rows[0]["SumDebtor"], table.Rows[0]["SumCreditor"]);
    }

    [Fact]
    public async Task Income_statement_lists_income_and_expenses_and_its_pdf_carries_the_profit()
    {
        var client = await api.SignedInClientAsync();
        await api.BooksAsync();
        var rows = (await client.GetOkAsync("api/AccountingReport/income-statement")).AsArray();
        var balance = rows.ToDictionary(r => (string)r!["number"]!, r => (decimal)r!["balance"]!);
        // Signs differ from the trial balance here: level 3 shows 5, and level 4 shows 150, split
        // into 100 on account 401 and 50 on 403.
        Assert.Equal((5m, 150m, 100m, 50m), (balance["3"], balance["4"], balance["401"], balance["403"]));

        var table = await PdfAsync(client, "api/Reports/accounting/income-statement", "IncomeStatementReport");
        // Expense names in the PDF must be exactly the names of the JSON rows numbered from 4, in
        // order. OfType<string> drops rows whose ExpenseName cell is not a string.
        Assert.Equal(rows.Where(r => ((string)r!["number"]!).StartsWith('4')).Select(r => (string)r!["name"]!),
            table.Rows.Cast<DataRow>().Select(r => r["ExpenseName"]).OfType<string>());
        // Profit is income minus expenses: 5 - 150 = -145. TotalExpens is the column name as the
        // report table spells it.
        Assert.Equal((5m, 150m, 5m - 150m), (Money(table.Rows[0]["TotalIncome"]), Money(table.Rows[0]["TotalExpens"]), Money(table.Rows[0]["Profit"])));
    }

    [Fact]
    public async Task Balance_sheet_totals_each_level_once_and_its_pdf_carries_the_totals()
    {
        var client = await api.SignedInClientAsync();
        await api.BooksAsync();
        var rows = (await client.GetOkAsync("api/AccountingReport/balance-sheet")).AsArray();
        var balance = rows.ToDictionary(r => (string)r!["number"]!, r => (decimal)r!["balance"]!);
        // Each total counts its children once: level 1 equals 102 plus 103, and 102 equals 10201.
        Assert.Equal(balance["102"] + balance["103"], balance["1"]);
        Assert.Equal(balance["10201"], balance["102"]);
        // Treasury 295, cash customer -500 and level 2 at 60, the same as in the trial balance.
        Assert.Equal((295m, -500m, 60m), (balance["10201"], balance["10301"], balance["2"]));

        var table = await PdfAsync(client, "api/Reports/accounting/balance-sheet", "BalanceSheetsReport");
        // Every JSON row numbered from 1 must appear as a PDF row with a non-null AssetsName.
        Assert.Equal(rows.Count(r => ((string)r!["number"]!).StartsWith('1')), table.Rows.Cast<DataRow>().Count(r => r["AssetsName"] is string));
        Assert.Equal((balance["1"], balance["2"]), (Money(table.Rows[0]["TotalAssets"]), Money(table.Rows[0]["TotalLiabilities"])));
    }

    [Fact]
    public async Task Account_and_supplier_ledger_pdfs_carry_the_ledgers_entries()
    {
        var client = await api.SignedInClientAsync();
        var (treasury, supplier) = await api.BooksAsync();
        // Both bounds are today, so the ledgers hold only today's postings.
        var range = $"startDate={Books.Today}&endDate={Books.Today}";

        var ledger = (await client.GetOkAsync($"api/Account/{treasury}/ledger?{range}"))["entries"]!.AsArray();
        var table = await PdfAsync(client, $"api/Reports/accounts/{treasury}/ledger?{range}", "AccountDetailReport");
        // Debtor and Creditor come back as text and Balance as a decimal, so only the first two go
        // through Money.
        Assert.Equal(ledger.Select(e => ((decimal)e!["debtor"]!, (decimal)e["creditor"]!, (decimal)e["balance"]!)),
            table.Rows.Cast<DataRow>().Select(r => (Money(r["Debtor"]), Money(r["Creditor"]), (decimal)r["Balance"])));
        // The first entry is the 450 receipt, and the running balance ends at 450 - 100 - 55 =
        // 295.
        Assert.Equal((450m, 295m), (Money(table.Rows[0]["Debtor"]), (decimal)table.Rows[table.Rows.Count - 1]["Balance"]));

        var supplierLedger = (await client.GetOkAsync($"api/Supplier/{supplier}/ledger?{range}"))["entries"]!.AsArray();
        var supplierTable = await PdfAsync(client, $"api/Reports/suppliers/{supplier}/ledger?{range}", "SupplierReportReport");
        // The supplier ledger has a single entry, the 60 debit from the payment voucher.
        Assert.Equal(60m, (decimal)supplierLedger.Single()!["debtor"]!);
        Assert.Equal(supplierLedger.Select(e => ((decimal)e!["debtor"]!, (decimal)e["balance"]!)),
            supplierTable.Rows.Cast<DataRow>().Select(r => (Money(r["Debtor"]), Money(r["Balance"]))));
    }

    [Fact]
    public async Task Item_movement_pdf_carries_the_movements_the_search_returns()
    {
        var client = await api.SignedInClientAsync();
        await api.BooksAsync();
        // DateTo carries 23:59:59 so that movements at any time today fall inside the range.
        var range = $"DateFrom={Books.Today}&DateTo={Books.Today}T23:59:59";
        var movements = (await client.GetOkAsync($"api/ItemMovement?{range}&PageSize=1000"))["data"]!.AsArray();

        // Single holds because the opening stock of 12 is the only item movement of today in these
        // books.
        Assert.Equal((12m, -36m), ((decimal)movements.Single()!["quantity"]!, (decimal)movements.Single()!["value"]!));

        var table = await PdfAsync(client, $"api/Reports/items/movement?{range}", "ItemMovementReport");
        // Value is text in the PDF table and is parsed, while ItemName and Quantity are compared
        // as they are.
        Assert.Equal(movements.Select(m => ((string)m!["itemName"]!, (decimal)m["quantity"]!, (decimal)m["value"]!)),
            table.Rows.Cast<DataRow>().Select(r => ((string)r["ItemName"], (decimal)r["Quantity"], Money(r["Value"]))));
    }
}
