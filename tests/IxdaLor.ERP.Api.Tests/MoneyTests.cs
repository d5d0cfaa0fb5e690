/*
 * Tests money postings through the Api: vouchers, transfer vouchers, account transfers, a
 * commission payment, an inter-branch transfer, and the fiscal year date rules. Every test reads
 * the affected balances or trial balance lines before posting and compares them with the values
 * afterwards. Tests share one fixture, so their effects add up on the same seeded customer and
 * treasury accounts. Each new document takes its number from the preload's maxNumber, which
 * advances once that number is used.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Infrastructure;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// Vouchers and transfers: each moves its value between the right accounts.
/// </summary>
public class MoneyTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    /// <summary>
    /// Type codes sent to the voucher routes: 1 for a payment (exchange) voucher and 2 for a
    /// receipt.
    /// </summary>
    private const int Exchange = 1, Receive = 2;

    /// <summary>
    /// Loads the preload for one voucher type and returns its maxNumber, used as the next voucher's
    /// number. It also picks the cash customer from the target accounts and the treasury from the
    /// payment accounts.
    /// </summary>
    private static async Task<(int Number, string Customer, string Treasury)> VoucherPreloadAsync(HttpClient client, int type)
    {
        var preload = await client.GetOkAsync($"api/Voucher/preload?type={type}");
        return ((int)preload["maxNumber"]!, Books.IdOf(preload["targetAccounts"]!, Books.CashCustomer),
            Books.IdOf(preload["paymentAccounts"]!, Books.Treasury));
    }

    [Fact]
    public async Task Receipt_voucher_credits_the_customer_and_debits_the_treasury_and_the_allowed_discount()
    {
        var client = await api.SignedInClientAsync();
        var (number, customer, treasury) = await VoucherPreloadAsync(client, Receive);
        // Balances are read first because other tests in the fixture post to the same customer and
        // treasury.
        var (customerBefore, treasuryBefore, before) = (await client.BalanceAsync(customer), await client.BalanceAsync(treasury), await client.TrialBalanceAsync());

        // The value 500 splits into 450 paid and a 50 discount.
        await client.PostOkAsync("api/Voucher", new
        {
            Number = number, Type = Receive, Date = Books.Now, Value = 500m, Paid = 450m, Discount = 50m, Note = "دفعة من العميل",
            TargetAccountId = customer, PaymentAccountId = treasury
        });

        // The customer falls by the full 500, the treasury rises by the 450 paid, and trial
        // balance line "403" rises by the 50 discount. GetValueOrDefault treats a missing line as
        // zero.
        Assert.Equal(customerBefore - 500m, await client.BalanceAsync(customer));
        Assert.Equal(treasuryBefore + 450m, await client.BalanceAsync(treasury));
        Assert.Equal(before.GetValueOrDefault("403") + 50m, (await client.TrialBalanceAsync())["403"]);
        var listed = await client.GetOkAsync($"api/Voucher?type={Receive}&StartDate={Books.Today}&EndDate={Books.Today}");
        Assert.Contains(listed.AsArray(), v => (int)v!["number"]! == number && (decimal)v["value"]! == 500m && (decimal)v["paid"]! == 450m);

        // The last ledger entry for today is this voucher: 450 debited, carrying a running balance
        // equal to the treasury's new balance.
        var ledger = await client.GetOkAsync($"api/Account/{treasury}/ledger?startDate={Books.Today}&endDate={Books.Today}");
        var entry = ledger["entries"]!.AsArray().Last()!;
        Assert.Equal((450m, number), ((decimal)entry["debtor"]!, (int)entry["operationNumber"]!));
        Assert.Equal(treasuryBefore + 450m, (decimal)entry["balance"]!);
        // A range covering only yesterday returns no entries, so today's postings fall outside it.
        var yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
        Assert.Empty((await client.GetOkAsync($"api/Account/{treasury}/ledger?startDate={yesterday}&endDate={yesterday}"))["entries"]!.AsArray());
    }

    [Fact]
    public async Task Payment_voucher_debits_the_customer_and_credits_the_treasury_and_the_earned_discount()
    {
        var client = await api.SignedInClientAsync();
        var (number, customer, treasury) = await VoucherPreloadAsync(client, Exchange);
        var (customerBefore, treasuryBefore, before) = (await client.BalanceAsync(customer), await client.BalanceAsync(treasury), await client.TrialBalanceAsync());

        // Here 200 splits into 180 paid and 20 discount. The customer rises by 200, the treasury
        // falls by 180, and trial balance line "301" falls by 20.
        await client.PostOkAsync("api/Voucher", new
        {
            Number = number, Type = Exchange, Date = Books.Now, Value = 200m, Paid = 180m, Discount = 20m,
            TargetAccountId = customer, PaymentAccountId = treasury
        });

        Assert.Equal(customerBefore + 200m, await client.BalanceAsync(customer));
        Assert.Equal(treasuryBefore - 180m, await client.BalanceAsync(treasury));
        Assert.Equal(before.GetValueOrDefault("301") - 20m, (await client.TrialBalanceAsync())["301"]);
        Assert.Contains((await client.GetOkAsync($"api/Voucher?type={Exchange}&StartDate={Books.Today}&EndDate={Books.Today}")).AsArray(),
            v => (int)v!["number"]! == number && (decimal)v["value"]! == 200m);
    }

    [Fact]
    public async Task Voucher_without_a_value_or_with_a_used_number_is_refused()
    {
        var client = await api.SignedInClientAsync();
        var (number, customer, treasury) = await VoucherPreloadAsync(client, Receive);
        // Builds the same voucher with a given value. Paid equals the value, and there is no
        // discount.
        object Voucher(decimal value) => new
        {
            Number = number, Type = Receive, Date = Books.Now, Value = value, Paid = value, TargetAccountId = customer, PaymentAccountId = treasury
        };

        // The refused zero voucher does not use up the number, so the 10 voucher takes it. Posting
        // that voucher again is then refused as a duplicate number.
        Assert.Equal("قيمة السند يجب أن تكون أكبر من صفر", await Books.RefusedAsync(client.PostAsJsonAsync("api/Voucher", Voucher(0m))));
        await client.PostOkAsync("api/Voucher", Voucher(10m));
        Assert.Equal("رقم السند موجود مسبقاً", await Books.RefusedAsync(client.PostAsJsonAsync("api/Voucher", Voucher(10m))));
    }

    [Fact]
    public async Task Voucher_is_found_for_edit_edited_with_its_ledger_and_cancelled_once()
    {
        var client = await api.SignedInClientAsync();
        var (number, customer, treasury) = await VoucherPreloadAsync(client, Receive);
        var (customerBefore, treasuryBefore) = (await client.BalanceAsync(customer), await client.BalanceAsync(treasury));
        // A second treasury is opened, and its account id serves later as the alternative payment
        // account.
        var second = (string)(await Books.OkAsync(client.PostAsJsonAsync("api/Treasury", new { Name = "خزينة السندات" })))["accountId"]!;
        object Voucher(decimal value, string? payment = null) => new
        {
            Number = number, Type = Receive, Date = Books.Now, Value = value, Paid = value, Note = "دفعة", TargetAccountId = customer, PaymentAccountId = payment ?? treasury
        };
        await client.PostOkAsync("api/Voucher", Voucher(500m));
        var filter = $"api/Voucher/filter?type={Receive}&StartDate={Books.Today}&EndDate={Books.Today}";
        // The filter lists today's receipts, and the new voucher's id is found by its number.
        var id = (string)(await client.GetOkAsync(filter)).AsArray().Single(v => (int)v!["number"]! == number)!["id"]!;
        var read = await client.GetOkAsync($"api/Voucher/{id}");
        Assert.Equal((500m, customer), ((decimal)read["value"]!, (string)read["targetAccountId"]!));

        // The edit replaces 500 with 300 rather than adding to it. The response's item1 is the
        // customer's new balance, that is, the balance before minus 300.
        var edited = await Books.OkAsync(client.PutAsJsonAsync($"api/Voucher/{id}", Voucher(300m)));

        Assert.Equal(customerBefore - 300m, (decimal)edited["item1"]!);
        Assert.Equal((customerBefore - 300m, treasuryBefore + 300m), (await client.BalanceAsync(customer), await client.BalanceAsync(treasury)));
        var ledger = (await client.GetOkAsync($"api/Account/{treasury}/ledger?startDate={Books.Today}&endDate={Books.Today}"))["entries"]!.AsArray();
        // The edit shows up as a 200 credit to the treasury (500 down to 300), leaving it 300
        // above where it started.
        Assert.Equal((200m, treasuryBefore + 300m), ((decimal)ledger.Last()!["creditor"]!, (decimal)ledger.Last()!["balance"]!));
        // Moving the voucher to the second treasury shifts its payment account.
        await Books.OkAsync(client.PutAsJsonAsync($"api/Voucher/{id}", Voucher(300m, second)));
        using var scope = api.Services.CreateScope();
        // Session detail values for this number are summed per payment account. The first treasury
        // nets to 0 and the second holds the 300.
        var session = await scope.ServiceProvider.GetRequiredService<ERPDbContext>().SessionDetails.Where(d => d.OperationNumber == number && d.OperationType == OperationType.ExchangeVoucher)
            .GroupBy(d => d.PaymentAccountId).ToDictionaryAsync(g => g.Key.ToString(), g => g.Sum(d => d.Value));
        Assert.Equal((0m, 300m), (session[treasury], session[second]));

        // Cancelling restores both balances to their values before the test and marks the voucher
        // cancelled. A second cancel is refused.
        await Books.OkAsync(client.PostAsync($"api/Voucher/{id}/cancel", null));
        Assert.Equal((customerBefore, treasuryBefore), (await client.BalanceAsync(customer), await client.BalanceAsync(treasury)));
        Assert.True((bool)(await client.GetOkAsync(filter)).AsArray().Single(v => (string)v!["id"]! == id)!["isCancel"]!);
        Assert.Equal(Messages.CannotCancelvoucher, await Books.RefusedAsync(client.PostAsync($"api/Voucher/{id}/cancel", null)));
    }

    [Fact]
    public async Task Transfer_vouchers_pay_an_account_from_the_treasury_and_receive_from_it()
    {
        var client = await api.SignedInClientAsync();
        // The new account sits under tree node "401" and starts with a zero balance.
        var electricity = await client.OpenAccountAsync("401", "فواتير الكهرباء");
        var preload = await client.GetOkAsync($"api/TransferVoucher/preload?type={Exchange}");
        var treasury = Books.IdOf(preload["paymentAccounts"]!, Books.Treasury);
        var treasuryBefore = await client.BalanceAsync(treasury);

        await client.PostOkAsync("api/TransferVoucher", new
        {
            Number = (int)preload["maxNumber"]!, Type = Exchange, Date = Books.Now, Value = 100m, Paid = 100m, Note = "فاتورة شهر",
            TargetAccountId = electricity, PaymentAccountId = treasury
        });

        // Paying 100 out of the treasury raises the new account to 100 and lowers the treasury by
        // 100.
        Assert.Equal(100m, await client.BalanceAsync(electricity));
        Assert.Equal(treasuryBefore - 100m, await client.BalanceAsync(treasury));
        Assert.Contains((await client.GetOkAsync($"api/TransferVoucher?type={Exchange}&StartDate={Books.Today}&EndDate={Books.Today}")).AsArray(),
            v => (string)v!["targetAccountName"]! == "فواتير الكهرباء" && (decimal)v["value"]! == 100m);

        // The filter lists a node's accounts that carry a balance; an account with entries is not disabled.
        var node = (string)(await client.GetOkAsync($"api/Account/{electricity}"))["number"]!;
        // Dropping the last five characters of the account's number gives the number of the node
        // it was opened under, which is then resolved to its tree id.
        var filtered = await client.GetOkAsync($"api/Account/filter?AccountTreeId={await client.TreeNodeAsync(node[..^5])}");
        Assert.Equal((electricity, 100m), ((string)filtered["data"]![0]!["id"]!, (decimal)filtered["data"]![0]!["balance"]!));
        // Deleting the account is refused because it now has entries.
        Assert.Equal(Messages.HasAccountDetails, await Books.RefusedAsync(client.DeleteAsync($"api/Account/{electricity}")));

        // A receipt transfer voucher moves the other way.
        await client.PostOkAsync("api/TransferVoucher", new
        {
            Number = (int)(await client.GetOkAsync($"api/TransferVoucher/preload?type={Receive}"))["maxNumber"]!, Type = Receive, Date = Books.Now,
            Value = 30m, Paid = 30m, TargetAccountId = electricity, PaymentAccountId = treasury
        });
        // The receipt moves 30 back, so the account stands at 100 − 30 = 70 and the treasury at
        // its start minus 70.
        Assert.Equal((70m, treasuryBefore - 70m), (await client.BalanceAsync(electricity), await client.BalanceAsync(treasury)));
    }

    [Fact]
    public async Task Transfer_voucher_is_cancelled_and_its_value_returns()
    {
        var client = await api.SignedInClientAsync();
        var water = await client.OpenAccountAsync("401", "فواتير المياه");
        var preload = await client.GetOkAsync($"api/TransferVoucher/preload?type={Exchange}");
        var treasury = Books.IdOf(preload["paymentAccounts"]!, Books.Treasury);
        var treasuryBefore = await client.BalanceAsync(treasury);
        await client.PostOkAsync("api/TransferVoucher", new
        {
            Number = (int)preload["maxNumber"]!, Type = Exchange, Date = Books.Now, Value = 60m, Paid = 60m, TargetAccountId = water, PaymentAccountId = treasury
        });
        var list = $"api/TransferVoucher?type={Exchange}&StartDate={Books.Today}&EndDate={Books.Today}";
        var id = (string)(await client.GetOkAsync(list)).AsArray().Single(v => (string)v!["targetAccountName"]! == "فواتير المياه")!["id"]!;

        await Books.OkAsync(client.PostAsync($"api/TransferVoucher/{id}/cancel", null));

        // After the cancel, the water account is back at zero and the treasury at its starting
        // balance.
        Assert.Equal((0m, treasuryBefore), (await client.BalanceAsync(water), await client.BalanceAsync(treasury)));
        Assert.True((bool)(await client.GetOkAsync(list)).AsArray().Single(v => (string)v!["id"]! == id)!["isCancel"]!);
    }

    [Fact]
    public async Task Account_transfer_takes_the_preloaded_number_moves_its_value_is_found_updated_and_cancelled()
    {
        var client = await api.SignedInClientAsync();
        var debit = await client.OpenAccountAsync("201", "أمانات الموظفين");
        var credit = await client.OpenAccountAsync("202", "جاري الشريك");
        // The signed-in user's id is taken from the bearer token's claim whose type ends in
        // "nameidentifier" and sent as the transfer's UserId.
        var user = new JwtSecurityTokenHandler().ReadJwtToken(client.DefaultRequestHeaders.Authorization!.Parameter)
            .Claims.First(c => c.Type.EndsWith("nameidentifier")).Value;
        var number = (int)(await client.GetOkAsync("api/AccountTransfer/preload"))["maxNumber"]!;
        object Transfer(decimal value) => new
        {
            Number = number, Date = Books.Now, Value = value, Note = "تسوية", DebitAccountId = debit, CreditAccountId = credit, UserId = user
        };

        var transfer = await client.PostOkAsync("api/AccountTransfer", Transfer(70m));
        var id = (string)transfer["id"]!;
        // Both accounts are new, so a 70 transfer leaves the debit side at 70 and the credit side
        // at −70.
        Assert.Equal((70m, -70m), (await client.BalanceAsync(debit), await client.BalanceAsync(credit)));
        Assert.Contains((await client.GetOkAsync($"api/AccountTransfer?StartDate={Books.Today}&EndDate={Books.Today}")).AsArray(),
            t => (string)t!["id"]! == id && (string)t["debitAccountName"]! == "أمانات الموظفين");
        // Once the transfer takes the preloaded number, the preload offers the next one, number +
        // 1.
        Assert.Equal(number + 1, (int)(await client.GetOkAsync("api/AccountTransfer/preload"))["maxNumber"]!);
        Assert.Contains((await client.GetOkAsync($"api/AccountTransfer/filter?StartDate={Books.Today}&EndDate={Books.Today}")).AsArray(),
            t => (string)t!["id"]! == id && (int)t["number"]! == number);
        var read = await client.GetOkAsync($"api/AccountTransfer/{id}");
        Assert.Equal((70m, debit, "جاري الشريك"), ((decimal)read["value"]!, (string)read["debitAccountId"]!, (string)read["creditAccountName"]!));

        // The update replaces 70 with 40 rather than adding to it, giving 40 and −40.
        await Books.OkAsync(client.PutAsJsonAsync($"api/AccountTransfer/{id}", Transfer(40m)));
        Assert.Equal((40m, -40m), (await client.BalanceAsync(debit), await client.BalanceAsync(credit)));

        // Cancelling brings both accounts back to zero. A second cancel gets the same refusal
        // message as vouchers.
        await Books.OkAsync(client.PostAsync($"api/AccountTransfer/{id}/cancel", null));
        Assert.Equal((0m, 0m), (await client.BalanceAsync(debit), await client.BalanceAsync(credit)));
        Assert.Equal(Messages.CannotCancelvoucher, await Books.RefusedAsync(client.PostAsync($"api/AccountTransfer/{id}/cancel", null)));
        // The transfer uses number + 1, so the refusal comes from both sides being the same
        // account, not from a reused number.
        Assert.Equal("لا يمكن التحويل من حساب إلى نفسه — اختر حسابين مختلفين", await Books.RefusedAsync(client.PostAsJsonAsync("api/AccountTransfer",
            new { Number = number + 1, Date = Books.Now, Value = 5m, DebitAccountId = debit, CreditAccountId = debit, UserId = user })));
    }

    [Fact]
    public async Task Commission_on_a_sales_reps_sale_is_listed_and_paid_from_the_treasury()
    {
        var client = await api.SignedInClientAsync();
        var (item, unit, inventory) = await client.StockedItemAsync("قلم أزرق", 20m);
        var street = (string)(await client.GetOkAsync("api/Place?type=4")).AsArray()[0]!["id"]!;
        var city = (string)(await client.GetOkAsync("api/Marketer/preload"))["cities"]![0]!["key"]!;
        await client.PostOkAsync("api/Marketer", new
        {
            Name = "مندوب أحمد", Number = 1, PhoneNumber = "0922222222", IsActive = true, StartDate = Books.Today,
            StreetId = street, MarketingAreaId = city, Classification = 1
        });
        // The new sales rep gets an account, found by searching its name; its key is what the sale
        // and the commission list refer to.
        var rep = (string)(await client.GetOkAsync("api/Account?SearchTerm=" + Uri.EscapeDataString("مندوب أحمد"))).AsArray().Single()!["key"]!;
        var sales = await client.GetOkAsync("api/SalesInvoice/preload");
        var treasury = Books.IdOf(sales["paymentAccounts"]!, Books.Treasury);
        // The sale is 5 items at 10, for a total of 50, with OrdersCommission 10. The expected
        // commission of 5 matches 10 percent of that 50.
        await client.PostOkAsync("api/SalesInvoice", new
        {
            Type = 1, TotalValue = 50m, NetValue = 50m, PaidValue = 50m, Date = Books.Now, InventoryId = inventory, PaymentAccountId = treasury,
            InvoiceDetails = new[] { new { ItemId = item, MeasureUnitId = unit, Quantity = 5m, Price = 10m, TotalPrice = 50m, NetValue = 50m } },
            TargetAccount = sales["cashCustomer"], MarketerAccount = new { AccountId = rep, Name = "مندوب أحمد", Type = 2 }, OrdersCommission = 10m
        });

        var commission = (await client.GetOkAsync("api/CustomerCommission"))["commissions"]!.AsArray().Single(c => (string)c!["account"]!["key"]! == rep)!;
        Assert.Equal(5m, (decimal)commission["commissionValue"]!);
        var (treasuryBefore, before) = (await client.BalanceAsync(treasury), await client.TrialBalanceAsync());

        // Commissions maps each commission id to the number of the sales invoice it came from.
        await Books.OkAsync(client.PostAsJsonAsync("api/CustomerCommission/exchange", new
        {
            PaymentAccountId = treasury, Note = "عمولة المندوب",
            Commissions = new Dictionary<string, int> { [(string)commission["id"]!] = (int)commission["salesInvoiceNumber"]! }
        }));

        // Paying the 5 lowers the treasury by 5 and raises trial balance line "405" by 5. The paid
        // commission then leaves the list, and the payment appears as an exchange voucher with the
        // given note.
        Assert.Equal(treasuryBefore - 5m, await client.BalanceAsync(treasury));
        Assert.Equal(before.GetValueOrDefault("405") + 5m, (await client.TrialBalanceAsync())["405"]);
        Assert.DoesNotContain((await client.GetOkAsync("api/CustomerCommission"))["commissions"]!.AsArray(), c => (string)c!["account"]!["key"]! == rep);
        Assert.Contains((await client.GetOkAsync($"api/Voucher?type={Exchange}&StartDate={Books.Today}&EndDate={Books.Today}")).AsArray(),
            v => (string)v!["note"]! == "عمولة المندوب" && (decimal)v["value"]! == 5m);
    }

    [Fact]
    public async Task Inter_branch_transfer_moves_cash_to_the_other_branch_through_the_inter_branch_accounts()
    {
        var client = await api.SignedInClientAsync();
        // A non-main department under parent "01" serves as the target branch.
        var branch = (string)(await client.PostOkAsync("api/Department", new { Name = "فرع بنغازي", IsMain = false, ParentNumber = "01" }))["id"]!;
        var preload = await client.GetOkAsync("api/InterBranchTransfer/preload");
        Assert.Contains(preload["availableTargetDepartments"]!.AsArray(), d => (string)d!["key"]! == branch);
        var treasury = Books.IdOf(preload["sourceAccounts"]!, Books.Treasury);
        // Single requires the new branch to offer exactly one target account.
        var target = (string)(await client.GetOkAsync($"api/InterBranchTransfer/target-accounts/{branch}")).AsArray().Single()!["key"]!;
        var (treasuryBefore, before) = (await client.BalanceAsync(treasury), await client.TrialBalanceAsync());

        var id = await client.PostOkAsync("api/InterBranchTransfer", new
        {
            Number = (int)preload["maxNumber"]!, Date = Books.Now, Value = 50m, Note = "تمويل الفرع",
            TargetDepartmentId = branch, SourceAccountId = treasury, TargetAccountId = target
        });
        // The route answers with the new transfer's id, which must not be the empty Guid.
        Assert.NotEqual(Guid.Empty, (Guid)id);

        Assert.Equal(treasuryBefore - 50m, await client.BalanceAsync(treasury));
        // In the sending branch, line "10401" rises by 50. Within the target branch, with
        // crossBranches on, line "10202" holds 50 and line "10401" holds −50.
        Assert.Equal(before.GetValueOrDefault("10401") + 50m, (await client.TrialBalanceAsync())["10401"]);
        var inBranch = await client.TrialBalanceAsync($"?departmentId={branch}&crossBranches=true");
        Assert.Equal((50m, -50m), (inBranch["10202"], inBranch["10401"]));
    }

    [Fact]
    public async Task Voucher_edited_only_in_its_note_keeps_its_balance()
    {
        var client = await api.SignedInClientAsync();
        var (number, customer, treasury) = await VoucherPreloadAsync(client, Receive);
        object Voucher(string note) => new { Number = number, Type = Receive, Date = Books.Now, Value = 70m, Paid = 70m, Note = note, TargetAccountId = customer, PaymentAccountId = treasury };
        await client.PostOkAsync("api/Voucher", Voucher("دفعة"));
        var id = (string)(await client.GetOkAsync($"api/Voucher/filter?type={Receive}&StartDate={Books.Today}&EndDate={Books.Today}")).AsArray().Single(v => (int)v!["number"]! == number)!["id"]!;
        // The running balance is read before the edit so it can be compared with the balances
        // reported after it.
        var balance = await client.RunningBalanceAsync(customer);

        var edited = await Books.OkAsync(client.PutAsJsonAsync($"api/Voucher/{id}", Voucher("دفعة نقدية")));

        // Changing only the note leaves the balance unchanged, both in the edit response's item1
        // and in the voucher read back afterwards.
        Assert.Equal((balance, balance), ((decimal)edited["item1"]!, (decimal)(await client.GetOkAsync($"api/Voucher/{id}"))["balance"]!));
    }
}

/// <summary>
/// The date rules every money job passes first: an open fiscal year, no future date, the back-dating window.
/// </summary>
public class FiscalYearRuleTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    [Fact]
    public async Task Voucher_dated_outside_an_open_fiscal_year_or_past_the_back_dating_window_is_refused()
    {
        var client = await api.SignedInClientAsync();
        var today = DateTime.Today;
        // A fiscal year three years back is created and then closed through its key, to test dates
        // that fall in a closed year.
        var closed = await client.PostOkAsync("api/FiscalYear", new
        {
            Code = "FY" + (today.Year - 3), StartDate = new DateTime(today.Year - 3, 1, 1), EndDate = new DateTime(today.Year - 3, 12, 31)
        });
        await Books.OkAsync(client.PostAsync($"api/FiscalYear/{closed["key"]}/close", null));
        // The window reaches back 7 days, which may cross into last year.
        await client.PostOkAsync("api/FiscalYear", new
        {
            Code = "FY" + (today.Year - 1), StartDate = new DateTime(today.Year - 1, 1, 1), EndDate = new DateTime(today.Year - 1, 12, 31)
        });
        var preload = await client.GetOkAsync("api/Voucher/preload?type=2");
        var number = (int)preload["maxNumber"]!;
        // All posts reuse one number; every refused post leaves it free, so the final accepted
        // post can take it. Dates are sent in the sortable "s" format without an offset.
        Task<HttpResponseMessage> Post(DateTime date) => client.PostAsJsonAsync("api/Voucher", new
        {
            Number = number, Type = 2, Date = date.ToString("s"), Value = 10m, Paid = 10m,
            TargetAccountId = Books.IdOf(preload["targetAccounts"]!, Books.CashCustomer),
            PaymentAccountId = Books.IdOf(preload["paymentAccounts"]!, Books.Treasury)
        });

        // Tomorrow is refused as a future date.
        Assert.Equal(Messages.FutureDateNotAllowed, await Books.RefusedAsync(Post(today.AddDays(1))));
        var unopened = new DateTime(today.Year - 5, 6, 1);
        // Five years back no fiscal year exists. The message embeds the date formatted as
        // dd/MM/yyyy.
        Assert.Equal(string.Format(Messages.DateNotInAnyFiscalYear, unopened.ToString("dd/MM/yyyy")), await Books.RefusedAsync(Post(unopened)));
        var inClosed = new DateTime(today.Year - 3, 6, 1);
        // Three years back falls in the year closed above.
        Assert.Equal(string.Format(Messages.DateInClosedFiscalYear, inClosed.ToString("dd/MM/yyyy")), await Books.RefusedAsync(Post(inClosed)));
        // Eight days back is refused with a window of 7, while exactly seven days back is
        // accepted, so the limit itself is allowed.
        Assert.Equal(string.Format(Messages.DateBeyondBackdateWindow, 7), await Books.RefusedAsync(Post(today.AddDays(-8))));

        await Books.OkAsync(Post(today.AddDays(-7)));
    }
}
