/*
 * Builds supplier account reports from the database along two paths. The first runs four stored
 * procedures one after another with the same filter parameters, tags each row with an operation
 * kind, and merges all rows into one list ordered by date. The second reads bonod operations
 * through Entity Framework, groups them in memory by operation number and family, and collapses
 * each group into one ledger entry with totals and modified or cancelled flags. The four
 * stored-procedure readers share the context's connection, opening it, reading every row into a
 * list and disposing it before the next reader starts.
 */
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Supplier.SupplierReport;
using IxdaLor.ERP.Infrastructure.Persistence;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories;

public partial class SupplierRepository : Repository<Supplier>, ISupplierRepository
{
    /// <summary>
    /// Each reader is awaited before the next starts, so the procedures never run at the same time
    /// on the shared connection. OrderBy is stable, so rows with equal dates keep the order
    /// delivery, bonods, purchases, offer purchases. The result is a lazy sequence over lists that
    /// are already filled.
    /// </summary>
    public async Task<IEnumerable<OutputModel>> SupplierReport(FilterModel model)
    {
        var delivery = await GetSupplierDeliveryReport(model);
        var bonods = await GetSupplierBonodsReport(model);
        var purchases = await GetSupplierPurchasesReport(model);
        var offerPurchases = await GetSupplierOfferPurchasesReport(model);
        return delivery.Concat(bonods).Concat(purchases).Concat(offerPurchases).OrderBy(x => x.Date);
    }

    /// <summary>
    /// The date check uses the calendar day of each operation, so with a midnight endDate every
    /// operation on that day is still included. A document counts for the supplier when any
    /// deportation on its account names the supplier on either side. The query is deferred, so the
    /// completed task holds an unevaluated sequence and the database is read only when the caller
    /// enumerates it.
    /// </summary>
    public Task<IEnumerable<SupplierLedgerEntry>> SupplierLedgerEntryReport(
    Guid supplierId,
    DateTime startDate,
    DateTime endDate)
    {
        // AsEnumerable moves the grouping into memory, so ToFamily and the marker checks run as
        // ordinary C# rather than SQL. A null OperationNumber becomes 0, so all unnumbered
        // operations of one family fall into a single group.
        var entries = applicationDatabase.BonodOperations
            .Where(o => o.IsActive
                     && o.Date.Date >= startDate
                     && o.Date.Date <= endDate
                     && o.Document.IsActive
                     && o.Document.Account.Deportations.Any(d => d.Skad.SupplierId == supplierId || d.Dokad.SupplierId == supplierId)
                     )
            .Select(o => new
            {
                o.Id,
                o.Number,
                o.OperationNumber,
                OperationType = o.OperationType,
                o.Date,
                o.Creditor,
                o.Debtor,
                o.Note,
            })
            .AsEnumerable()
            .GroupBy(o => new { Number = o.OperationNumber ?? 0, Family = o.OperationType.ToFamily() })
            .Select(g =>
            {
                var totalCreditor = g.Sum(x => x.Creditor);
                var totalDebtor = g.Sum(x => x.Debtor);

                bool wasModified = g.Any(x => x.OperationType.IsModifyMarker());
                bool wasCancelled = g.Any(x => x.OperationType.IsCancellationMarker());

                // A group counts as cancelled when any row is a cancellation marker, or when it
                // has two or more rows whose amounts cancel out; for example, a credit of 100
                // followed by a debit of 100 gives net 0 over 2 rows. A single row with zero net
                // is not treated as cancelled.
                decimal netEffect = totalCreditor - totalDebtor;
                bool netZero = netEffect == 0m;
                bool isCancelled = wasCancelled || (netZero && g.Count() > 1);

                // Sorting ascending by date, then Number, and taking First selects the earliest
                // row; its Id and Number identify the whole group.
                var last = g.OrderBy(x => x.Date).ThenBy(x => x.Number).First();

                // The entry's Date is the earliest date in the group, while Note comes from the
                // latest-dated row.
                return new SupplierLedgerEntry
                {
                    OperationNumber = g.Key.Number,
                    Family = g.Key.Family,
                    Date = g.Min(x => x.Date),
                    OperationId = last.Id,
                    SortNumber = last.Number,
                    Creditor = totalCreditor,
                    Debtor = totalDebtor,
                    WasModified = wasModified,
                    IsCancelled = isCancelled,
                    Note = g.OrderByDescending(x => x.Date).First().Note
                };
            })
            .Where(e =>
                e.Creditor - e.Debtor != 0m ||
                e.Family == OperationFamily.InitialStockCreation)
            .OrderBy(e => e.Date)
            .ThenBy(e => e.SortNumber);

        // The filter above drops every group whose net is zero unless its family is
        // InitialStockCreation. Groups cancelled only by balancing amounts therefore never appear,
        // and only marker-cancelled groups with a non-zero net keep IsCancelled set.
        return Task.FromResult<IEnumerable<SupplierLedgerEntry>>(entries);
    }

