/*
 * Reads the ledger rows of cash sessions to build paged listings, per-account reports and treasury
 * totals. Every query is no-tracking, so the results are read-only snapshots and nothing here
 * changes the context. The reports share one sign rule: ExchangeVoucher, ChangeDrToDr,
 * ChangeDrToCr and ChangeCurrency amounts are negated, and all other amounts keep their stored
 * sign. The single-session report loads the whole session graph and groups it in memory. The V2
 * and V3 reports filter by user and date range and project in the database.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IRepositories.Sessions;
using IxdaLor.ERP.Core.Entities.Sessions;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Pagination;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories.Sessions
{
    public class SessionDetailRepository : Repository<SessionDetail>, ISessionDetailRepository
    {
        /// <summary>
        /// This is the same context handed to the base repository, kept so the queries below can
        /// reach the Sessions and SessionDetails sets directly.
        /// </summary>
        private readonly ERPDbContext _context;
        public SessionDetailRepository(ERPDbContext context):base(context)
        {
            _context = context;
        }

        public async Task<PaginationModel<SessionDetailOutputModel>> SearchAsync(SessionDetailFilterModel model)
        {
            // Pages are 1-based, so page 3 with a page size of 20 skips 40 rows and page 1 skips
            // none.
            var skip = (model.CurrentPage - 1) * model.PageSize;

            // Ordering by Date before Skip/Take gives paging a defined row order; without it the
            // database may return rows in any sequence from one request to the next.
            var sessionDetails = _context.SessionDetails
                                    .AsNoTracking()
                                    .Where(sd => sd.SessionId == model.SessionId)
                                    .OrderBy(sd => sd.Date)
                                    .AsQueryable();
            // A blank or whitespace-only name skips this filter and lists every row of the
            // session. Otherwise the filter is a prefix match on the account name, not a contains
            // match.
            if (!string.IsNullOrWhiteSpace(model.PaymentAccountName))
            {
                // Both the input and the stored name are trimmed and lower-cased,
                // so the match ignores case whatever the database collation.
                sessionDetails = sessionDetails.Where(sd => sd.PaymentAccount.Name.Trim().ToLower().StartsWith(model.PaymentAccountName.Trim().ToLower()));
            }

            // The total is counted on the filtered query before Skip/Take, so it reports all
            // matching rows and not just this page.
            var total = await sessionDetails.CountAsync();
            // Values are shown as magnitudes except for Adjustment rows, which keep their sign. A
            // stored -50 sale shows as 50, while a -50 adjustment stays -50. Date and Time become
            // two separately formatted strings.
            var data = await sessionDetails.Select(sd => new SessionDetailOutputModel
            {
                PaymentAccountName = sd.PaymentAccount.Name,
                OperationType = sd.OperationType,
                Value = sd.OperationType != OperationType.Adjustment ? Math.Abs(sd.Value) : sd.Value,
                Date = sd.Date.ToShortDateString(),
                Time = sd.Date.ToLongTimeString(),
                OperationNumber = sd.OperationNumber
            }).Skip(skip).Take(model.PageSize).ToListAsync();

            return new PaginationModel<SessionDetailOutputModel>
            {
                Data = data,
                Total = total,
                CurrentPage = model.CurrentPage,
                PageSize = model.PageSize
            };
        }

        public async Task<SessionDetailReportModel> GetSessionReportAsync(Guid sessionId)
        {
            // Loads the session with its details, their payment accounts and its user in one
            // query. Returns null when no session has this id.
            var session = await _context.Sessions
                .AsNoTracking()
                .Where(sd => sd.Id == sessionId)
                .Include(sd => sd.SessionDetails)
                .ThenInclude(sd => sd.PaymentAccount)
                .Include(s => s.User)
                .FirstOrDefaultAsync();
            if (session is null)
                return null;

            // An open session has no EndDate, so a fixed text is shown in its place.
            var report = new SessionDetailReportModel
            {
                UserName = session.User.Name,
                InitialValue = session.InitialValue,
                StartDate = session.StartDate.ToString(),
                EndDate = session.EndDate != null ? session.EndDate.Value.ToString() : "لم يتم إنهاء الجلسة"
            };

            // Grouping runs in memory on the loaded details and is keyed by operation type and
            // account name, so one account can appear once per operation type. For the four listed
            // types the group sum is negated: ExchangeVoucher rows of 100 and 30 on one account
            // yield -130.
            report.PaymentAccounts = session.SessionDetails
                            .GroupBy(sd => new { sd.OperationType, sd.PaymentAccount.Name })
                            .Select(gr => new SessionDetailBaseReportModel
                            {
                                PaymentAccountName = gr.Key.Name,
                                Value = gr.Key.OperationType == OperationType.ExchangeVoucher ||
                                    gr.Key.OperationType == OperationType.ChangeDrToDr ||
                                    gr.Key.OperationType == OperationType.ChangeDrToCr ||
                                    gr.Key.OperationType == OperationType.ChangeCurrency ? gr.Sum(sd => sd.Value) * -1 : gr.Sum(sd => sd.Value),
                                OperationType = gr.Key.OperationType
                            })
                            .ToList();
            return report;
        }

        public async Task<SessionDetailReportModel> GetSessionReportV2Async(SessionDetailFilterModelV2 modelV2)
        {
            // Both date bounds are inclusive, and rows are matched through their session's user,
            // so the report spans every session of that user within the range.
            var sessionDetails = _context.SessionDetails
                                    .AsNoTracking()
                                    .Where(sd => sd.Date >= modelV2.FromDate && sd.Date <= modelV2.ToDate && sd.Session.UserId == modelV2.UserId);

            // The sign is applied per row first, and rows are then summed per account name across
            // all operation types. An account with a 200 SaleBill and a 50 ExchangeVoucher nets
            // 150. OperationType is not set in the output.
            var PaymentAccounts = await sessionDetails
                            .Select(gr => new SessionDetailBaseReportModel
                            {
                                PaymentAccountName = gr.PaymentAccount.Name,
                                Value = (gr.OperationType == OperationType.ExchangeVoucher ||
                                    gr.OperationType == OperationType.ChangeDrToDr ||
                                    gr.OperationType == OperationType.ChangeDrToCr ||
                                    gr.OperationType == OperationType.ChangeCurrency) ?
                                    gr.Value * -1 : gr.Value
                            })
                            .GroupBy(sd => sd.PaymentAccountName)
                            .Select(gr => new SessionDetailBaseReportModel
                            {
                                Value = gr.Sum(sd => sd.Value),
                                PaymentAccountName = gr.Key
                            })
                            .ToListAsync();

            return new SessionDetailReportModel
            {
                PaymentAccounts = PaymentAccounts
            };
        }

        public async Task<SessionDetailReportModel> GetSessionReportV3Async(SessionDetailFilterModelV2 modelV2)
        {
            // This uses the same filter as V2 but returns one signed row per detail, carrying its
            // operation number and type, with no account name and no grouping.
            var sessionDetails = _context.SessionDetails
                                    .AsNoTracking()
                                    .Where(sd => sd.Date >= modelV2.FromDate && sd.Date <= modelV2.ToDate && sd.Session.UserId == modelV2.UserId);

            var PaymentAccounts = await sessionDetails
                    .Select(gr => new SessionDetailBaseReportModel
                    {
                        Value = (gr.OperationType == OperationType.ExchangeVoucher ||
                            gr.OperationType == OperationType.ChangeDrToDr ||
                            gr.OperationType == OperationType.ChangeDrToCr ||
                            gr.OperationType == OperationType.ChangeCurrency) ?
                            gr.Value * -1 : gr.Value,
                        OperationNumber = gr.OperationNumber,
                        OperationType = gr.OperationType
                    }).ToListAsync();

            return new SessionDetailReportModel
            {
                PaymentAccounts = PaymentAccounts
            };
        }

        public async Task<decimal> GetSessionValueAsync(Guid sessionId)
        {
            // Two separate database sums cover the session's treasury rows, one for SaleBill and
            // one for ReceiptVoucher, and each is zero when nothing matches. Values keep their
            // stored sign.
            var saleBillValue = await _context.SessionDetails.AsNoTracking()
                                    .Where(sd => sd.SessionId == sessionId && 
                                            sd.OperationType == OperationType.SaleBill &&
                                            sd.PaymentAccount.Type == AccountType.Treasury)
                                    .SumAsync(sd => sd.Value);

            var receiptVoucherValue = await _context.SessionDetails.AsNoTracking()
                                    .Where(sd => sd.SessionId == sessionId &&
                                            sd.OperationType == OperationType.ReceiptVoucher &&
                                            sd.PaymentAccount.Type== AccountType.Treasury)
                                    .SumAsync(sd => sd.Value);

            return saleBillValue + receiptVoucherValue;
        }

        public async Task<IReadOnlyDictionary<Guid, decimal>> GetSessionValuesByCurrencyAsync(Guid sessionId)
        {
            // Splits the same SaleBill and ReceiptVoucher treasury rows by the currency of their
            // payment wallet. Rows without a wallet are dropped, so the sum over all currencies
            // can be lower than GetSessionValueAsync.
            var rows = await _context.SessionDetails
                            .AsNoTracking()
                            .Where(sd => sd.SessionId == sessionId &&
                                        sd.PaymentAccount.Type == AccountType.Treasury &&
                                        (sd.OperationType == OperationType.SaleBill || sd.OperationType == OperationType.ReceiptVoucher) &&
                                        sd.PaymentWallet != null)
                            .GroupBy(sd => sd.PaymentWallet!.CurrencyId)
                            .Select(g => new
                            {
                                CurrencyId = g.Key,
                                Value = g.Sum(x => x.Value)
                            })
                            .ToListAsync();

            // GroupBy leaves one row per currency, so ToDictionary meets no duplicate keys. A
            // session with no matching rows gives an empty dictionary.
            return rows.ToDictionary(r => r.CurrencyId, r => r.Value);
        }
    }
}
