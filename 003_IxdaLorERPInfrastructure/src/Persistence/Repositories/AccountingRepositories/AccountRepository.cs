/*
 * Reads accounts, their ledger entries and wallets from the EF Core context to serve lookups,
 * paged searches, balance sums and name-existence checks. Each query is built as an IQueryable
 * chain, so its filters, ordering and projection are sent to the database together. The paged
 * searches run a count over the filtered set and then a second query for one page of that same
 * set. Balances are sums of Debtor minus Creditor over AccountDetails rows. The Admin methods call
 * IgnoreQueryFilters so they can reach accounts that the context's global filters would otherwise
 * hide.
 */
using LinqKit;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.AccountingRepositories;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountTreeReport;
using IxdaLor.ERP.Core.Models.AccountingModels.WalletModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System.Linq.Expressions;
using IxdaLor.ERP.Resource;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.AccountingRepositories
{
    public class AccountRepository : Repository<Account>, IAccountRepository
    {
        //General
        private ERPDbContext _context;
        /// <summary>
        /// The same context goes to the base Repository and is also kept here, so these queries and
        /// the base methods share one change tracker.
        /// </summary>
        public AccountRepository(ERPDbContext context) : base(context)
        {
            _context = context;
        }
        //Find Account with wallets
        public async Task<Account> FindWithWalletsAsync(Guid id)
        {
            // Include loads the wallets in the same query. The result is null when no account has
            // this id.
            return await _context.Accounts
                .Include(a => a.Wallets)
                .FirstOrDefaultAsync(a => a.Id == id);
        }

        //Find Account hasn't eventstore
        public async Task<List<Account>> GetAccountsNotInEventStoreAsync(HashSet<Guid> aggregateIdsWithEvents)
        {
            // Contains on the in-memory set is translated into an IN list of ids. An empty set
            // returns every account.
            return await _context.Accounts
                .Where(a => !aggregateIdsWithEvents.Contains(a.Id))
                .ToListAsync();
        }
        //Find Purchase Accounts
        public async Task<ICollection<Account>> GetPurchaseAccounts(string searchName, Expression<Func<Account, bool>>? predicate = null)
        {
            // A null predicate matches all accounts. The name ordering is applied before Take(10),
            // so the result is the first ten matching names alphabetically.
            var result = _context.Accounts.AsNoTracking().Where(predicate ?? (p => true))
                .OrderBy(p => p.Name).AsQueryable();


            if (!String.IsNullOrWhiteSpace(searchName))
            {
                // Both sides are lowered, so "CASH" and "cash" match the same names.
                result = result.Where(c => c.Name.ToLower().Contains(searchName.ToLower()));
            }

            return await result
                .Take(10)
                .ToListAsync();
        }

        public async Task<PaginationModel<TResult>> SearchAsync<TResult>(Guid accountTreeId, FilterModel model,
            Expression<Func<Account, TResult>> target)
        {
            // Page numbers start at 1. For example, CurrentPage 3 with PageSize 20 skips 40 rows
            // and returns rows 41 to 60.
            int skip = (model.CurrentPage - 1) * model.PageSize;

            // Ordering by Number before paging keeps pages stable, so consecutive pages neither
            // repeat nor skip accounts.
            var accounts = _context.Accounts.AsNoTracking().Where(a => a.AccountsTreeId == accountTreeId).OrderBy(a => a.Number).AsQueryable();

            if (!String.IsNullOrWhiteSpace(model.NameOrNumber))
            {
                // The name matches by case-insensitive substring, and the number only by exact
                // equality.
                accounts = accounts.Where(a => a.Name.ToLower().Contains(model.NameOrNumber.ToLower()) ||
                a.Number == model.NameOrNumber);
            }
            // This keeps any account whose net balance is non-zero, whether the balance is a debit
            // or a credit.
            if (model.IsMoreThanZero)
            {
                accounts = accounts
                    .Where(a => a.AccountDetails.Sum(ad => ad.Debtor - ad.Creditor) != 0);
            }

            // The total is counted before Skip/Take, so it covers all filtered accounts, not just
            // the page.
            int total = await accounts.CountAsync();

            List<TResult> data = await accounts.Select(target)
                .Skip(skip).Take(model.PageSize).ToListAsync();

            return new PaginationModel<TResult>
            {
                Data = data,
                Total = total,
                CurrentPage = model.CurrentPage,
                PageSize = model.PageSize

            };
        }

        public async Task<PaginationModel<AccountOutputModel>> SearchAsync(AccountFilterModel model)
        {
            // These arrays are translated into SQL IN lists. Debtor and Creditor count payment
            // entries only; Balance counts every entry.
            var paymentTypes = new[] { OperationType.ReceiptVoucher, OperationType.ExchangeVoucher };
            // LastInvoiceDate is taken from these entry types, and CloseYear entries count among
            // them.
            var invoiceTypes = new[] { OperationType.StartedPurchaseBill, OperationType.SaleBill, OperationType.RecoveredSale, OperationType.PurchaseBill, OperationType.RecoveredPurchase, OperationType.CloseYear };
            // Same page arithmetic as the other searches: page 2 of size 10 skips 10 rows.
            int skip = (model.CurrentPage - 1) * model.PageSize;

            // OtherCreditors carries the number of the tree node whose accounts are listed.
            var accounts = _context.Accounts.AsNoTracking()
                .Where(a => a.AccountsTree.Number == model.OtherCreditors).AsQueryable();
            if (!String.IsNullOrWhiteSpace(model.NameOrNumber))
            {
                accounts = accounts.Where(a => a.Name.ToLower().Contains(model.NameOrNumber.ToLower()) ||
                a.Number == model.NameOrNumber);
            }
            if (model.IsMoreThanZero)
            {
                accounts = accounts
                    .Where(a => a.AccountDetails.Sum(ad => ad.Debtor - ad.Creditor) != 0);
            }

            // The count runs on the unprojected set, so the projection and ordering below do not
            // affect the total.
            int total = await accounts.CountAsync();

            // Debtor adds up the Debtor column of payment entries that are net debits, and
            // Creditor adds up the Creditor column of payment entries that are net credits. For
            // example, a receipt voucher with Debtor 100 and Creditor 0 adds 100 to Debtor, and
            // one with Debtor 30 and Creditor 50 adds 50 to Creditor. The decimal? and DateTime?
            // casts let an empty set yield null; the sums then fall back to 0, and the dates stay
            // null.
            var rows = accounts
                .Select(a => new AccountOutputModel
                {
                    Id = a.Id,
                    Number = a.Number,
                    Name = a.Name,
                    Type = a.Type,
                    Balance = a.AccountDetails.Sum(ad => ad.Debtor - ad.Creditor),
                    Debtor = a.AccountDetails
                                .Where(ad => paymentTypes.Contains(ad.OperationType) && ad.Debtor - ad.Creditor > 0)
                                .Sum(ad => (decimal?)ad.Debtor) ?? 0,
                    Creditor = a.AccountDetails
                                .Where(ad => paymentTypes.Contains(ad.OperationType) && ad.Debtor - ad.Creditor < 0)
                                .Sum(ad => (decimal?)ad.Creditor) ?? 0,
                    LastPaymentDate = a.AccountDetails
                                .Where(ad => paymentTypes.Contains(ad.OperationType))
                                .Max(ad => (DateTime?)ad.Date),
                    LastInvoiceDate = a.AccountDetails
                                .Where(ad => invoiceTypes.Contains(ad.OperationType))
                                .Max(ad => (DateTime?)ad.Date)
                });

            // Ordering is applied after projection so it can use the computed columns. ThenBy
            // Number breaks ties, which keeps Skip/Take pages from overlapping. Any OrderBy value
            // not listed sorts by name.
            rows = model.OrderBy switch
            {
                AccountReportOrderBy.Balance => rows.OrderByDescending(r => r.Balance).ThenBy(r => r.Number),
                AccountReportOrderBy.LastPayment => rows.OrderByDescending(r => r.LastPaymentDate).ThenBy(r => r.Number),
                AccountReportOrderBy.LastInvoice => rows.OrderByDescending(r => r.LastInvoiceDate).ThenBy(r => r.Number),
                _ => rows.OrderBy(r => r.Name).ThenBy(r => r.Number)
            };

            List<AccountOutputModel> data = await rows.Skip(skip).Take(model.PageSize).ToListAsync();

            return new PaginationModel<AccountOutputModel>
            {
                Data = data,
                Total = total,
                CurrentPage = model.CurrentPage,
                PageSize = model.PageSize

            };
        }

        //Get Account With Filtration/Pagination
        public async Task<PaginationModel<TResult>> SearchAsync<TResult>(string accountTreeNumber, FilterModel model,
            Expression<Func<Account, TResult>> target)
        {
            int skip = (model.CurrentPage - 1) * model.PageSize;

            // This overload selects the tree by its Number rather than its id, and it has no
            // non-zero-balance filter.
            var accounts = _context.Accounts.AsNoTracking().Where(a => a.AccountsTree.Number == accountTreeNumber).OrderBy(a => a.Number).AsQueryable();

            if (!String.IsNullOrWhiteSpace(model.NameOrNumber))
            {
                accounts = accounts.Where(a => a.Name.ToLower().Contains(model.NameOrNumber.ToLower()) ||
                a.Number == model.NameOrNumber);
            }

            int total = await accounts.CountAsync();

            List<TResult> data = await accounts.Select(target)
                .Skip(skip).Take(model.PageSize).ToListAsync();

            return new PaginationModel<TResult>
            {
                Data = data,
                Total = total,
                CurrentPage = model.CurrentPage,
                PageSize = model.PageSize

            };
        }

        //Get Account by name
        public async Task<IEnumerable<TResult>> GetAccountsAsync<TResult>(string? searchName, Expression<Func<Account, TResult>> target
            , Expression<Func<Account, bool>>? predicate = null)
        {
            // The name ordering comes before Take(25), so the result is the first 25 matches
            // alphabetically.
            var accounts = _context.Accounts.AsNoTracking().Where(predicate ?? (b => true))
                .OrderBy(a => a.Name).AsQueryable();

            if (!String.IsNullOrWhiteSpace(searchName))
            {
                // Each space-separated word must appear somewhere in the name, in any order. For
                // example, "main cash" matches "Cash Main Branch".
                string[] words = searchName.Trim().ToLower().Split(' ').ToArray();
                accounts = accounts.Where(i => words.All(term =>
                i.Name.Trim().ToLower().Contains(term.Trim().ToLower())));
            }

            return await accounts.Take(25).Select(target).ToListAsync();
        }

        public async Task<Account> GetByNumberAsync(string number)
        {
            // Without an OrderBy, the database decides which row comes back if several share a
            // number. The result is null when none match.
            return await _context.Accounts
                .Where(a => a.Number == number)
                .FirstOrDefaultAsync();
        }

        public async Task<TResult> GetByNumberAsync<TResult>(string number,
            Expression<Func<Account, TResult>> target)
        {
            // The projection runs in the database, so only the selected columns are read. The
            // result is the type's default when no account matches.
            return await _context.Accounts
                .Where(a => a.Number == number)
                .Select(target)
                .FirstOrDefaultAsync();
        }

        public async Task<decimal> GetAccountBalanceAsync(Guid key)
        {
            // A positive result means a net debit and a negative result a net credit, summed
            // across all of the account's wallets.
            return await _context.AccountDetails
                          .Where(ad => ad.AccountId == key)
                          .SumAsync(ad => ad.Debtor - ad.Creditor);
        }

        public async Task<IReadOnlyList<WalletOptionModel>> GetAccountWalletsAsync(Guid accountId)
        {
            // The code is read into a local first, so the comparison below is sent to the database
            // as a parameter.
            var baseCode = Titles.DenarCode;

            var wallets = await _context.Wallets
                .Where(w => w.AccountId == accountId)
                .Select(w => new WalletOptionModel
                {
                    Id = w.Id,
                    CurrencyId = w.CurrencyId,
                    CurrencyName = w.Currency.Name,
                    CurrencyCode = w.Currency.Code,
                    IsBaseCurrency = w.Currency.Code == baseCode
                })
                .ToListAsync();

            // Sorting happens in memory after the query. Descending on a bool puts the
            // base-currency wallet (true) first, and the rest follow by currency name.
            return wallets
                .OrderByDescending(w => w.IsBaseCurrency) // العملة الأساسية أعلى
                .ThenBy(w => w.CurrencyName)              // الترتيب الأبجدي
                .ToList();
        }

        public async Task<decimal> GetWalletBalanceAsync(Guid walletId)
        {
            // Same Debtor minus Creditor sum as the account balance, limited to entries posted to
            // this wallet.
            return await _context.AccountDetails
                          .Where(ad => ad.WalletId == walletId)
                          .SumAsync(ad => ad.Debtor - ad.Creditor);
        }
        //Admin
        public async Task<Account> FindAcrossBranchesAsync(Guid accountId)
        {
            // Bypassing the global filters lets this find an account by id whatever department or
            // branch it belongs to.
            return await _context.Accounts
                .IgnoreQueryFilters()
                .FirstOrDefaultAsync(a => a.Id == accountId);
        }

        public async Task<Account> FindDefaultTreasuryAsync(Guid departmentId)
        {
            // Matches only the account in this department that is of type Treasury and also
            // carries the CashTreasury number. The result is null if there is none.
            return await _context.Accounts
                .IgnoreQueryFilters() 
                .FirstOrDefaultAsync(a =>
                    a.DepartmentId == departmentId &&
                    a.Type == AccountType.Treasury &&
                    a.Number == AccountsNumbers.CashTreasury);
        }

        public async Task<List<KeyValuePair>> GetTreasuryAndPaymentAccountsForDepartmentAsync(Guid departmentId)
        {
            // Only active accounts of type Treasury or PaymentMethod are returned. Each label
            // joins the name and number as "Name | Number" in the database query.
            return await _context.Accounts
                .IgnoreQueryFilters() // مهم لو حابب نتجاوز DepartmentFilter (مثلاً للأدمن أو النظام)
                .Where(a =>
                    a.DepartmentId == departmentId &&
                    a.IsActive &&
                    (a.Type == AccountType.Treasury || a.Type == AccountType.PaymentMethod))
                .Select(a => new KeyValuePair
                {
                    Key = a.Id,
                    Value = a.Name + " | " + a.Number
                })
                .ToListAsync();
        }

        public async Task<bool> IsExist(string name, AccountType type)
        {
            // The name check is case-insensitive, because both sides are lowered, and limited to
            // accounts of the given type.
            return await _context.Accounts.Where(a => a.Type == type)
                .AnyAsync(a => a.Name.ToLower() == name.ToLower());
        }


        public async Task<bool> IsExist(string name)
        {
            // Checks names across all account types, ignoring case.
            return await _context.Accounts
                .AnyAsync(a => a.Name.ToLower() == name.ToLower());
        }

        public async Task<bool> IsExist(Guid accountId, string name)
        {
            // The account itself is excluded, so keeping its current name on an update is not
            // reported as a duplicate.
            return await _context.Accounts
                .AnyAsync(a => a.Name.ToLower() == name.ToLower() && a.Id != accountId);
        }
    }
}
