/*
 * Computes the figures behind a profit report from the ERP database context. These are signed
 * account and account-tree balances over a date range, sales profit per invoice detail, item
 * damage and adjustment totals, and drill-down rows for those totals. The AccountDetails,
 * SalesInvoiceDetails, ItemDamages and InventoryDetailAccountingHistories queries pass through
 * ApplyDepartmentFilter, which narrows them to FilterModel.DepartmentIds when any are given. Sales
 * profit is computed in memory: invoice details are loaded with their measure unit and stock
 * locations, then GetProfitOfSaleDetail weighs sale price against purchase cost. Drill-down
 * methods are built from the same filters and metric as the matching totals.
 */
using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.ItemDamageDetails;
using IxdaLor.ERP.Core.Entities.ItemDamages;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;
using IxdaLor.ERP.Core.Models.Enums.SalesInvoice;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.ProfitReports;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    /// <summary>
    /// Holds no state besides the context, so every call queries the database afresh.
    /// </summary>
    public class ProfitReportRepository : IProfitReportRepository
    {
        private readonly ERPDbContext _context;
        public ProfitReportRepository(ERPDbContext context)
        {
            _context = context;
        }
        /// <summary>
        /// Sums Debtor minus the absolute Creditor over entries posted to the tree node whose
        /// number matches exactly. The start bound compares calendar days, while the entry's day is
        /// compared with EndDate as given, so an EndDate carrying a time of day still takes in that
        /// whole day. For entries 100/−40 and 10/50 the sum is 60 + (−40) = 20.
        /// </summary>
        public async Task<decimal> GetAccountTreeBalanceAsync(string accountTreeNumber, FilterModel model)
        {
            var result = await ApplyDepartmentFilter(
                    _context.AccountDetails
                        .Where(ad => ad.Account.AccountsTree.Number == accountTreeNumber
                                     && ad.Date.Date >= model.StartDate.Date
                                     && ad.Date.Date <= model.EndDate),
                    model,
                    ad => ad.DepartmentId
                )
                .OrderBy(ad => ad.Date)
                .SumAsync(ad => ad.Debtor - Math.Abs(ad.Creditor));
            // Rounds to three places, using decimal Math.Round's default banker's rounding so
            // 0.0125 gives 0.012, and then drops the sign, so −12.3456 becomes 12.346 and callers
            // cannot tell a credit balance from a debit one.
            return Math.Abs(Math.Round(result, 3));
        }

        /// <summary>
        /// Matches every tree number that starts with the given number followed by "0": for "5"
        /// that is "50" and "501", not "5" itself or "51". Entries are grouped by account name, so
        /// two accounts sharing a name merge into one row. Each row is rounded to three places and
        /// made positive on its own before the list is sorted by name.
        /// </summary>
        public async Task<List<GeneralExpensesModel>> GetAccountTreeBalanceStartWithAsync(
            string accountTreeNumber, FilterModel model)
        {
            return await ApplyDepartmentFilter(
                    _context.AccountDetails
                        .Where(ad => ad.Account.AccountsTree.Number.StartsWith(accountTreeNumber + "0")
                                     && ad.Date.Date >= model.StartDate.Date
                                     && ad.Date.Date <= model.EndDate),
                    model,
                    ad => ad.DepartmentId
                )
                .GroupBy(ad => ad.Account.Name)
                .Select(group => new GeneralExpensesModel
                {
                    AccountName = group.Key,
                    TotalBalance = Math.Abs(decimal.Round(group.Sum(ad => ad.Debtor - Math.Abs(ad.Creditor)), 3)),
                })
                .OrderBy(result => result.AccountName).ToListAsync();
        }

        /// <summary>
        /// Same metric, date bounds and rounding as GetAccountTreeBalanceAsync, but matched on a
        /// single account's number rather than its tree node.
        /// </summary>
        public async Task<decimal> GetAccountBalanceAsync(string accountNumber, FilterModel model)
        {
            var result = await ApplyDepartmentFilter(
                    _context.AccountDetails
                        .Where(ad => ad.Account.Number == accountNumber
                                     && ad.Date.Date >= model.StartDate.Date
                                     && ad.Date.Date <= model.EndDate),
                    model,
                    ad => ad.DepartmentId
                )
                .OrderBy(ad => ad.Date)
                .SumAsync(ad => ad.Debtor - Math.Abs(ad.Creditor));
            return Math.Abs(Math.Round(result, 3));
        }

        /// <summary>
        /// Takes details of active, certified invoices whose invoice day lies inside the range on
        /// both ends. It loads the measure unit and each location's inventory detail that
        /// GetProfitOfSaleDetail reads, and sums that per-detail profit in memory after the query
        /// has run.
        /// </summary>
        public async Task<decimal> GetProfitOfSalesInvoicesAsync(FilterModel model)
        {
            return await Task.FromResult((await ApplyDepartmentFilter(
                    _context.SalesInvoiceDetails
                        .Where(s => s.SalesInvoice.Date.Date >= model.StartDate.Date &&
                                    s.SalesInvoice.Date.Date <= model.EndDate.Date &&
                                    s.SalesInvoice.Status == SalesInvoiceStatus.Active && s.SalesInvoice.IsCertified),
                    model,
                    s => s.SalesInvoice.DepartmentId
                )
                .Include(s => s.ItemMeasureUnit)
                .Include(s => s.SalesDetailLocations).ThenInclude(sl => sl.InventoryDetail)
                .ToListAsync())
                .Select(GetProfitOfSaleDetail).Sum());
        }
        /// <summary>
        /// The newest-first ordering makes FirstAsync the latest history and LastAsync the
        /// earliest; Id breaks ties on the same date. With entries on the 1st, 10th and 20th, the
        /// tuple holds the 20th's FirstPeriodProductionsValue and then the 1st's. Three queries
        /// run: AnyAsync, FirstAsync and LastAsync.
        /// </summary>
        public async Task<(decimal, decimal)> GetInventoryDetailAccountingHistoryAsync(FilterModel model)
        {
            var query = _context.InventoryDetailAccountingHistories.AsNoTracking()
                .Where(s => s.Date.Date >= model.StartDate.Date
                            && s.Date.Date <= model.EndDate.Date);
            query = ApplyDepartmentFilter(query, model, s => s.DepartmentId);
            var ordered = query
                .OrderByDescending(ul => ul.Date).ThenByDescending(ul => ul.Id);

            // An empty range returns (0, 0) instead of letting FirstAsync throw on no rows.
            if (!await ordered.AnyAsync()) return (0, 0);

            var first = await ordered.FirstAsync();
            var last = await ordered.LastAsync();

            return (first.FirstPeriodProductionsValue, last.FirstPeriodProductionsValue);
        }

        /// <summary>
        /// Sums only damages, which are losses; adjustments are totalled by
        /// GetItemAdjustmentsAsync.
        /// </summary>
        public async Task<decimal> GetItemDamagesAsync(FilterModel model)
        {
            // The start bound compares the full timestamp with the start day, while the end bound
            // compares calendar days; TotalPrice is summed without rounding.
            return await ApplyDepartmentFilter(_context.ItemDamages.AsNoTracking()
                     .Where(s => s.Date >= model.StartDate.Date
                                 && s.Date.Date <= model.EndDate.Date
                                 && s.DamageState == DamageState.Damage),
                    model,
                    s => s.DepartmentId
                )
                .SumAsync(ul => ul.TotalPrice);
        }
        /// <summary>
        /// Mirror of GetItemDamagesAsync for DamageState.Adjustment rows, with the same date
        /// bounds.
        /// </summary>
        public async Task<decimal> GetItemAdjustmentsAsync(FilterModel model)
        {
            return await ApplyDepartmentFilter(_context.ItemDamages.AsNoTracking()
                     .Where(s => s.Date >= model.StartDate.Date
                                 && s.Date.Date <= model.EndDate.Date
                                 && s.DamageState == DamageState.Adjustment),
                    model,
                    s => s.DepartmentId
                )
                .SumAsync(ul => ul.TotalPrice);
        }
        /// <summary>
        /// Same selection as GetProfitOfSalesInvoicesAsync, grouped by invoice so each result row
        /// is one invoice with its account names and stored TotalValue. The two account includes
        /// are there because both names are read from the group key. Profit is truncated toward
        /// zero at three places, not rounded: 12.3459 gives 12.345 and −1.2349 gives −1.234.
        /// </summary>
        public async Task<ICollection<SalesInvoiceModel>> GetProfitOfEverySalesInvoicesAsync(FilterModel model)
        {
            return await Task.FromResult((await ApplyDepartmentFilter(
                            _context.SalesInvoiceDetails
                                .Where(s => s.SalesInvoice.Date.Date >= model.StartDate.Date &&
                                            s.SalesInvoice.Date.Date <= model.EndDate.Date &&
                                            s.SalesInvoice.Status == SalesInvoiceStatus.Active && s.SalesInvoice.IsCertified),
                            model,
                            s => s.SalesInvoice.DepartmentId
                        )
                        .Include(s => s.SalesInvoice).ThenInclude(sl => sl.TargetAccount)
                        .Include(s => s.SalesInvoice).ThenInclude(sl => sl.PaymentAccount)
                        .Include(s => s.ItemMeasureUnit)
                        .Include(s => s.SalesDetailLocations).ThenInclude(sl => sl.InventoryDetail)
                        .GroupBy(sl => sl.SalesInvoice)
                        .ToListAsync())
                    .Select(c =>
                        new SalesInvoiceModel
                        {
                            InvoiceNumber = c.Key.Number,
                            TargetAccountName = c.Key.TargetAccount.Name,
                            PaymentAccountName = c.Key.PaymentAccount.Name,
                            TotalValue = c.Key.TotalValue,
                            Profit = Math.Truncate(c.Select(GetProfitOfSaleDetail).Sum() * 1000) / 1000
                        })
                    .ToList());
        }

        /// <summary>
        /// Builds one filtered query and runs it twice, grouped by payment account and then by
        /// target account, so each invoice detail counts once in each grouping.
        /// </summary>
        public async Task<SalesInvoiceGroupingModel> GetProfitGroupingAsync(FilterModel model)
        {
            var sales = ApplyDepartmentFilter(
                _context.SalesInvoiceDetails
                    .Where(s => s.SalesInvoice.Date.Date >= model.StartDate.Date &&
                                s.SalesInvoice.Date.Date <= model.EndDate.Date &&
                                s.SalesInvoice.Status == SalesInvoiceStatus.Active && s.SalesInvoice.IsCertified
                    )
                    .Include(s => s.SalesInvoice).ThenInclude(sl => sl.TargetAccount)
                    .Include(s => s.SalesInvoice).ThenInclude(sl => sl.PaymentAccount)
                    .Include(s => s.ItemMeasureUnit)
                    .Include(s => s.SalesDetailLocations).ThenInclude(sl => sl.InventoryDetail),
                model,
                s => s.SalesInvoice.DepartmentId);

            var salesGroupingPayment = await sales.GroupBy(sl => sl.SalesInvoice.PaymentAccount).ToListAsync();
            var salesGroupingTarget = await sales.GroupBy(sl => sl.SalesInvoice.TargetAccount).ToListAsync();

            // Within a group, details are regrouped by invoice so each invoice's TotalValue is
            // added once: an invoice of 300 with three detail lines adds 300, not 900. Profit
            // still sums over every detail and is truncated to three places.
            var resultPayment = salesGroupingPayment.Select(c =>
                new SalesInvoiceModel
                {
                    PaymentAccountName = c.Key.Name,
                    TotalValue = c.GroupBy(v => v.SalesInvoice).Select(x => x.Key.TotalValue).Sum(),
                    Profit = Math.Truncate(c.Select(GetProfitOfSaleDetail).Sum() * 1000) / 1000
                }).ToList();

            // Same shape as the payment grouping, keyed and named by the target account instead.
            var resultTarget = salesGroupingTarget.Select(c =>
                new SalesInvoiceModel
                {
                    TargetAccountName = c.Key.Name,
                    TotalValue = c.GroupBy(v => v.SalesInvoice).Select(x => x.Key.TotalValue).Sum(),
                    Profit = Math.Truncate(c.Select(GetProfitOfSaleDetail).Sum() * 1000) / 1000
                }
                ).ToList();

            return await Task.FromResult(new SalesInvoiceGroupingModel
            {
                SalesGroupingPayment = resultPayment.ToList(),
                SalesGroupingTarget = resultTarget.ToList()
            });
        }
        /// <summary>
        /// Groups active, certified details by the item behind their measure unit. The item's name
        /// goes into PaymentAccountName, TotalValue sums the details' NetValue rather than invoice
        /// totals, and only SalesGroupingPayment is filled.
        /// </summary>
        public async Task<SalesInvoiceGroupingModel> GetProfitGroupingByItemAsync(FilterModel model)
        {

            var salesGroupingPayment = await ApplyDepartmentFilter(_context.SalesInvoiceDetails
                                .Where(s => s.SalesInvoice.Date.Date >= model.StartDate.Date
                                            && s.SalesInvoice.Date.Date <= model.EndDate.Date
                                            && s.SalesInvoice.Status == SalesInvoiceStatus.Active && s.SalesInvoice.IsCertified
                                )
                                .Include(s => s.ItemMeasureUnit)
                                .Include(s => s.SalesDetailLocations).ThenInclude(sl => sl.InventoryDetail),
                model, s => s.SalesInvoice.DepartmentId)
                .GroupBy(sl => sl.ItemMeasureUnit.Item).ToListAsync();

            var resultPayment = salesGroupingPayment.Select(c =>
                new SalesInvoiceModel
                {
                    PaymentAccountName = c.Key.Name,
                    TotalValue = c.Sum(x => x.NetValue),
                    Profit = Math.Truncate(c.Select(GetProfitOfSaleDetail).Sum() * 1000) / 1000
                }
                ).ToList();

            return await Task.FromResult(new SalesInvoiceGroupingModel
            {
                SalesGroupingPayment = resultPayment.ToList(),
            });
        }

        /// <summary>
        /// Fills in the counterparty for discount entries from the invoice that has the same
        /// number and department. Entries without a document number keep a null counterparty.
        /// </summary>
        public async Task<List<ProfitDrillDetailModel>> GetDiscountDrillDetailsAsync(string accountTreeNumber, FilterModel model)
        {
            // Only sale and purchase bill entries that carry a document number feed the invoice
            // lookups.
            var operations = new[] { OperationType.SaleBill, OperationType.PurchaseBill };
            var entries = await GetTreeEntriesAsync(accountTreeNumber, model);
            var ops      = operations;
            // Both number lists are built with the same filter, so each invoice table is searched
            // with the numbers of sale and purchase bills alike; Distinct keeps each number once.
            var purchaseNumbers = entries.Where(e => e.OperationType.HasValue && ops.Contains(e.OperationType.Value) && e.DocumentNumber.HasValue)
                                         .Select(e => e.DocumentNumber!.Value).Distinct().ToList();
            var saleNumbers     = entries.Where(e => e.OperationType.HasValue && ops.Contains(e.OperationType.Value) && e.DocumentNumber.HasValue)
                                         .Select(e => e.DocumentNumber!.Value).Distinct().ToList();
            var purchaseCounterparties = await _context.PurchaseInvoices.AsNoTracking()
                .Where(v => purchaseNumbers.Contains(v.Number))
                .Select(v => new { v.Number, v.DepartmentId, Name = v.TargetAccount.Name })
                .ToListAsync();
            // Keyed by number and department, so the same number in another department maps
            // separately; if one pair still has several invoices, the first row's name wins.
            var purchaseCpMap = purchaseCounterparties
                .GroupBy(r => (r.Number, r.DepartmentId))
                .ToDictionary(g => g.Key, g => g.First().Name);
            var saleCounterparties = await _context.SalesInvoices.AsNoTracking()
                .Where(v => saleNumbers.Contains(v.Number))
                .Select(v => new { v.Number, v.DepartmentId, Name = v.TargetAccount.Name })
                .ToListAsync();
            // Built the same way as the purchase map, from sales invoices.
            var saleCpMap = saleCounterparties
                .GroupBy(r => (r.Number, r.DepartmentId))
                .ToDictionary(g => g.Key, g => g.First().Name);
            foreach (var entry in entries)
            {
                var opType = entry.OperationType;
                var number = entry.DocumentNumber;
                var dept   = entry.DepartmentId;
                if (!number.HasValue) continue;
                // Every operation other than PurchaseBill is looked up among sales invoices.
                string? resolvedName = opType == OperationType.PurchaseBill
                    ? purchaseCpMap.GetValueOrDefault((number.Value, dept))
                    : saleCpMap.GetValueOrDefault((number.Value, dept));
                // A number with no invoice in the same department leaves the name null; a null
                // department matches only an invoice whose department is also null.
                entry.Row.CounterpartyName = resolvedName;
            }
            // Values are flipped only when their sum is negative, matching the sign the totals
            // drop.
            return NormalizeSign(entries.Select(e => e.Row).ToList());
        }

        /// <summary>
        /// Reuses the tree entries and shows each posting's own account name as the counterparty,
        /// then aligns signs like the discount drill-down.
        /// </summary>
        public async Task<List<ProfitDrillDetailModel>> GetAccountTreeDrillDetailsAsync(string accountTreeNumber, FilterModel model)
        {
            var entries = await GetTreeEntriesAsync(accountTreeNumber, model);
            foreach (var entry in entries)
            {
                entry.Row.CounterpartyName = entry.AccountName;
            }
            return NormalizeSign(entries.Select(e => e.Row).ToList());
        }

        /// <summary>
        /// Uses the same account-tree match, date bounds and department filter as
        /// GetAccountTreeBalanceAsync, so the rows' values sum to that method's total before its
        /// rounding and sign removal. Rows come back oldest first.
        /// </summary>
        private async Task<List<TreeDrillEntry>> GetTreeEntriesAsync(string accountTreeNumber, FilterModel model)
        {
            var query = ApplyDepartmentFilter(
                _context.AccountDetails.AsNoTracking()
                    .Where(ad => ad.Account.AccountsTree.Number == accountTreeNumber
                                 && ad.Date.Date >= model.StartDate.Date
                                 && ad.Date.Date <= model.EndDate),
                model,
                ad => ad.DepartmentId
            );

            // Projects just the needed columns in SQL; a posting with no user yields a null
            // UserName.
            var rows = await query
                .OrderBy(ad => ad.Date)
                .Select(ad => new
                {
                    ad.Date,
                    ad.Note,
                    ad.OperationType,
                    ad.OperationNumber,
                    ad.DepartmentId,
                    AccountName = ad.Account.Name,
                    UserName = ad.User != null ? ad.User.Name : null,
                    // Net = Debtor - |Creditor| — same metric as GetAccountTreeBalanceAsync
                    Net = ad.Debtor - Math.Abs(ad.Creditor)
                })
                .ToListAsync();

            // Each entry carries the lookup keys beside the output row, so callers can resolve a
            // counterparty while only the row is returned.
            return rows.Select(e => new TreeDrillEntry
            {
                OperationType = e.OperationType,
                DocumentNumber = e.OperationNumber,
                DepartmentId = e.DepartmentId,
                AccountName = e.AccountName,
                Row = new ProfitDrillDetailModel
                {
                    Date = e.Date,
                    OperationType = e.OperationType,
                    DocumentNumber = e.OperationNumber,
                    UserName = e.UserName,
                    Note = e.Note,
                    Value = e.Net
                }
            }).ToList();
        }

        /// <summary>
        /// Ensures the detail rows return in the same sign as the total,
        /// so drilldown always reconciles with the card value shown on the report.
        /// </summary>
        private static List<ProfitDrillDetailModel> NormalizeSign(List<ProfitDrillDetailModel> rows)
        {
            // Example: values 50 and −80 total −30, so they become −50 and 80, which sum to 30
            // like the absolute card value. A zero or positive total leaves the rows untouched.
            // The list is changed in place and the same instance is returned.
            var total = rows.Sum(r => r.Value);
            if (total < 0)
                rows.ForEach(r => r.Value = -r.Value);
            return rows;
        }
        /// <summary>
        /// Loads damages of the requested state with their user and each detail's item and measure
        /// units. It then splits every damage's TotalPrice over its detail lines in proportion to
        /// each line's absolute net quantity. A damage with no detail lines produces no rows.
        /// </summary>
        public async Task<List<ProfitDrillDetailModel>> GetItemDamageDrillDetailsAsync(DamageState damageState, FilterModel model)
        {
            var damages = await ApplyDepartmentFilter(
                _context.ItemDamages.AsNoTracking()
                    .Where(s => s.Date >= model.StartDate.Date
                                && s.Date.Date <= model.EndDate.Date
                                && s.DamageState == damageState),
                model,
                s => s.DepartmentId
            )
            .Include(s => s.User)
            .Include(s => s.ItemDamageDetails).ThenInclude(d => d.Item)
                .ThenInclude(i => i.ItemMeasureUnits)
            .OrderBy(s => s.Date)
            .ToListAsync();

            var result = new List<ProfitDrillDetailModel>();
            foreach (var damage in damages)
            {
                // Net boxes per detail line
                var netBoxes = damage.ItemDamageDetails.Select(d =>
                {
                    // The box size is the first measure unit, in loaded order, holding more than
                    // one piece; with none, FirstOrDefault gives 0 and the next line treats it as
                    // 1.
                    var boxSize = d.Item.ItemMeasureUnits
                        .Where(u => u.Quantity > 1)
                        .Select(u => u.Quantity)
                        .FirstOrDefault();
                    if (boxSize == 0) boxSize = 1;
                    // Pieces in the line: 2 boxes of 12 plus 5 loose pieces gives 29.
                    var qty = d.SizingBoxQuantity * boxSize + d.SizingPieceQuantity;
                    // A damage counts the pieces themselves, while an adjustment counts the change
                    // from the old quantity. Old 40 and counted 29 gives 11, and a count above the
                    // old quantity gives a negative net.
                    var net = damageState == DamageState.Damage ? qty : (d.OldQuantity - qty);
                    return (d.Item.Name, net);
                }).ToList();

                // Absolute values keep negative adjustment lines from cancelling positive ones in
                // the weights.
                var totalAbsNet = netBoxes.Sum(n => Math.Abs(n.net));

                decimal allocated = 0;
                for (int i = 0; i < netBoxes.Count; i++)
                {
                    decimal lineValue;
                    // Example with TotalPrice 100 and nets 1, 1, 1: the first two lines get 33.333
                    // each and the last gets 100 − 66.666 = 33.334. A single-line damage takes the
                    // whole TotalPrice.
                    if (i == netBoxes.Count - 1)
                    {
                        // Last line gets the remainder so the sum is exactly TotalPrice
                        lineValue = damage.TotalPrice - allocated;
                    }
                    else if (totalAbsNet == 0)
                    {
                        // When every net is zero, each line but the last gets an equal share
                        // rounded to three places, which avoids dividing by the zero total.
                        lineValue = decimal.Round(damage.TotalPrice / netBoxes.Count, 3);
                    }
                    else
                    {
                        lineValue = decimal.Round(damage.TotalPrice * Math.Abs(netBoxes[i].net) / totalAbsNet, 3);
                    }
                    allocated += lineValue;

                    // Each row names the item as counterparty and reports the line's net quantity,
                    // which may be negative for adjustments.
                    result.Add(new ProfitDrillDetailModel
                    {
                        Date = damage.Date,
                        DocumentNumber = damage.Number,
                        CounterpartyName = netBoxes[i].Name,
                        UserName = damage.User?.Name,
                        Note = damage.Note,
                        Quantity = netBoxes[i].net,
                        Value = lineValue
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Pairs an output row with the keys its counterparty is resolved from.
        /// </summary>
        private sealed class TreeDrillEntry
        {
            public ProfitDrillDetailModel Row { get; set; } = null!;
            public OperationType? OperationType { get; set; }
            public int? DocumentNumber { get; set; }
            public Guid? DepartmentId { get; set; }
            public string AccountName { get; set; } = null!;
        }

        /// <summary>
        /// Maps (number, department) to the target account name of vouchers of one type. An empty
        /// number list returns an empty map without a query, and repeated pairs keep the first
        /// name.
        /// </summary>
        private async Task<Dictionary<(int Number, Guid? DepartmentId), string>> GetDocumentCounterpartyAsync(
            VoucherType type, List<int> numbers)
        {
            if (numbers.Count == 0) return new();

            return (await _context.Vouchers.AsNoTracking()
                .Where(v => v.Type == type && numbers.Contains(v.Number))
                .Select(v => new { v.Number, v.DepartmentId, v.TargetAccount.Name })
                .ToListAsync())
                .GroupBy(r => (r.Number, r.DepartmentId))
                .ToDictionary(g => g.Key, g => g.First().Name);
        }

        /// <summary>
        /// Base-unit quantity is the detail quantity times the measure unit size, and NetValue over
        /// it gives a per-piece price. Revenue counts only pieces that stayed sold across the
        /// locations, and their purchase cost is subtracted. Example: 2 boxes of 12 with NetValue
        /// 48 gives 24 pieces at 2. Locations selling 24 with 4 recovered at cost 1.5 give 20 net
        /// pieces costing 30, so profit is round(40, 4) − 30 = 10.
        /// </summary>
        private decimal GetProfitOfSaleDetail(SalesInvoiceDetail invoiceDetail)
        {
            var itemMeasureUnitQuantity = invoiceDetail.ItemMeasureUnit.Quantity;
            var quantity = invoiceDetail.Quantity * itemMeasureUnitQuantity;
            var unitPrice = invoiceDetail.NetValue / quantity;

            var results = invoiceDetail.SalesDetailLocations.Select(salesLocation =>
                CalculatePurchasePriceAndNetQuantity(salesLocation)).ToList();

            var purchasedPrice = results.Sum(r => r.PurchasedPrice);
            var netQuantity = results.Sum(r => r.NetQuantity);

            var price = unitPrice * netQuantity;
            return Math.Round(price, 4) - purchasedPrice;
        }

        /// <summary>
        /// Net pieces are sold minus recovered, costed at the inventory detail's
        /// PurchaseOutReduction per piece: 24 sold and 4 recovered at 1.5 each gives (30, 20).
        /// </summary>
        private (decimal PurchasedPrice, decimal NetQuantity) CalculatePurchasePriceAndNetQuantity(SalesDetailLocation detailLocation)
        {
            var netQuantity = detailLocation.Quantity - detailLocation.RecoveredQuantity;
            var purchasedPrice = detailLocation.InventoryDetail.PurchaseOutReduction;

            return (netQuantity * purchasedPrice, netQuantity);
        }

        /// <summary>
        /// With no department ids, null or empty, the query is returned unchanged and every
        /// department, including rows without one, is kept. Otherwise it builds selector.HasValue
        /// &amp;&amp; ids.Contains(selector.Value) on the selector's own parameter, so EF Core can
        /// translate it to an IN test over the ids. Rows with a null department are then excluded.
        /// </summary>
        private static IQueryable<T> ApplyDepartmentFilter<T>(
            IQueryable<T> source,
            FilterModel model,
            Expression<Func<T, Guid?>> departmentSelector)
        {
            if (model.DepartmentIds is { Count: > 0 })
            {
                // The ids are copied into a list that becomes a constant in the expression tree.
                var ids = model.DepartmentIds.ToList();
                // The selector's parameter is reused so the new lambda binds to the same row
                // variable its body refers to.
                var param = departmentSelector.Parameters[0];
                Expression<Func<T, bool>> predicate = Expression.Lambda<Func<T, bool>>(
                    Expression.AndAlso(
                        Expression.Property(departmentSelector.Body, nameof(Nullable<Guid>.HasValue)),
                        Expression.Call(
                            typeof(Enumerable), nameof(Enumerable.Contains), [typeof(Guid)],
                            Expression.Constant(ids),
                            Expression.Property(departmentSelector.Body, nameof(Nullable<Guid>.Value)))),
                    param);
                return source.Where(predicate);
            }

            return source;
        }
    }
}