    /// <summary>
    /// Expects columns 0 to 2 as id, date and description, and columns 3 and 4 as credit and debit
    /// amounts. A NULL amount becomes 0, while a NULL in columns 0 to 2 makes the typed Get call
    /// throw. Delivery rows never carry modified or cancelled flags.
    /// </summary>
    private async Task<List<OutputModel>> GetSupplierDeliveryReport(FilterModel model)
    {
        var result = new List<OutputModel>();
        // GetDbConnection returns the context's own connection rather than a new one, and the
        // using block disposes it when the block ends.
        using (var connection = applicationDatabase.Database.GetDbConnection())
        {
            // The connection is opened explicitly because ExecuteReaderAsync needs an open
            // connection, and the context does not open it for raw commands.
            await connection.OpenAsync();

            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText =
                    "dbo.SupplierReportPayments";
                cmd.CommandType = CommandType.StoredProcedure;

                // The parameters are fetched again for each command. SqlClient rejects a parameter
                // object that already belongs to another command's collection.
                var parameters = model.GetParameters();
                foreach (var parameter in parameters)
                {
                    cmd.Parameters.Add(parameter);
                }

                using (var reader = await cmd.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        result.Add(
                            new OutputModel
                            {
                                Id = reader.GetGuid(0),
                                Date = reader.GetDateTime(1),
                                Description = reader.GetString(2),
                                Creditor = reader.IsDBNull(3) ? 0 : reader.GetDecimal(3),
                                Debtor = reader.IsDBNull(4) ? 0 : reader.GetDecimal(4),
                                Kind = OperationKind.Delivery,
                                WasModified = false,
                                IsCancelled = false
                        });
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Uses the same column layout and NULL handling as the delivery reader, but calls the
    /// offer-purchase procedure and tags its rows OfferPurchase.
    /// </summary>
    private async Task<List<OutputModel>> GetSupplierOfferPurchasesReport(FilterModel model)
    {
        var result = new List<OutputModel>();
        using (var connection = applicationDatabase.Database.GetDbConnection())
        {
            await connection.OpenAsync();

            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText =
                    "dbo.SupplierReportOfferPurchases";
                cmd.CommandType = CommandType.StoredProcedure;

                var parameters = model.GetParameters();
                foreach (var parameter in parameters)
                {
                    cmd.Parameters.Add(parameter);
                }

                using (var reader = await cmd.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        result.Add(
                            new OutputModel
                            {
                                Id = reader.GetGuid(0),
                                Date = reader.GetDateTime(1),
                                Description = reader.GetString(2),
                                Creditor = reader.IsDBNull(3) ? 0 : reader.GetDecimal(3),
                                Debtor = reader.IsDBNull(4) ? 0 : reader.GetDecimal(4),
                                Kind = OperationKind.OfferPurchase,
                                WasModified = false,
                                IsCancelled = false
                            });
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// This is the only stored-procedure reader that fills the flags, reading columns 5 and 6 as
    /// booleans. A NULL there makes GetBoolean throw.
    /// </summary>
    private async Task<List<OutputModel>> GetSupplierBonodsReport(FilterModel model)
    {
        var result = new List<OutputModel>();
        using (var connection = applicationDatabase.Database.GetDbConnection())
        {
            await connection.OpenAsync();

            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText =
                    "dbo.SupplierReportBonods";
                cmd.CommandType = CommandType.StoredProcedure;

                var parameters = model.GetParameters();
                foreach (var parameter in parameters)
                {
                    cmd.Parameters.Add(parameter);
                }

                using (var reader = await cmd.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        result.Add(
                            new OutputModel
                            {
                                Id = reader.GetGuid(0),
                                Date = reader.GetDateTime(1),
                                Description = reader.GetString(2),
                                Creditor = reader.IsDBNull(3) ? 0 : reader.GetDecimal(3),
                                Debtor = reader.IsDBNull(4) ? 0 : reader.GetDecimal(4),
                                Kind = OperationKind.Bonds,
                                WasModified = reader.GetBoolean(5),
                                IsCancelled = reader.GetBoolean(6),
                            });
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Uses the same column layout as the delivery reader but calls the purchases procedure. Its
    /// rows are tagged Purchase, with both flags false.
    /// </summary>
    private async Task<List<OutputModel>> GetSupplierPurchasesReport(FilterModel model)
    {
        var result = new List<OutputModel>();
        using (var connection = applicationDatabase.Database.GetDbConnection())
        {
            await connection.OpenAsync();

            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText =
                    "dbo.SupplierReportPurchases";
                cmd.CommandType = CommandType.StoredProcedure;

                var parameters = model.GetParameters();
                foreach (var parameter in parameters)
                {
                    cmd.Parameters.Add(parameter);
                }

                using (var reader = await cmd.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        result.Add(
                            new OutputModel
                            {
                                Id = reader.GetGuid(0),
                                Date = reader.GetDateTime(1),
                                Description = reader.GetString(2),
                                Creditor = reader.IsDBNull(3) ? 0 : reader.GetDecimal(3),
                                Debtor = reader.IsDBNull(4) ? 0 : reader.GetDecimal(4),
                                Kind = OperationKind.Purchase,
                                WasModified = false,
                                IsCancelled = false
                            });
                    }
                }
            }
        }

        return result;
    }
}
