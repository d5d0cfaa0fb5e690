/*
 * Reads sales invoices from the ERPDbContext for the application layer, on top of the generic
 * Repository base. FindAsync, FindByClientRequestIdAsync and GetCompleteSaleInvoiceAsync return
 * tracked entities with chosen navigations loaded. The search and read-model methods use
 * AsNoTracking and project rows into output models inside the query. The two
 * SalesInvoiceFilterModel and FilterModel searches take a caller-supplied projection and apply
 * different filter rules. The remaining methods answer counting and existence questions with
 * single aggregate queries. Every method builds and runs its own query against the same context,
 * so no call order is needed between them.
 */
using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.SalesInvoices;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.Enums.SalesInvoice;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.RecoveredSales;
using IxdaLor.ERP.Core.Models.SalesInvoice;

using System.Linq.Expressions;
using ExtendOutputModel = IxdaLor.ERP.Core.Models.SalesInvoice.ExtendOutputModel;
using FilterModel = IxdaLor.ERP.Core.Models.SalesInvoice.FilterModel;


namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.SalesInvoices
{
    public class SalesInvoiceRepository : Repository<SalesInvoice>, ISalesInvoiceRepository
    {
        /// <summary>
        /// The same context instance is also handed to the base class; this class keeps its own
        /// reference so it can query the SalesInvoices and Accounts sets directly.
        /// </summary>
        private readonly ERPDbContext _context;

        public SalesInvoiceRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }



        /// <summary>
        /// When includeRelated is false this defers to the base lookup. When it is true it loads
        /// the invoice with its detail lines and its payments, each payment with its payment
        /// account, as a tracked entity. It yields null when no invoice has the id.
        /// </summary>
        public override async Task<SalesInvoice> FindAsync(Guid id, bool includeRelated = false)
        {
            if (!includeRelated)
                return await base.FindAsync(id, includeRelated);

            return await _context
                .SalesInvoices.Where(s => s.Id == id)
                .Include(s => s.SalesInvoiceDetails)
                .Include(s => s.Payments)
                .ThenInclude(p => p.PaymentAccount)
                .FirstOrDefaultAsync();

        }

        /// <summary>
        /// Counts across every invoice whatever its status, so the result is one above the highest
        /// number ever used. For example, stored numbers 1, 4 and 7 give 8.
        /// </summary>
        public async Task<int> GetMaxNumber()
        {
            // The AnyAsync check comes first because MaxAsync over an empty set of non-nullable
            // ints throws rather than returning zero, so an empty table falls through to 1.
            if (await _context.SalesInvoices.AnyAsync())
                return await _context.SalesInvoices.MaxAsync(s => s.Number) + 1;

            return await Task.FromResult(1);
        }

        public async Task<IEnumerable<TResult>> SearchAsync<TResult>(FilterModel model, Expression<Func<SalesInvoice, TResult>> target)
        {
            // Eager Includes لتقليل عدد الاستعلامات المنفصلة في الـ Select
            var query = _context.SalesInvoices.AsNoTracking() .Include(s => s.TargetAccount) .Include(s => s.PaymentAccount) .Include(s => s.User).Include(s => s.RecoveredSales).OrderBy(s => s.Number).AsQueryable();

            // الفلتره حسب الأقسام (فروع المستخدم)
            if (model.DepartmentIds != null && model.DepartmentIds.Count > 0)
            {
                // The selected department ids are copied into a plain list for the Contains call
                // in the query. Invoices with no DepartmentId are dropped whenever this filter is
                // given.
                var ids = model.DepartmentIds.ToList();
                // A positive Number replaces the date range entirely; otherwise only the date
                // parts are compared, so both end days are kept whole. For example, StartDate on
                // the 5th at 14:00 still matches an invoice on the 5th at 09:00. The account-name
                // match is a case-insensitive substring, and the results come back ordered by
                // Number.
                query = query.Where(p => p.DepartmentId.HasValue && ids.Contains(p.DepartmentId.Value));
            }

            // فلترة الفاتورة برقم الفاتورة
            if (model.Number > 0)
                query = query.Where(s => s.Number == model.Number);
            else // فلترة الفاتورة من تاريخ إلى تاريخ
                query = query.Where(s => s.Date.Date >= model.StartDate.Date && s.Date.Date <= model.EndDate.Date);


            //فلترة الفاتورة بمورد معين
            if (!string.IsNullOrWhiteSpace(model.TargetAccountName))
                query = query.Where(s => s.TargetAccount.Name.ToLower().Contains(model.TargetAccountName.ToLower()));

            // Whatever the other filters, only Active invoices are returned by this search.
            query = query.Where(s => s.Status == SalesInvoiceStatus.Active);

            // The caller's expression shapes each row. Because it is applied inside the query,
            // only what it reads is fetched.
            return await query.Select(target).ToListAsync();
        }



        /// <summary>
        /// Builds the full read model of one invoice in a single projected query and yields null
        /// when the id is not found. The target and marketer accounts come from correlated
        /// subqueries on Accounts and are null when no account matches. MarketerId and MarketId
        /// fall back to Guid.Empty when the customer has none, and SelectedInventory is null when
        /// no inventory is linked. Each detail line lists every measure unit of its item together
        /// with that unit's default barcode, which is null when the unit has no default barcode.
        /// </summary>
        public async Task<ExtendOutputModel> GetSalesInvoiceAsync(Guid salesInvoiceId)
        {
            return await _context
                .SalesInvoices
                .AsNoTracking()
                .Where(s => s.Id == salesInvoiceId)
                .Select(s => new ExtendOutputModel
                {
                    Id = s.Id,
                    Number = s.Number,
                    Date = s.Date.Date,
                    SelectedType = s.Type,
                    Note = s.Note,
                    Status = s.Status,
                    IsCertified = s.IsCertified,
                    TotalValue = s.TotalValue,
                    NetValue = s.NetValue,
                    PaidValue = s.PaidValue,
                    TotalReduction = s.TotalReduction,
                    SelectedTargetAccount = _context.Accounts.Where(a => a.Id == s.TargetAccountId).Select(a => new Core.Models.AccountingModels.AccountModels.CustomerAccountModel
                    {
                        AccountId = a.Id,
                        MarketerId = a.Customer.Marketer != null ? a.Customer.Marketer.Id : Guid.Empty,
                        MarketId = a.Customer.Market != null ? a.Customer.Market.Id : Guid.Empty,
                        Name = a.Name,
                        Type = a.Type
                    }).FirstOrDefault(),
                    SelectedPaymentAccount = new Core.Shared.KeyValuePair
                    {
                        Key = s.PaymentAccountId,
                        Value = s.PaymentAccount.Name
                    },
                    SelectedInventory = s.Inventory != null ? new Core.Shared.KeyValuePair
                    {
                        Key = s.Inventory.Id,
                        Value = s.Inventory.Name,
                    } : null,
                    SelectedMarketerAccount = _context
                        .Accounts
                        .Where(a => a.Id == s.MarketerAccountId)
                        .Select(a => new Core.Models.AccountingModels.AccountModels.CustomerAccountModel
                        {
                            AccountId = a.Id,
                            MarketerId = a.Customer.Marketer != null ? a.Customer.Marketer.Id : Guid.Empty,
                            MarketId = a.Customer.Market != null ? a.Customer.Market.Id : Guid.Empty,
                            Name = a.Name,
                            Type = a.Type
                        }).FirstOrDefault(),

                    ShipId = s.ShipId,
                    PortId = s.PortId,
                    CurrencyId = s.CurrencyId,

                    ShipName = s.Ship != null ? s.Ship.Name : null,
                    ShipOwnerName = s.Ship != null ? s.Ship.OwnerName : null,
                    ShipReferenceNumber = s.Ship != null ? s.Ship.ReferenceNumber : null,
                    PortName = s.Port != null ? s.Port.Name : null,
                    PortEnglishName = s.Port != null ? s.Port.EnglishName : null,

                    CurrencyName = s.Currency != null ? s.Currency.Name : null,
                    ExchangeRate = s.ExchangeRate,
                    BankReference = s.BankReference,

                    InvoiceDetails = s.SalesInvoiceDetails.Select(sd => new Core.Models.SalesInvoiceDetail.ExtendOutputModel
                    {
                        Id = sd.Id,
                        Item = new Core.Shared.KeyValuePair
                        {
                            Key = sd.ItemMeasureUnit.ItemId,
                            Value = sd.ItemMeasureUnit.Item.Name
                        },

                        MeasureUnit = new Core.Shared.KeyValuePair
                        {
                            Key = sd.ItemMeasureUnit.MeasureUnit.Id,
                            Value = sd.ItemMeasureUnit.MeasureUnit.Name
                        },
                        Quantity = sd.Quantity,
                        Price = sd.Price,
                        TotalPrice = sd.TotalPrice,
                        Reduction = sd.Reduction,
                        InvoicePercentageReduction = sd.InvoicePercentageReduction,
                        NetValue = sd.NetValue,

                        MeasureUnites = sd.ItemMeasureUnit.Item.ItemMeasureUnits.Select(itemUnit => new Core.Models.ItemComponent.Item.ItemUnitsModel
                        {
                            Id = itemUnit.MeasureUnit.Id,
                            Name = itemUnit.MeasureUnit.Name,
                            Barcode = itemUnit.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault(),
                            Price = itemUnit.Price,
                            PiceQuantity = itemUnit.Quantity
                        }).ToList()

                    }).ToList()

                }).FirstOrDefaultAsync();
        }


        /// <summary>
        /// Same projection as the id-based read, but it selects by invoice number.
        /// FirstOrDefaultAsync runs without an ordering, so if several invoices carry the number,
        /// which one comes back is not fixed. Unlike the id-based read, the detail lines here do
        /// not fill Id, so it keeps its default value.
        /// </summary>
        public async Task<ExtendOutputModel> GetSalesInvoiceByNumberAsync(int number)
        {
            return await _context
                .SalesInvoices
                .AsNoTracking()
                .Where(s => s.Number == number)
                .Select(s => new ExtendOutputModel
                {
                    Id = s.Id,
                    Number = s.Number,
                    Date = s.Date.Date,
                    SelectedType = s.Type,
                    Note = s.Note,
                    Status = s.Status,
                    IsCertified = s.IsCertified,
                    TotalValue = s.TotalValue,
                    NetValue = s.NetValue,
                    PaidValue = s.PaidValue,
                    TotalReduction = s.TotalReduction,
                    SelectedTargetAccount = _context.Accounts.Where(a => a.Id == s.TargetAccountId).Select(a => new Core.Models.AccountingModels.AccountModels.CustomerAccountModel
                    {
                        AccountId = a.Id,
                        MarketerId = a.Customer.Marketer != null ? a.Customer.Marketer.Id : Guid.Empty,
                        MarketId = a.Customer.Market != null ? a.Customer.Market.Id : Guid.Empty,
                        Name = a.Name,
                        Type = a.Type
                    }).FirstOrDefault(),
                    SelectedPaymentAccount = new Core.Shared.KeyValuePair
                    {
                        Key = s.PaymentAccountId,
                        Value = s.PaymentAccount.Name
                    },
                    SelectedInventory = s.Inventory != null ? new Core.Shared.KeyValuePair
                    {
                        Key = s.Inventory.Id,
                        Value = s.Inventory.Name,
                    } : null,
                    SelectedMarketerAccount = _context
                    .Accounts
                    .Where(a => a.Id == s.MarketerAccountId)
                    .Select(a => new Core.Models.AccountingModels.AccountModels.CustomerAccountModel
                    {
                        AccountId = a.Id,
                        MarketerId = a.Customer.Marketer != null ? a.Customer.Marketer.Id : Guid.Empty,
                        MarketId = a.Customer.Market != null ? a.Customer.Market.Id : Guid.Empty,
                        Name = a.Name,
                        Type = a.Type
                    }).FirstOrDefault(),
                    ShipId = s.ShipId,
                    PortId = s.PortId,
                    CurrencyId = s.CurrencyId,

                    ShipName = s.Ship != null ? s.Ship.Name : null,
                    ShipOwnerName = s.Ship != null ? s.Ship.OwnerName : null,
                    ShipReferenceNumber = s.Ship != null ? s.Ship.ReferenceNumber : null,
                    PortName = s.Port != null ? s.Port.Name : null,
                    PortEnglishName = s.Port != null ? s.Port.EnglishName : null,

                    CurrencyName = s.Currency != null ? s.Currency.Name : null,
                    ExchangeRate = s.ExchangeRate,
                    BankReference = s.BankReference,
                    InvoiceDetails = s.SalesInvoiceDetails.Select(sd => new Core.Models.SalesInvoiceDetail.ExtendOutputModel
                    {
                        Item = new Core.Shared.KeyValuePair
                        {
                            Key = sd.ItemMeasureUnit.ItemId,
                            Value = sd.ItemMeasureUnit.Item.Name
                        },
                        MeasureUnit = new Core.Shared.KeyValuePair
                        {
                            Key = sd.ItemMeasureUnit.MeasureUnit.Id,
                            Value = sd.ItemMeasureUnit.MeasureUnit.Name
                        },
                        Quantity = sd.Quantity,
                        Price = sd.Price,
                        TotalPrice = sd.TotalPrice,
                        Reduction = sd.Reduction,
                        InvoicePercentageReduction = sd.InvoicePercentageReduction,
                        NetValue = sd.NetValue,
                        MeasureUnites = sd.ItemMeasureUnit.Item.ItemMeasureUnits.Select(itemUnit => new Core.Models.ItemComponent.Item.ItemUnitsModel
                        {
                            Id = itemUnit.MeasureUnit.Id,
                            Name = itemUnit.MeasureUnit.Name,
                            Barcode = itemUnit.BarcodesV2.Where(C => C.IsDefault).Select(C => C.Value).FirstOrDefault(),
                            Price = itemUnit.Price,
                            PiceQuantity = itemUnit.Quantity
                        }).ToList()
                    }).ToList()

                }).FirstOrDefaultAsync();
        }
        /// <summary>
        /// Returns a tracked invoice whose ClientRequestId equals the given value, with its detail
        /// lines and each line's item measure unit loaded. It yields null when none matches.
        /// </summary>
        public async Task<SalesInvoice> FindByClientRequestIdAsync(string clientRequestId)
        {
            return await _context.SalesInvoices.Include(s => s.SalesInvoiceDetails)
                .ThenInclude(d => d.ItemMeasureUnit).FirstOrDefaultAsync(s => s.ClientRequestId == clientRequestId);
        }
        public async Task<IEnumerable<TResult>> GetSalesInvoiceAsync<TResult>(
  SalesInvoiceFilterModel model,
  Expression<Func<SalesInvoice, TResult>> target)
        {
            // Unlike SearchAsync, this query has no department filter and no status filter, and it
            // compares the full date and time against StartDate. Against EndDate only the date
            // part of the invoice is compared, so the whole end day is kept.
            var query = _context.SalesInvoices.AsNoTracking().AsQueryable();

            // فلترة حسب التاريخ عند عدم تحديد رقم الفاتورة
            if (model.SalesInvoiceNumber == 0)
                query = query.Where(s => s.Date >= model.StartDate && s.Date.Date <= model.EndDate);

            // فلترة حسب رقم الفاتورة
            if (model.SalesInvoiceNumber > 0)
                query = query.Where(s => s.Number == model.SalesInvoiceNumber);

            // فلترة حسب العميل
            else if (model.AccountId != Guid.Empty)
                query = query.Where(s => s.TargetAccountId == model.AccountId);

            // فلترة حسب المنتج + باركود
            else if (!string.IsNullOrWhiteSpace(model.ProductName) && !string.IsNullOrWhiteSpace(model.ItemBarcode))
            {
                // Only one branch of this chain applies, in this order: number, then account, then
                // product with barcode, then product, then barcode, then total. For example, with
                // number 0 and both an account and a product name given, only the account filter
                // is added on top of the date range. A negative number gets neither the date range
                // nor the number filter and drops into the chain. Both inputs are trimmed and
                // lowercased once here so the query compares lowercased, trimmed column values
                // against them.
                var nameLower = model.ProductName.Trim().ToLower();
                var barcodeLower = model.ItemBarcode.Trim().ToLower();
                // A single detail line must match the name, while the barcode may belong to any
                // measure unit of that line's item, not only to the unit that was sold. Both
                // matches are substrings.
                query = query.Where(s =>
                    s.SalesInvoiceDetails.Any(sd =>
                        sd.ItemMeasureUnit.Item.Name.Trim().ToLower().Contains(nameLower) &&
                        sd.ItemMeasureUnit.Item.ItemMeasureUnits.Any(dc =>
                            dc.BarcodesV2.Any(c => c.Value.Trim().ToLower().Contains(barcodeLower))
                        )
                    )
                );
            }
            // فلترة حسب المنتج فقط
            else if (!string.IsNullOrWhiteSpace(model.ProductName))
            {
                // Lowercased and trimmed once here, then matched as a substring of the item name
                // on any detail line of the invoice.
                var nameLower = model.ProductName.Trim().ToLower();
                // An invoice matches when at least one of its detail lines has an item whose
                // trimmed, lowercased name contains the text.
                query = query.Where(s =>
                    s.SalesInvoiceDetails.Any(sd =>
                        sd.ItemMeasureUnit.Item.Name.Trim().ToLower().Contains(nameLower)
                    )
                );
            }
            // فلترة حسب الباركود فقط
            else if (!string.IsNullOrWhiteSpace(model.ItemBarcode))
            {
                // Lowercased and trimmed once here, then compared with each stored barcode value
                // after that value is trimmed and lowercased as well.
                var barcodeLower = model.ItemBarcode.Trim().ToLower();
                // An invoice matches when any item on any of its lines has a barcode containing
                // the text, under any of that item's measure units.
                query = query.Where(s =>
                    s.SalesInvoiceDetails.Any(sd =>
                        sd.ItemMeasureUnit.Item.ItemMeasureUnits.Any(dc =>
                            dc.BarcodesV2.Any(c => c.Value.Trim().ToLower().Contains(barcodeLower))
                        )
                    )
                );
            }
            // فلترة حسب إجمالي الفاتورة
            else if (model.SalesInvoiceTotal > 0)
            {
                // The total must match exactly with no tolerance, and this filter is reached only
                // when none of the earlier criteria were given.
                query = query.Where(s => s.TotalValue == model.SalesInvoiceTotal);
            }

            // التنفيذ مع الدالة الديناميكية
            return await query.Select(target).ToListAsync();
        }


        /// <summary>
        /// Loads one tracked invoice with the widest graph in this class. This covers detail lines
        /// down to each location's inventory detail, both accounts and the marketer account,
        /// payments with their accounts, commissions, recovered sales and the inventory. It yields
        /// null when the id is not found.
        /// </summary>
        public async Task<SalesInvoice> GetCompleteSaleInvoiceAsync(Guid id)
        {
            return await _context.SalesInvoices
                .Include(s => s.SalesInvoiceDetails)
                .ThenInclude(s => s.SalesDetailLocations)
                .ThenInclude(sd => sd.InventoryDetail)
                .Include(s => s.TargetAccount)
                .Include(s => s.PaymentAccount)
                .Include(s => s.Payments)
                .ThenInclude(p => p.PaymentAccount)
                .Include(s => s.MarketerAccount)
                .Include(s => s.CustomerCommissions)
                .Include(s => s.RecoveredSales)
                .Include(s => s.Inventory)
                .FirstOrDefaultAsync(s => s.Id == id);
        }

        /// <summary>
        /// True when any invoice, in any status, already uses the number.
        /// </summary>
        public async Task<bool> IsExist(int number)
        {
            return await _context.SalesInvoices.AnyAsync(s => s.Number == number);
        }

        /// <summary>
        /// True when at least one location line of the invoice still has unrecovered quantity. For
        /// example, Quantity 10 and RecoveredQuantity 7 leaves 3, which gives true, while 10 and 10
        /// leaves 0. A missing invoice or one with no location lines gives false.
        /// </summary>
        public async Task<bool> HasQuantityToRecoverAsync(Guid salesInvoiceId)
        {
            return await _context.SalesInvoices.AnyAsync(s => s.Id == salesInvoiceId && s.SalesInvoiceDetails.Any(sd => sd.SalesDetailLocations.Any(sl => sl.Quantity - sl.RecoveredQuantity > 0)));
        }

        /// <summary>
        /// Counts every invoice regardless of status or department; 200 or more gives true and 199
        /// gives false.
        /// </summary>
        public async Task<bool> IsExistTwoHundredInvoiceAsync()
        {
            var count = await _context.SalesInvoices.CountAsync();
            if (count >= 200)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
