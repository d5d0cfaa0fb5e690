/*
 * Reads data from an external trading system's SQL Server database so it can be imported. It finds
 * SQL Server instances on this machine and picks the "stockdata" database with the highest year.
 * It then pulls items, customers, suppliers and store stock rows from that database. Each read
 * opens its own SqlConnection inside Task.Run, switches to the chosen database with a USE
 * statement built from the bracket-escaped name, and maps rows into import models, turning DBNull
 * into null or default values. The Get methods need the database name that
 * ResolveDatabaseNameAsync returns. They throw on a blank name but log and return null on any
 * database failure.
 */
using Microsoft.Data.Sql;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Models.ImportTraderSystem;
using IxdaLor.ERP.Core.Models.PurchaseFirstProductos;
using IxdaLor.ERP.Infrastructure.Persistence;
using Microsoft.Data.SqlClient;

namespace IxdaLor.ERP.Infrastructure.Persistence.Services
{
    public class TraderSystemConnectionService : ITraderSystemConnectionService
    {
        /// <summary>
        /// Both database lookups match names against this prefix, and ExtractYear skips exactly its
        /// length to reach the year digits, so changing it affects all three.
        /// </summary>
        private const string DatabaseNamePrefix = "stockdata";

        private readonly ILogger<TraderSystemConnectionService> _logger;

        /// <summary>
        /// A null logger fails construction at once rather than at the first logged error.
        /// </summary>
        public TraderSystemConnectionService(ILogger<TraderSystemConnectionService> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Enumerates SQL Server sources on the network and keeps only those whose ServerName
        /// equals this machine's name, returning an empty list when none match. Enumeration blocks,
        /// so it runs on the thread pool. Unlike the other methods, errors here are logged and then
        /// rethrown.
        /// </summary>
        public async Task<List<string>> GetSqlInstancesAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    var localMachine = Environment.MachineName;
                    var sqlServerInstances = new List<string>();
                    var table = SqlDataSourceEnumerator.Instance.GetDataSources();

                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        // The comparison is ordinal and case-sensitive, so a server reported with
                        // different casing from Environment.MachineName is left out.
                        if (localMachine == table.Rows[i]["ServerName"].ToString())
                        {
                            // A DBNull InstanceName casts to null and marks a default instance,
                            // which is listed as the bare server name; a named instance becomes
                            // "SERVER\INSTANCE".
                            var instanceName = table.Rows[i]["InstanceName"] as string;
                            sqlServerInstances.Add(
                                instanceName != null
                                    ? $"{table.Rows[i]["ServerName"]}\\{instanceName}"
                                    : table.Rows[i]["ServerName"].ToString()!);
                        }
                    }

                    return sqlServerInstances;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error getting SQL instances");
                    throw;
                }
            });
        }

        /// <summary>
        /// Returns null both when no database matches and when the server cannot be read, so
        /// callers cannot tell these apart. Candidates are ordered by the year after the prefix,
        /// then by name descending. Example: stockdata2023, stockdata2024a, stockdata2024b and
        /// stockdata give years 2023, 2024, 2024 and 0, and stockdata2024b wins the tie on name.
        /// </summary>
        public async Task<string?> ResolveDatabaseNameAsync(string connectionString)
        {
            return await Task.Run(() =>
            {
                try
                {
                    using var connection = new SqlConnection(connectionString);
                    connection.Open();

                    // The prefix test ignores case, so "StockData2024" also matches; a null name
                    // becomes empty and drops out.
                    var databases = connection.GetSchema("Databases").Rows
                        .Cast<System.Data.DataRow>()
                        .Select(r => r["database_name"].ToString() ?? string.Empty)
                        .Where(n => n.StartsWith(DatabaseNamePrefix, StringComparison.OrdinalIgnoreCase))
                        .ToList();

                    if (databases.Count == 0)
                        return null;

                    return databases
                        .OrderByDescending(n => ExtractYear(n))
                        .ThenByDescending(n => n, StringComparer.OrdinalIgnoreCase)
                        .First();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error resolving Trader System database name");
                    return null;
                }
            });
        }

        /// <summary>
        /// Synchronous check that any database name starts with the prefix. An unreachable server
        /// or failed schema read is logged and reported as false, so false does not prove the
        /// database is absent.
        /// </summary>
        public bool TraderSystemDatabaseIsExist(string connectionString)
        {
            try
            {
                using var connection = new SqlConnection(connectionString);
                connection.Open();

                return connection.GetSchema("Databases").Rows
                    .Cast<System.Data.DataRow>()
                    .Any(r => (r["database_name"].ToString() ?? string.Empty)
                        .StartsWith(DatabaseNamePrefix, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error checking Trader System database existence");
                return false;
            }
        }

        /// <summary>
        /// The blank-name check sits outside the try, so its ArgumentException reaches the caller.
        /// A null result means the read failed; an empty list means the query returned no rows.
        /// </summary>
        public async Task<List<ImportTraderSystemItem>?> GetItemDataAsync(string connectionString, string databaseName)
        {
            if (string.IsNullOrWhiteSpace(databaseName))
                throw new ArgumentException("Database name is required.", nameof(databaseName));

            var items = new List<ImportTraderSystemItem>();

            try
            {
                await Task.Run(() =>
                {
                    using var connection = new SqlConnection(connectionString);
                    connection.Open();

                    // Doubling "]" keeps the name inside the brackets as one identifier. The first
                    // SELECT yields one row per visible item with its base unit and an exchange
                    // rate fixed at 1. The second adds each extra unit from items_unit with its
                    // own barcode, rate and prices. The final sort is by item name only, so the
                    // order of one item's unit rows is not fixed.
                    var sql = @"
USE [" + databaseName.Replace("]", "]]") + @"];
SELECT
    i.item_name      AS ItemName,
    i.item_no        AS Barcode,
    u.description    AS UnitName,
    CAST(1.0 AS numeric(18,3)) AS ExRate,
    i.co_price       AS PurchasePrice,
    i.re_price       AS SalesPrice,
    i.wh_price       AS WholesalePrice,
    i.endservice_date AS ExpiryDate
FROM dbo.items i
LEFT JOIN dbo.unit u ON i.unit_id = u.id
WHERE i.hide = 0

UNION ALL

SELECT
    i.item_name      AS ItemName,
    iu.barcode       AS Barcode,
    u.description    AS UnitName,
    iu.ex_rate       AS ExRate,
    iu.co_price      AS PurchasePrice,
    iu.re_price      AS SalesPrice,
    iu.wh_price      AS WholesalePrice,
    i.endservice_date AS ExpiryDate
FROM dbo.items_unit iu
INNER JOIN dbo.items i ON iu.item_id = i.id
LEFT JOIN dbo.unit u ON iu.unit_id = u.id
WHERE i.hide = 0
  AND iu.unit_id <> i.unit_id   -- نمنع تكرار الوحدة الأساسية المُمَثَّلَة في SELECT الأول

ORDER BY ItemName;";

                    using var command = new SqlCommand(sql, connection);
                    // A timeout of 0 removes the time limit, so a large or locked table can hold
                    // the worker thread indefinitely.
                    command.CommandTimeout = 0;
                    using var reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        // Text columns are trimmed and DBNull becomes null. A missing exchange
                        // rate defaults to 1 and missing prices to 0. A value that Convert cannot
                        // handle throws, which abandons the whole read and returns null rather
                        // than a partial list.
                        items.Add(new ImportTraderSystemItem
                        {
                            ItemName = reader["ItemName"] == DBNull.Value ? null : reader["ItemName"].ToString()?.Trim(),
                            Barcode = reader["Barcode"] == DBNull.Value ? null : reader["Barcode"].ToString()?.Trim(),
                            UnitName = reader["UnitName"] == DBNull.Value ? null : reader["UnitName"].ToString()?.Trim(),
                            ExchangeRate = reader["ExRate"] == DBNull.Value ? 1m : Convert.ToDecimal(reader["ExRate"]),
                            PurchasePrice = reader["PurchasePrice"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["PurchasePrice"]),
                            SalesPrice = reader["SalesPrice"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["SalesPrice"]),
                            WholesalePrice = reader["WholesalePrice"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["WholesalePrice"]),
                            ExpiryDate = reader["ExpiryDate"] == DBNull.Value ? null : Convert.ToDateTime(reader["ExpiryDate"])
                        });
                    }
                });

                // The list is filled inside the Task.Run lambda and returned only after that work
                // has finished.
                return items;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting items from Trader System database '{Database}'", databaseName);
                return null;
            }
        }

        /// <summary>
        /// Customers are the account rows matching the fixed final_account_id and acc_type filter
        /// in the query. The blank-name check and the null-on-failure behaviour match
        /// GetItemDataAsync.
        /// </summary>
        public async Task<List<ImportTraderSystemCustomer>?> GetCustomersAsync(string connectionString, string databaseName)
        {
            if (string.IsNullOrWhiteSpace(databaseName))
                throw new ArgumentException("Database name is required.", nameof(databaseName));

            var result = new List<ImportTraderSystemCustomer>();

            try
            {
                await Task.Run(() =>
                {
                    using var connection = new SqlConnection(connectionString);
                    connection.Open();

                    var sql = @"
USE [" + databaseName.Replace("]", "]]") + @"];
SELECT
    a.id           AS Id,
    a.num          AS Num,
    a.name         AS Name,
    a.mobile1      AS Mobile1,
    a.mobile2      AS Mobile2,
    a.tel          AS Tel,
    a.e_mail       AS Email,
    a.adress       AS Address,
    a.acc_value    AS AccValue,
    a.up_limit     AS UpLimit,
    a.nots         AS Note,
    a.begin_date   AS BeginDate
FROM dbo.accounts a
WHERE a.final_account_id = 5 AND a.acc_type = 0
ORDER BY a.id;";

                    using var command = new SqlCommand(sql, connection);
                    command.CommandTimeout = 0;
                    using var reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        // Balance is the negation of acc_value, and its magnitude is split by
                        // sign. For example, -150 gives Balance 150, TotalDebit 150 and
                        // TotalCredit 0, while 80 gives Balance -80, TotalDebit 0 and TotalCredit
                        // 80. Zero or DBNull sets all three to 0.
                        var accValue = reader["AccValue"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["AccValue"]);
                        // The argument order Mobile1, Mobile2, Tel sets the priority for which
                        // numbers become the first and second phone.
                        var (phone1, phone2) = PickPhones(reader["Mobile1"], reader["Mobile2"], reader["Tel"]);

                        // Number falls back to 0 when num is missing or not an integer.
                        // AllowedValue stays null, not 0, when up_limit is DBNull.
                        result.Add(new ImportTraderSystemCustomer
                        {
                            Name = reader["Name"] == DBNull.Value ? null : reader["Name"].ToString()?.Trim(),
                            Number = TryParseInt(reader["Num"]),
                            PhoneNumber = phone1,
                            SecondPhoneNumber = phone2,
                            Email = reader["Email"] == DBNull.Value ? null : reader["Email"].ToString()?.Trim(),
                            Address = reader["Address"] == DBNull.Value ? null : reader["Address"].ToString()?.Trim(),
                            AllowedValue = reader["UpLimit"] == DBNull.Value ? null : Convert.ToDecimal(reader["UpLimit"]),
                            Note = reader["Note"] == DBNull.Value ? null : reader["Note"].ToString()?.Trim(),
                            StartDate = reader["BeginDate"] == DBNull.Value ? null : Convert.ToDateTime(reader["BeginDate"]),
                            Balance = -accValue,
                            TotalDebit = accValue < 0 ? -accValue : 0m,
                            TotalCredit = accValue > 0 ? accValue : 0m
                        });
                    }
                });

                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting customers from Trader System database '{Database}'", databaseName);
                return null;
            }
        }

        /// <summary>
        /// Maps rows the same way as GetCustomersAsync but with a different account filter and no
        /// up_limit column, so AllowedValue is never set here.
        /// </summary>
        public async Task<List<ImportTraderSystemSupplier>?> GetSuppliersAsync(string connectionString, string databaseName)
        {
            if (string.IsNullOrWhiteSpace(databaseName))
                throw new ArgumentException("Database name is required.", nameof(databaseName));

            var result = new List<ImportTraderSystemSupplier>();

            try
            {
                await Task.Run(() =>
                {
                    using var connection = new SqlConnection(connectionString);
                    connection.Open();

                    var sql = @"
USE [" + databaseName.Replace("]", "]]") + @"];
SELECT
    a.id           AS Id,
    a.num          AS Num,
    a.name         AS Name,
    a.mobile1      AS Mobile1,
    a.mobile2      AS Mobile2,
    a.tel          AS Tel,
    a.e_mail       AS Email,
    a.adress       AS Address,
    a.acc_value    AS AccValue,
    a.nots         AS Note,
    a.begin_date   AS BeginDate
FROM dbo.accounts a
WHERE a.final_account_id = 6 AND a.acc_type = 1
ORDER BY a.id;";

                    using var command = new SqlCommand(sql, connection);
                    command.CommandTimeout = 0;
                    using var reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        // Same sign rule as for customers: negative acc_value goes to TotalDebit,
                        // positive to TotalCredit, and Balance is its negation.
                        var accValue = reader["AccValue"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["AccValue"]);
                        var (phone1, phone2) = PickPhones(reader["Mobile1"], reader["Mobile2"], reader["Tel"]);

                        result.Add(new ImportTraderSystemSupplier
                        {
                            Name = reader["Name"] == DBNull.Value ? null : reader["Name"].ToString()?.Trim(),
                            Number = TryParseInt(reader["Num"]),
                            PhoneNumber = phone1,
                            SecondPhoneNumber = phone2,
                            Email = reader["Email"] == DBNull.Value ? null : reader["Email"].ToString()?.Trim(),
                            Address = reader["Address"] == DBNull.Value ? null : reader["Address"].ToString()?.Trim(),
                            Note = reader["Note"] == DBNull.Value ? null : reader["Note"].ToString()?.Trim(),
                            StartDate = reader["BeginDate"] == DBNull.Value ? null : Convert.ToDateTime(reader["BeginDate"]),
                            Balance = -accValue,
                            TotalDebit = accValue < 0 ? -accValue : 0m,
                            TotalCredit = accValue > 0 ? accValue : 0m
                        });
                    }
                });

                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting suppliers from Trader System database '{Database}'", databaseName);
                return null;
            }
        }

        /// <summary>
        /// Builds opening-stock rows shaped as purchase invoice lines. Only positive quantities of
        /// visible items are read, and each row carries the item's base barcode and base prices. An
        /// item with no quantity row in that store produces no row.
        /// </summary>
        public async Task<List<ImportJalnolixPurshaseInvoice>?> GetPurchaseInvoiceDataAsync(string connectionString, string databaseName)
        {
            if (string.IsNullOrWhiteSpace(databaseName))
                throw new ArgumentException("Database name is required.", nameof(databaseName));

            var result = new List<ImportJalnolixPurshaseInvoice>();

            try
            {
                await Task.Run(() =>
                {
                    using var connection = new SqlConnection(connectionString);
                    connection.Open();

                    // جلب أرصدة المخزن الرئيسي فقط (store_id = 1)
                    var sql = @"
USE [" + databaseName.Replace("]", "]]") + @"];
SELECT
    i.item_name      AS ItemName,
    i.item_no        AS Barcode,
    iq.qunt          AS Quantity,
    i.co_price       AS PurchasePrice,
    i.re_price       AS SalesPrice,
    i.endservice_date AS ExpiryDate
FROM dbo.items_qunt iq
INNER JOIN dbo.items i ON iq.item_id = i.id
WHERE iq.store_id = 1 AND iq.qunt > 0 AND i.hide = 0
ORDER BY i.item_name;";

                    using var command = new SqlCommand(sql, connection);
                    command.CommandTimeout = 0;
                    using var reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        // A missing quantity or price becomes 0, and a missing expiry date stays
                        // null.
                        result.Add(new ImportJalnolixPurshaseInvoice
                        {
                            ItemName = reader["ItemName"] == DBNull.Value ? null : reader["ItemName"].ToString()?.Trim(),
                            Barcode = reader["Barcode"] == DBNull.Value ? null : reader["Barcode"].ToString()?.Trim(),
                            PiceQuantity = reader["Quantity"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["Quantity"]),
                            PurshasePicePrice = reader["PurchasePrice"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["PurchasePrice"]),
                            SalesPicePrice = reader["SalesPrice"] == DBNull.Value ? 0m : Convert.ToDecimal(reader["SalesPrice"]),
                            ExpiryDate = reader["ExpiryDate"] == DBNull.Value ? null : Convert.ToDateTime(reader["ExpiryDate"])
                        });
                    }
                });

                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting purchase invoice rows from Trader System database '{Database}'", databaseName);
                return null;
            }
        }

        /// <summary>
        /// Turns null and DBNull into null, trims, drops blank values and removes exact duplicates,
        /// then returns the first two remaining values. Example: Mobile1 "0100", Mobile2 DBNull and
        /// Tel "0100 " reduce to one entry, giving ("0100", null). A third distinct number is
        /// dropped.
        /// </summary>
        private static (string? Phone1, string? Phone2) PickPhones(params object?[] dbValues)
        {
            var phones = dbValues
                .Select(v => v == null || v == DBNull.Value ? null : v.ToString()?.Trim())
                .Where(v => !string.IsNullOrWhiteSpace(v))
                .Distinct(StringComparer.Ordinal)
                .ToList();

            return (phones.ElementAtOrDefault(0), phones.ElementAtOrDefault(1));
        }

        /// <summary>
        /// Returns 0 for null, DBNull, non-numeric text such as "A12", or a value outside the int
        /// range, so a result of 0 cannot be told apart from a real number 0.
        /// </summary>
        private static int TryParseInt(object? value)
        {
            if (value == null || value == DBNull.Value)
                return 0;

            return int.TryParse(value.ToString(), out var result) ? result : 0;
        }

        /// <summary>
        /// Skips the prefix and parses the digits that follow. Example: "stockdata2024_x" leaves
        /// "2024_x", takes "2024" and returns 2024. "stockdata" or "stockdataArchive" yields no
        /// digits and returns 0. Substring throws on a name shorter than the prefix, so it relies
        /// on callers passing only names that passed the StartsWith filter.
        /// </summary>
        private static int ExtractYear(string databaseName)
        {
            var digits = new string(databaseName
                .Substring(DatabaseNamePrefix.Length)
                .TakeWhile(char.IsDigit)
                .ToArray());

            return int.TryParse(digits, out var year) ? year : 0;
        }
    }
}
