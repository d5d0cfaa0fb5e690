/*
 * Reads data out of a local SQL Server for import into the ERP. It finds SQL Server instances on
 * this machine and checks whether a Marketing or Pharmacy database is present. It then pulls stock
 * lines, items with barcodes, customers, suppliers, schema names and customer balances from that
 * database. Most readers take an instance name, which may be a plain server name or a
 * server\instance pair, and build an integrated-security connection string from it; the rest take
 * a full connection string. Each method opens and disposes its own connection, chooses the
 * database with a USE statement inside the query batch, and maps rows into import models. Most
 * failures are logged and turned into null, false or an empty string, so callers must tell a
 * failure apart from an empty result.
 */
using Microsoft.Data.Sql;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Models.ImportJalnolix;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.PurchaseFirstProductos;
using System.Data;
using System.Net.NetworkInformation;

namespace IxdaLor.ERP.Infrastructure.Persistence.Services;

/// <summary>
/// Holds nothing but a logger, so no call depends on an earlier one. A single instance can serve
/// repeated calls because no connection or reader outlives the method that opened it.
/// </summary>
public class JalnolixConnectionService : IJalnolixConnectionService
{
    /// <summary>
    /// Written to by every catch block that captures the exception, before that block rethrows or
    /// returns its fallback value.
    /// </summary>
    private readonly ILogger<JalnolixConnectionService> _logger;

    /// <summary>
    /// Rejects a null logger at construction, so the catch blocks can log without checking for null
    /// first.
    /// </summary>
    public JalnolixConnectionService(ILogger<JalnolixConnectionService> logger)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// Lists the SQL Server instances that network discovery reports for this machine, formatted
    /// for use as a DataSource. Returns an empty list when none are found. Unlike the other
    /// methods, it throws when discovery fails.
    /// </summary>
    public async Task<List<string>> GetSqlInstancesAsync()
    {
        // The enumerator call blocks, so the whole body runs on a pool thread and the awaited task
        // completes when discovery returns.
        return await Task.Run(() =>
        {
            try
            {
                NetworkInterface.GetIsNetworkAvailable();
                var machineName = Environment.MachineName;
                var instanceNames = new List<string>();
                // GetDataSources returns a DataTable with one row per discovered instance, with
                // ServerName and InstanceName columns among others.
                var table = SqlDataSourceEnumerator.Instance.GetDataSources();

                for (var i = 0; i < table.Rows.Count; i++)
                {
                    // Only rows for this machine are kept. The == comparison is ordinal and
                    // case-sensitive, so a server name reported in different casing from
                    // Environment.MachineName is dropped.
                    if (machineName == table.Rows[i]["ServerName"].ToString())
                    {
                        // A default instance comes back with a DBNull InstanceName, which is not a
                        // string, so only the server name is added. A named instance SQLEXPRESS on
                        // machine PC1 becomes PC1\SQLEXPRESS.
                        if (table.Rows[i]["InstanceName"] is string)
                            instanceNames.Add($"{table.Rows[i]["ServerName"]}\\{table.Rows[i]["InstanceName"]}");
                        else
                            instanceNames.Add(table.Rows[i]["ServerName"].ToString());
                    }
                }

                return instanceNames;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting SQL instances");
                // The error is rethrown after logging, so the exception surfaces to whoever awaits
                // the task instead of becoming a null result.
                throw;
            }
        });
    }

    /// <summary>
    /// Returns the first instance, in list order, whose server lists a database named exactly
    /// Marketing. Returns an empty string when none does, when the list is empty, or when anything
    /// fails.
    /// </summary>
    public async Task<string> DatabaseIsExistAsync(List<string> instanceNames)
    {
        // Awaiting a completed task does not yield, so everything below runs synchronously on the
        // caller's thread, including each blocking Open.
        await Task.CompletedTask;

        try
        {
            foreach (var instanceName in instanceNames)
            {
                // Integrated security means the process's Windows account must be able to log in
                // to each instance tried.
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder
                {
                    DataSource = instanceName,
                    IntegratedSecurity = true
                };
                using var sqlConnection = new SqlConnection(sqlConnectionStringBuilder.ToString());
                if (sqlConnection.State != ConnectionState.Open)
                    sqlConnection.Open();

                // GetSchema("Databases") returns one row per database on the server, with the name
                // in the database_name column. The match is ordinal and case-sensitive.
                foreach (DataRow database in sqlConnection.GetSchema("Databases").Rows)
                {
                    if (database["database_name"].ToString() == "Marketing")
                    {
                        // Returning here leaves the open connection to the using declaration,
                        // which disposes it on the way out.
                        return instanceName;
                    }
                }
                sqlConnection.Close();
            }

            return "";
        }
        catch (Exception ex)
        {
            // One failing instance ends the whole scan: instances later in the list are not tried,
            // and the empty string is returned just as if none had the database.
            _logger.LogError(ex, "Error checking database existence");
            return "";
        }
    }

    /// <summary>
    /// Reads the stock lines that have a positive quantity from the Marketing database of the given
    /// instance, ordered by item name. Maps them into purchase-invoice import models by column
    /// position. Returns null on any failure and an empty list when nothing is in stock.
    /// </summary>
    public async Task<List<ImportJalnolixPurshaseInvoice>> GetDataAsync(string instanceName)
    {
        return await Task.Run(() =>
        {
            try
            {
                var dataResult = new List<ImportJalnolixPurshaseInvoice>();
                // TrustServerCertificate is set here and in the readers below, so the TLS
                // handshake accepts the server's certificate without validating its chain.
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder
                {
                    DataSource = instanceName,
                    IntegratedSecurity = true,
                    TrustServerCertificate = true
                };
                using var con = new SqlConnection(sqlConnectionStringBuilder.ToString());
                if (con.State != ConnectionState.Open)
                    con.Open();

                // The batch begins with Use Marketing, so the database is chosen inside the
                // command text rather than in the connection string. The GROUP BY collapses the
                // rows the barcode join adds. For example, an item with barcode prices 5 and 7
                // yields one row with Price 7, and an item with no barcode row yields Price 0
                // through the CASE.
                using var command = new SqlCommand("Use Marketing " +
                                                    " SELECT dbo.ITEMS.ITEM_NAME, dbo.ITEMS_SUB.QTY, dbo.ITEMS.LAST_COST,   " +
                                                    "case     when MAX(dbo.BARCODE.PRICE1) is  Null THEN 0  " +
                                                    " when MAX(dbo.BARCODE.PRICE1) is not Null THEN MAX(dbo.BARCODE.PRICE1)   END      AS Price, " +
                                                    " dbo.ITEMS_SUB.CATEOGRY3  FROM     dbo.ITEMS_SUB left   OUTER JOIN   dbo.ITEMS ON dbo.ITEMS_SUB.ITEM_ID = dbo.ITEMS.ITEM_ID "
                                                    + " left OUTER JOIN  dbo.BARCODE ON dbo.ITEMS.ITEM_ID = dbo.BARCODE.ITEM_ID " +
                                                    " WHERE  (dbo.ITEMS_SUB.QTY > 0) GROUP BY dbo.ITEMS.ITEM_NAME, dbo.ITEMS_SUB.QTY, dbo.ITEMS_SUB.CATEOGRY3, dbo.ITEMS.LAST_COST  ORDER BY dbo.ITEMS.ITEM_NAME", con);

                // Fields are read by ordinal below, so the SELECT list must keep its order for the
                // mapping to stay correct.
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Price comes from the CASE and is never NULL, and QTY cannot be NULL because
                    // the WHERE clause keeps only quantities above zero, so neither needs a DBNull
                    // check. ITEM_NAME can be NULL through the left join; DBNull.ToString returns
                    // an empty string in that case.
                    dataResult.Add(new ImportJalnolixPurshaseInvoice()
                    {
                        ItemName = reader[0].ToString(),
                        PiceQuantity = Convert.ToDecimal(reader[1]),
                        PurshasePicePrice = reader[2] != DBNull.Value ? Convert.ToDecimal(reader[2]) : 0,
                        SalesPicePrice = Convert.ToDecimal(reader[3]),
                        ExpiryDate = reader[4] != DBNull.Value ? Convert.ToDateTime(reader[4]) : null
                    });
                }
                // The using declaration also disposes the connection, so this explicit Close and
                // the disposal together release it once.
                con.Close();

                return dataResult;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting data from Marketing database");
                // Returning null from the lambda makes the awaited result null, which callers must
                // treat differently from an empty list.
                return null;
            }
        });
    }

    /// <summary>
    /// Pharmacy counterpart of GetDataAsync. It reads by column name, maps a NULL cost or sales
    /// price to 0, and leaves a NULL expiry as null.
    /// </summary>
    public async Task<List<ImportJalnolixPurshaseInvoice>> GetDataV2Async(string instanceName)
    {
        return await Task.Run(() =>
        {
            try
            {
                var dataResult = new List<ImportJalnolixPurshaseInvoice>();
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder
                {
                    DataSource = instanceName,
                    IntegratedSecurity = true,
                    TrustServerCertificate = true
                };
                using var con = new SqlConnection(sqlConnectionStringBuilder.ToString());
                if (con.State != ConnectionState.Open)
                    con.Open();

                // A GROUP BY with no aggregates acts as DISTINCT over the six selected columns.
                // The duplicate rows the BARCODE join produces for an item with several barcodes
                // therefore collapse into one. Stock lines of the same item with different expiry
                // dates or quantities stay separate rows.
                using var command = new SqlCommand("  Use Pharmacy  " +
                                                " SELECT  "+
                                                " dbo.ITEMS.ITEM_NAME, dbo.ITEMS_SUB.QTY, dbo.ITEMS.ITEM_LAST_COST, dbo.ITEMS_SUB.ITEM_EXPIRY, dbo.ITEMS.ITEM_PRICE, dbo.ITEMS.ITEM_AVER_COST " +
                                                " FROM             dbo.ITEMS_SUB LEFT OUTER JOIN " +
                                                " dbo.ITEMS ON dbo.ITEMS_SUB.ITEM_ID = dbo.ITEMS.ITEM_ID LEFT OUTER JOIN " +
                                                " dbo.BARCODE ON dbo.ITEMS.ITEM_ID = dbo.BARCODE.ITEM_ID " +
                                                " WHERE        (dbo.ITEMS_SUB.QTY > 0) " +
                                                " GROUP BY dbo.ITEMS.ITEM_NAME, dbo.ITEMS_SUB.QTY, dbo.ITEMS.ITEM_LAST_COST, dbo.ITEMS_SUB.ITEM_EXPIRY, dbo.ITEMS.ITEM_PRICE, dbo.ITEMS.ITEM_AVER_COST " +
                                                " ORDER BY dbo.ITEMS.ITEM_NAME", con);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Name-based reads throw if an alias disappears from the SELECT. That
                    // exception lands in the catch, and the whole call returns null.
                    dataResult.Add(new ImportJalnolixPurshaseInvoice()
                    {
                        ItemName = reader["ITEM_NAME"].ToString(),
                        PiceQuantity = Convert.ToDecimal(reader["QTY"]),
                        PurshasePicePrice = reader["ITEM_LAST_COST"] != DBNull.Value ? Convert.ToDecimal(reader["ITEM_LAST_COST"]) : 0,
                        SalesPicePrice = reader["ITEM_PRICE"] != DBNull.Value ? Convert.ToDecimal(reader["ITEM_PRICE"]) : 0,
                        ExpiryDate = reader["ITEM_EXPIRY"] != DBNull.Value ? Convert.ToDateTime(reader["ITEM_EXPIRY"]) : null
                    });
                }
                con.Close();
                return dataResult;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting data from Pharmacy database");
                return null;
            }
        });
    }

    /// <summary>
    /// Lists every barcode row in Marketing with its item name, price, unit quantity and a purchase
    /// cost, producing one model per barcode.
    /// </summary>
    public async Task<List<ItemWithUnitsJalnolixImportModel>> GetItemDataAsync(string instanceName)
    {
        var importJalnolix = new List<ItemWithUnitsJalnolixImportModel>();
        // The try wraps the awaited Task.Run, so an exception thrown inside the lambda surfaces at
        // the await and is caught here. The partly filled list is then discarded and null is
        // returned.
        try
        {
            await Task.Run(() =>
            {
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder
                {
                    DataSource = instanceName,
                    IntegratedSecurity = true,
                    TrustServerCertificate = true
                };
                using var con = new SqlConnection(sqlConnectionStringBuilder.ToString());
                if (con.State != ConnectionState.Open)
                    con.Open();

                // The inner joins drop any barcode whose unit or item row is missing. The query
                // has no ORDER BY, so rows arrive in whatever order the server returns.
                using var command =
                    new SqlCommand(" Use Marketing SELECT dbo.ITEMS.ITEM_NAME, dbo.BARCODE.BARCODE, dbo.BARCODE.PRICE1, dbo.BARCODE.UNIT_QTY , dbo.ITEMS.LAST_COST, dbo.ITEMS.AVER_COST "
                                    + "FROM dbo.BARCODE INNER JOIN dbo.UNITS " +
                                    "ON dbo.BARCODE.UNIT_ID = dbo.UNITS.UNIT_ID INNER JOIN dbo.ITEMS ON dbo.BARCODE.ITEM_ID = dbo.ITEMS.ITEM_ID  ", con);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // None of these reads checks for DBNull. Convert.ToDecimal and Convert.ToInt32
                    // throw InvalidCastException on DBNull, so one NULL price, unit quantity or
                    // cost turns the whole result into null. The purchase cost is LAST_COST unless
                    // that is 0, in which case AVER_COST is used: last 0 with average 3.5 gives
                    // 3.5, and last 4 gives 4.
                    importJalnolix.Add(new ItemWithUnitsJalnolixImportModel()
                    {
                        ItemName = reader[0].ToString(),
                        Barcode = Convert.ToString(reader[1]),
                        Price = Convert.ToDecimal(reader[2]),
                        Quantity = Convert.ToInt32(reader[3]),
                        PurshasePicePrice = Convert.ToDecimal(reader[4]) == 0 ? Convert.ToDecimal(reader[5]) : Convert.ToDecimal(reader[4])
                    });
                }

                con.Close();
            });

            return importJalnolix;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting item data from Marketing database");
            return null;
        }
    }

    /// <summary>
    /// Pharmacy counterpart of GetItemDataAsync. It keeps items that have no barcode and replaces
    /// every NULL with a default instead of failing.
    /// </summary>
    public async Task<List<ItemWithUnitsJalnolixImportModel>> GetItemDataV2Async(string instanceName)
    {
        var importJalnolix = new List<ItemWithUnitsJalnolixImportModel>();
        try
        {
            await Task.Run(() =>
            {
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder
                {
                    DataSource = instanceName,
                    IntegratedSecurity = true,
                    TrustServerCertificate = true
                };
                using var con = new SqlConnection(sqlConnectionStringBuilder.ToString());
                if (con.State != ConnectionState.Open)
                    con.Open();

                // The RIGHT OUTER JOIN from BARCODE to ITEMS keeps each item at least once. An
                // item with two barcodes gives two rows. An item with none gives one row whose
                // NULL barcode maps to an empty string.
                using var command =
                    new SqlCommand(" Use Pharmacy  SELECT dbo.ITEMS.ITEM_NAME, dbo.BARCODE.BAR_CODE, dbo.ITEMS.ITEM_PRICE, dbo.ITEMS.BOX_QTY, dbo.ITEMS.ITEM_LAST_COST, dbo.ITEMS.ITEM_AVER_COST " +
                                " FROM     dbo.BARCODE RIGHT OUTER JOIN " +
                                " dbo.ITEMS ON dbo.BARCODE.ITEM_ID = dbo.ITEMS.ITEM_ID " +
                                " ORDER BY dbo.ITEMS.ITEM_NAME"
                                , con);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Every occurrence of the character passed to Replace is removed from item
                    // names. Unlike the Marketing version, the cost falls back to ITEM_AVER_COST
                    // only when ITEM_LAST_COST is NULL, not when it is 0. So last NULL with
                    // average 2 gives 2, last 0 gives 0, and both NULL gives 0.
                    importJalnolix.Add(new ItemWithUnitsJalnolixImportModel()
                    {
                        ItemName = reader[0] != DBNull.Value ? reader[0].ToString().Replace("ـ", "") : string.Empty,
                        Barcode = reader[1] != DBNull.Value ? Convert.ToString(reader[1]) : string.Empty,
                        Price = reader[2] != DBNull.Value ? Convert.ToDecimal(reader[2]) : 0,
                        Quantity = reader[3] != DBNull.Value ? Convert.ToInt32(reader[3]) : 0,
                        PurshasePicePrice = reader[4] != DBNull.Value ? Convert.ToDecimal(reader[4]) : reader[5] != DBNull.Value ? Convert.ToDecimal(reader[5]) : 0,
                    });
                }

                con.Close();
            });

            return importJalnolix;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting item data from Pharmacy database");
            return null;
        }
    }

    /// <summary>
    /// Synchronously checks whether the server reached through the given connection string lists a
    /// database named exactly Marketing. Returns false when it does not, or when connecting or
    /// reading the schema fails.
    /// </summary>
    public bool MarketingDatabaseIsExist(string connectionString)
    {
        try
        {
            using var sqlConnection = new SqlConnection(connectionString);
            if (sqlConnection.State != ConnectionState.Open)
                sqlConnection.Open();

            // Each row of the Databases schema collection is one database. The ordinal comparison
            // on database_name means a database named in different casing is not matched.
            foreach (DataRow database in sqlConnection.GetSchema("Databases").Rows)
            {
                if (database["database_name"].ToString() == "Marketing")
                {
                    // The using declaration disposes the connection on this early return.
                    return true;
                }
            }
            sqlConnection.Close();

            return false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error checking Marketing database existence");
            return false;
        }
    }

    /// <summary>
    /// Same check as MarketingDatabaseIsExist, looking for a database named exactly Pharmacy.
    /// </summary>
    public bool PharmacyDatabaseIsExist(string connectionString)
    {
        try
        {
            using var sqlConnection = new SqlConnection(connectionString);
            if (sqlConnection.State != ConnectionState.Open)
                sqlConnection.Open();

            foreach (DataRow database in sqlConnection.GetSchema("Databases").Rows)
            {
                if (database["database_name"].ToString() == "Pharmacy")
                {
                    return true;
                }
            }
            sqlConnection.Close();

            return false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error checking Pharmacy database existence");
            // Errors are logged and reported as false, so a caller cannot tell a missing Pharmacy
            // database from a failed connection.
            return false;
        }
    }

    /// <summary>
    /// Reads every Marketing customer whose CUST_NO is numeric, ordered by name. Debit, credit and
    /// balance totals are summed from BALANCE_EDIT.
    /// </summary>
    public async Task<List<ImportJalnolixCustomer>> GetCustomersAsync(string instanceName)
    {
        return await Task.Run(() =>
        {
            var customers = new List<ImportJalnolixCustomer>();
            try
            {
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder
                {
                    DataSource = instanceName,
                    IntegratedSecurity = true,
                    TrustServerCertificate = true
                };
                using var con = new SqlConnection(sqlConnectionStringBuilder.ToString());
                if (con.State != ConnectionState.Open)
                    con.Open();

                // The LEFT JOIN keeps customers who have no BALANCE_EDIT rows; their sums are NULL
                // and ISNULL turns them into 0. Balance is debit minus credit summed per row: rows
                // (100, 0) and (0, 40) give TotalDebit 100, TotalCredit 40 and Balance 60. Balance
                // and BalanceEdit use the same expression. StartDate falls back to the server's
                // current time when CUST_UPDATE_DATE is NULL.
                using var command = new SqlCommand(@"
                    Use Marketing
                    SELECT 
                        CASE WHEN ISNUMERIC(c.CUST_NO) = 1 THEN CAST(c.CUST_NO AS INT) ELSE 0 END AS Number,
                        ISNULL(c.CUST_NAME, '') AS Name,
                        ISNULL(c.CUST_PHONE, '') AS PhoneNumber,
                        ISNULL(c.CUST_MOBILE, '') AS SecondPhoneNumber,
                        ISNULL(c.CUST_E_MAIL, '') AS Email,
                        ISNULL(c.CUST_ADRESS, '') AS Address,
                        ISNULL(c.CUST_FAX, '') AS Fax,
                        CASE WHEN ISNUMERIC(c.CUST_MAX_DEBIT) = 1 THEN CAST(c.CUST_MAX_DEBIT AS DECIMAL(18,2)) ELSE 0 END AS AllowedValue,
                        ISNULL(SUM(ISNULL(be.BL_DEBIT, 0)), 0) AS TotalDebit,
                        ISNULL(SUM(ISNULL(be.BL_CREDIT, 0)), 0) AS TotalCredit,
                        ISNULL(SUM(ISNULL(be.BL_DEBIT, 0) - ISNULL(be.BL_CREDIT, 0)), 0) AS Balance,
                        ISNULL(SUM(ISNULL(be.BL_DEBIT, 0) - ISNULL(be.BL_CREDIT, 0)), 0) AS BalanceEdit,
                        ISNULL(c.CUST_UPDATE_DATE, GETDATE()) AS StartDate,
                        '' AS EnglishName, NULL AS MaximumPaymentPeriod, NULL AS IsVIP, '' AS Note
                    FROM dbo.CUSTOMERS c
                    LEFT JOIN dbo.BALANCE_EDIT be ON be.CUST_ID = c.CUST_ID
                    WHERE ISNUMERIC(c.CUST_NO) = 1
                    GROUP BY c.CUST_NO, c.CUST_NAME, c.CUST_PHONE, c.CUST_MOBILE, c.CUST_E_MAIL, 
                             c.CUST_ADRESS, c.CUST_FAX, c.CUST_MAX_DEBIT, c.CUST_UPDATE_DATE
                    ORDER BY c.CUST_NAME", con);

                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // EnglishName and Note come back as '' and MaximumPaymentPeriod and IsVIP as
                    // NULL, because the query supplies them as constants. So these model fields
                    // are always an empty string or null here.
                    customers.Add(new ImportJalnolixCustomer()
                    {
                        Name = reader["Name"] != DBNull.Value ? reader["Name"].ToString() : string.Empty,
                        EnglishName = reader["EnglishName"] != DBNull.Value ? reader["EnglishName"].ToString() : string.Empty,
                        Number = reader["Number"] != DBNull.Value ? Convert.ToInt32(reader["Number"]) : 0,
                        PhoneNumber = reader["PhoneNumber"] != DBNull.Value ? reader["PhoneNumber"].ToString() : string.Empty,
                        SecondPhoneNumber = reader["SecondPhoneNumber"] != DBNull.Value ? reader["SecondPhoneNumber"].ToString() : string.Empty,
                        Email = reader["Email"] != DBNull.Value ? reader["Email"].ToString() : string.Empty,
                        Address = reader["Address"] != DBNull.Value ? reader["Address"].ToString() : string.Empty,
                        AllowedValue = reader["AllowedValue"] != DBNull.Value ? Convert.ToDecimal(reader["AllowedValue"]) : null,
                        MaximumPaymentPeriod = reader["MaximumPaymentPeriod"] != DBNull.Value ? Convert.ToInt32(reader["MaximumPaymentPeriod"]) : null,
                        IsVIP = reader["IsVIP"] != DBNull.Value ? Convert.ToBoolean(reader["IsVIP"]) : null,
                        Note = reader["Note"] != DBNull.Value ? reader["Note"].ToString() : string.Empty,
                        StartDate = reader["StartDate"] != DBNull.Value ? Convert.ToDateTime(reader["StartDate"]) : null,
                        Balance = reader["Balance"] != DBNull.Value ? Convert.ToDecimal(reader["Balance"]) : null,
                        BalanceEdit = reader["BalanceEdit"] != DBNull.Value ? Convert.ToDecimal(reader["BalanceEdit"]) : null,
                        TotalDebit = reader["TotalDebit"] != DBNull.Value ? Convert.ToDecimal(reader["TotalDebit"]) : null,
                        TotalCredit = reader["TotalCredit"] != DBNull.Value ? Convert.ToDecimal(reader["TotalCredit"]) : null
                    });
                }

                con.Close();
                return customers;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting customers from Marketing database");
                return null;
            }
        });
    }

    /// <summary>
    /// Reads every row of SUPPLIERS in Marketing, ordered by name. NULL text columns come back as
    /// '', NULL numbers as 0, and a NULL date as the server's current time.
    /// </summary>
    public async Task<List<ImportJalnolixSupplier>> GetSuppliersAsync(string instanceName)
    {
        return await Task.Run(() =>
        {
            var suppliers = new List<ImportJalnolixSupplier>();
            try
            {
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder
                {
                    DataSource = instanceName,
                    IntegratedSecurity = true,
                    TrustServerCertificate = true
                };
                using var con = new SqlConnection(sqlConnectionStringBuilder.ToString());
                if (con.State != ConnectionState.Open)
                    con.Open();

                // ISNULL replaces NULLs inside SQL, so the DBNull checks below never fire for
                // these columns. A NULL SUP_NO or SUP_TYPE therefore reaches the model as 0, not
                // as null.
                using var command = new SqlCommand(@"
                    Use Marketing
                    SELECT 
                        ISNULL(SUP_NAME, '') AS Name,
                        ISNULL(SUP_NAME_EN, '') AS EnglishName,
                        ISNULL(SUP_OWNER, '') AS OwnarName,
                        ISNULL(SUP_NO, 0) AS Number,
                        ISNULL(SUP_PHONE, '') AS PhoneNumber,
                        ISNULL(SUP_PHONE2, '') AS SecondPhoneNumber,
                        ISNULL(SUP_EMAIL, '') AS Email,
                        ISNULL(SUP_ADDRESS, '') AS Address,
                        ISNULL(SUP_TYPE, 0) AS Classification,
                        ISNULL(SUP_NOTES, '') AS Note,
                        ISNULL(SUP_DATE, GETDATE()) AS StartDate
                    FROM dbo.SUPPLIERS
                    ORDER BY SUP_NAME", con);

                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Convert.ToInt32 on Number and Classification throws when a stored value
                    // cannot be converted to an int, and the whole call then returns null.
                    suppliers.Add(new ImportJalnolixSupplier
                    {
                        Name = reader["Name"] != DBNull.Value ? reader["Name"].ToString() : string.Empty,
                        EnglishName = reader["EnglishName"] != DBNull.Value ? reader["EnglishName"].ToString() : string.Empty,
                        OwnarName = reader["OwnarName"] != DBNull.Value ? reader["OwnarName"].ToString() : string.Empty,
                        Number = reader["Number"] != DBNull.Value ? Convert.ToInt32(reader["Number"]) : 0,
                        PhoneNumber = reader["PhoneNumber"] != DBNull.Value ? reader["PhoneNumber"].ToString() : string.Empty,
                        SecondPhoneNumber = reader["SecondPhoneNumber"] != DBNull.Value ? reader["SecondPhoneNumber"].ToString() : string.Empty,
                        Email = reader["Email"] != DBNull.Value ? reader["Email"].ToString() : string.Empty,
                        Address = reader["Address"] != DBNull.Value ? reader["Address"].ToString() : string.Empty,
                        Classification = reader["Classification"] != DBNull.Value ? Convert.ToInt32(reader["Classification"]) : null,
                        Note = reader["Note"] != DBNull.Value ? reader["Note"].ToString() : string.Empty,
                        StartDate = reader["StartDate"] != DBNull.Value ? Convert.ToDateTime(reader["StartDate"]) : null
                    });
                }

                con.Close();
                return suppliers;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting suppliers from Marketing database");
                return null;
            }
        });
    }

    /// <summary>
    /// Returns the names of base tables in Marketing, excluding views, in alphabetical order.
    /// Returns null on failure.
    /// </summary>
    public async Task<List<string>> GetTableNamesAsync(string instanceName)
    {
        return await Task.Run(() =>
        {
            var tableNames = new List<string>();
            try
            {
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder
                {
                    DataSource = instanceName,
                    IntegratedSecurity = true,
                    TrustServerCertificate = true
                };
                using var con = new SqlConnection(sqlConnectionStringBuilder.ToString());
                if (con.State != ConnectionState.Open)
                    con.Open();

                using var command = new SqlCommand(@"
                    Use Marketing
                    SELECT TABLE_NAME 
                    FROM INFORMATION_SCHEMA.TABLES 
                    WHERE TABLE_TYPE = 'BASE TABLE'
                    ORDER BY TABLE_NAME", con);

                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Names are not qualified by schema, so tables with the same name in different
                    // schemas each appear in the list.
                    tableNames.Add(reader[0].ToString());
                }

                con.Close();
                return tableNames;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting table names from Marketing database");
                return null;
            }
        });
    }

    /// <summary>
    /// Returns the column names of the named table in Marketing in declaration order, an empty list
    /// when no table has that name, or null on failure.
    /// </summary>
    public async Task<List<string>> GetColumnNamesAsync(string instanceName, string tableName)
    {
        return await Task.Run(() =>
        {
            var columnNames = new List<string>();
            try
            {
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder
                {
                    DataSource = instanceName,
                    IntegratedSecurity = true,
                    TrustServerCertificate = true
                };
                using var con = new SqlConnection(sqlConnectionStringBuilder.ToString());
                if (con.State != ConnectionState.Open)
                    con.Open();

                using var command = new SqlCommand(@"
                    Use Marketing
                    SELECT COLUMN_NAME 
                    FROM INFORMATION_SCHEMA.COLUMNS 
                    WHERE TABLE_NAME = @TableName
                    ORDER BY ORDINAL_POSITION", con);

                // The table name is passed as a parameter. A null name becomes DBNull, and since
                // comparing with NULL matches nothing the result is an empty list. The filter
                // ignores schema, so same-named tables in two schemas have their columns listed
                // together, interleaved by position.
                command.Parameters.AddWithValue("@TableName", (object)tableName ?? DBNull.Value);

                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    columnNames.Add(reader[0].ToString());
                }

                con.Close();
                return columnNames;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting column names from Marketing database");
                return null;
            }
        });
    }

    /// <summary>
    /// The search value is wrapped in % wildcards for name and phone matches. The number match
    /// compares with "=" against the unwrapped value, and a number match is returned first.
    /// </summary>
    public async Task<ImportJalnolixCustomer> SearchCustomerAsync(string instanceName, string searchValue)
    {
        // Returns at most one customer with a numeric CUST_NO whose name, phone or mobile contains
        // the search value, or whose number equals it. Returns null when nothing matches or the
        // query fails.
        return await Task.Run(() =>
        {
            try
            {
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder
                {
                    DataSource = instanceName,
                    IntegratedSecurity = true,
                    TrustServerCertificate = true
                };
                using var con = new SqlConnection(sqlConnectionStringBuilder.ToString());
                if (con.State != ConnectionState.Open)
                    con.Open();

                // TOP 1 together with the ORDER BY makes a number match win. Searching "12" when
                // customer 12 exists and another customer's phone contains 12 returns customer 12.
                // Among several matches that are not number matches the order is not fixed, so the
                // server decides which one comes back.
                using var command = new SqlCommand(@"
                    Use Marketing
                    SELECT TOP 1
                        CASE WHEN ISNUMERIC(c.CUST_NO) = 1 THEN CAST(c.CUST_NO AS INT) ELSE 0 END AS Number,
                        ISNULL(c.CUST_NAME, '') AS Name,
                        ISNULL(c.CUST_PHONE, '') AS PhoneNumber,
                        ISNULL(c.CUST_MOBILE, '') AS SecondPhoneNumber,
                        ISNULL(c.CUST_E_MAIL, '') AS Email,
                        ISNULL(c.CUST_ADRESS, '') AS Address,
                        ISNULL(c.CUST_FAX, '') AS Fax,
                        CASE WHEN ISNUMERIC(c.CUST_MAX_DEBIT) = 1 THEN CAST(c.CUST_MAX_DEBIT AS DECIMAL(18,2)) ELSE 0 END AS AllowedValue,
                        ISNULL(SUM(ISNULL(be.BL_DEBIT, 0)), 0) AS TotalDebit,
                        ISNULL(SUM(ISNULL(be.BL_CREDIT, 0)), 0) AS TotalCredit,
                        ISNULL(SUM(ISNULL(be.BL_DEBIT, 0) - ISNULL(be.BL_CREDIT, 0)), 0) AS Balance,
                        ISNULL(SUM(ISNULL(be.BL_DEBIT, 0) - ISNULL(be.BL_CREDIT, 0)), 0) AS BalanceEdit,
                        ISNULL(c.CUST_UPDATE_DATE, GETDATE()) AS StartDate,
                        '' AS EnglishName, NULL AS MaximumPaymentPeriod, NULL AS IsVIP, '' AS Note
                    FROM dbo.CUSTOMERS c
                    LEFT JOIN dbo.BALANCE_EDIT be ON be.CUST_ID = c.CUST_ID
                    WHERE (c.CUST_NAME LIKE @SearchValue 
                       OR (ISNUMERIC(c.CUST_NO) = 1 AND CAST(c.CUST_NO AS VARCHAR) = @NumberValue)
                       OR c.CUST_PHONE LIKE @SearchValue
                       OR c.CUST_MOBILE LIKE @SearchValue)
                       AND ISNUMERIC(c.CUST_NO) = 1
                    GROUP BY c.CUST_NO, c.CUST_NAME, c.CUST_PHONE, c.CUST_MOBILE, c.CUST_E_MAIL, 
                             c.CUST_ADRESS, c.CUST_FAX, c.CUST_MAX_DEBIT, c.CUST_UPDATE_DATE
                    ORDER BY CASE WHEN CAST(c.CUST_NO AS VARCHAR) = @NumberValue THEN 0 ELSE 1 END", con);

                // A null search value produces the pattern %%, which matches any non-NULL name, so
                // some customer is still returned. In that case @NumberValue is DBNull and matches
                // no number.
                command.Parameters.AddWithValue("@SearchValue", $"%{searchValue}%");
                command.Parameters.AddWithValue("@NumberValue", (object)searchValue ?? DBNull.Value);

                using var reader = command.ExecuteReader();
                // Only the first row is read, and the TOP 1 ensures there is no second row.
                if (reader.Read())
                {
                    var customer = new ImportJalnolixCustomer()
                    {
                        Name = reader["Name"] != DBNull.Value ? reader["Name"].ToString() : string.Empty,
                        EnglishName = reader["EnglishName"] != DBNull.Value ? reader["EnglishName"].ToString() : string.Empty,
                        Number = reader["Number"] != DBNull.Value ? Convert.ToInt32(reader["Number"]) : 0,
                        PhoneNumber = reader["PhoneNumber"] != DBNull.Value ? reader["PhoneNumber"].ToString() : string.Empty,
                        SecondPhoneNumber = reader["SecondPhoneNumber"] != DBNull.Value ? reader["SecondPhoneNumber"].ToString() : string.Empty,
                        Email = reader["Email"] != DBNull.Value ? reader["Email"].ToString() : string.Empty,
                        Address = reader["Address"] != DBNull.Value ? reader["Address"].ToString() : string.Empty,
                        AllowedValue = reader["AllowedValue"] != DBNull.Value ? Convert.ToDecimal(reader["AllowedValue"]) : null,
                        MaximumPaymentPeriod = reader["MaximumPaymentPeriod"] != DBNull.Value ? Convert.ToInt32(reader["MaximumPaymentPeriod"]) : null,
                        IsVIP = reader["IsVIP"] != DBNull.Value ? Convert.ToBoolean(reader["IsVIP"]) : null,
                        Note = reader["Note"] != DBNull.Value ? reader["Note"].ToString() : string.Empty,
                        StartDate = reader["StartDate"] != DBNull.Value ? Convert.ToDateTime(reader["StartDate"]) : null,
                        Balance = reader["Balance"] != DBNull.Value ? Convert.ToDecimal(reader["Balance"]) : null,
                        TotalDebit = reader["TotalDebit"] != DBNull.Value ? Convert.ToDecimal(reader["TotalDebit"]) : null,
                        TotalCredit = reader["TotalCredit"] != DBNull.Value ? Convert.ToDecimal(reader["TotalCredit"]) : null
                    };

                    con.Close();
                    return customer;
                }
                con.Close();
                return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error searching customer in Marketing database");
                return null;
            }
        });
    }

    /// <summary>
    /// Looks up one Marketing customer by numeric CUST_NO and returns it with the same debit,
    /// credit and balance totals GetCustomersAsync computes. Returns null when no customer has that
    /// number or the query fails.
    /// </summary>
    public async Task<ImportJalnolixCustomer> GetCustomerByNumberAsync(string instanceName, int customerNumber)
    {
        return await Task.Run(() =>
        {
            try
            {
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder
                {
                    DataSource = instanceName,
                    IntegratedSecurity = true,
                    TrustServerCertificate = true
                };
                using var con = new SqlConnection(sqlConnectionStringBuilder.ToString());
                if (con.State != ConnectionState.Open)
                    con.Open();

                using var command = new SqlCommand(@"
                    Use Marketing
                    SELECT 
                        CASE WHEN ISNUMERIC(c.CUST_NO) = 1 THEN CAST(c.CUST_NO AS INT) ELSE 0 END AS Number,
                        ISNULL(c.CUST_NAME, '') AS Name,
                        ISNULL(c.CUST_PHONE, '') AS PhoneNumber,
                        ISNULL(c.CUST_MOBILE, '') AS SecondPhoneNumber,
                        ISNULL(c.CUST_E_MAIL, '') AS Email,
                        ISNULL(c.CUST_ADRESS, '') AS Address,
                        ISNULL(c.CUST_FAX, '') AS Fax,
                        CASE WHEN ISNUMERIC(c.CUST_MAX_DEBIT) = 1 THEN CAST(c.CUST_MAX_DEBIT AS DECIMAL(18,2)) ELSE 0 END AS AllowedValue,
                        ISNULL(SUM(ISNULL(be.BL_DEBIT, 0)), 0) AS TotalDebit,
                        ISNULL(SUM(ISNULL(be.BL_CREDIT, 0)), 0) AS TotalCredit,
                        ISNULL(SUM(ISNULL(be.BL_DEBIT, 0) - ISNULL(be.BL_CREDIT, 0)), 0) AS Balance,
                        ISNULL(SUM(ISNULL(be.BL_DEBIT, 0) - ISNULL(be.BL_CREDIT, 0)), 0) AS BalanceEdit,
                        ISNULL(c.CUST_UPDATE_DATE, GETDATE()) AS StartDate,
                        '' AS EnglishName, NULL AS MaximumPaymentPeriod, NULL AS IsVIP, '' AS Note
                    FROM dbo.CUSTOMERS c
                    LEFT JOIN dbo.BALANCE_EDIT be ON be.CUST_ID = c.CUST_ID
                    WHERE ISNUMERIC(c.CUST_NO) = 1 AND CAST(c.CUST_NO AS INT) = @CustomerNumber
                    GROUP BY c.CUST_NO, c.CUST_NAME, c.CUST_PHONE, c.CUST_MOBILE, c.CUST_E_MAIL, 
                             c.CUST_ADRESS, c.CUST_FAX, c.CUST_MAX_DEBIT, c.CUST_UPDATE_DATE", con);

                // The int parameter is compared with CAST(CUST_NO AS INT), so a stored number with
                // leading zeros such as 007 still matches 7.
                command.Parameters.AddWithValue("@CustomerNumber", customerNumber);

                using var reader = command.ExecuteReader();
                // Several customer rows sharing a number but differing in other grouped columns
                // produce several rows; only the first one read is returned.
                if (reader.Read())
                {
                    var customer = new ImportJalnolixCustomer()
                    {
                        Name = reader["Name"] != DBNull.Value ? reader["Name"].ToString() : string.Empty,
                        EnglishName = reader["EnglishName"] != DBNull.Value ? reader["EnglishName"].ToString() : string.Empty,
                        Number = reader["Number"] != DBNull.Value ? Convert.ToInt32(reader["Number"]) : 0,
                        PhoneNumber = reader["PhoneNumber"] != DBNull.Value ? reader["PhoneNumber"].ToString() : string.Empty,
                        SecondPhoneNumber = reader["SecondPhoneNumber"] != DBNull.Value ? reader["SecondPhoneNumber"].ToString() : string.Empty,
                        Email = reader["Email"] != DBNull.Value ? reader["Email"].ToString() : string.Empty,
                        Address = reader["Address"] != DBNull.Value ? reader["Address"].ToString() : string.Empty,
                        AllowedValue = reader["AllowedValue"] != DBNull.Value ? Convert.ToDecimal(reader["AllowedValue"]) : null,
                        MaximumPaymentPeriod = reader["MaximumPaymentPeriod"] != DBNull.Value ? Convert.ToInt32(reader["MaximumPaymentPeriod"]) : null,
                        IsVIP = reader["IsVIP"] != DBNull.Value ? Convert.ToBoolean(reader["IsVIP"]) : null,
                        Note = reader["Note"] != DBNull.Value ? reader["Note"].ToString() : string.Empty,
                        StartDate = reader["StartDate"] != DBNull.Value ? Convert.ToDateTime(reader["StartDate"]) : null,
                        Balance = reader["Balance"] != DBNull.Value ? Convert.ToDecimal(reader["Balance"]) : null,
                        TotalDebit = reader["TotalDebit"] != DBNull.Value ? Convert.ToDecimal(reader["TotalDebit"]) : null,
                        TotalCredit = reader["TotalCredit"] != DBNull.Value ? Convert.ToDecimal(reader["TotalCredit"]) : null
                    };

                    con.Close();
                    return customer;
                }
                con.Close();
                return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting customer by number from Marketing database");
                return null;
            }
        });
    }

    /// <summary>
    /// Tries a sequence of queries for one customer's balance in Marketing and returns the first
    /// value found. Returns null only when every attempt throws or finds no customer row.
    /// </summary>
    public async Task<decimal?> GetCustomerBalanceAsync(string instanceName, int customerNumber)
    {
        return await Task.Run<decimal?>(() =>
        {
            try
            {
                var sqlConnectionStringBuilder = new SqlConnectionStringBuilder
                {
                    DataSource = instanceName,
                    IntegratedSecurity = true,
                    TrustServerCertificate = true
                };
                using var con = new SqlConnection(sqlConnectionStringBuilder.ToString());
                if (con.State != ConnectionState.Open)
                    con.Open();

                var balanceTableNames = new[] { "ACCOUNT_DETAILS", "ACCOUNTDETAILS", "ACCOUNTS_DETAIL", "CUSTOMER_BALANCE", "CUSTOMERBALANCE", "BALANCE" };
                var accountIdColumns = new[] { "ACCOUNT_ID", "ACCOUNTID", "CUST_ACCOUNT_ID", "CUSTOMER_ID" };
                var debitColumns = new[] { "DEBTOR", "DEBIT", "DEBT", "MADIN" };
                var creditColumns = new[] { "CREDITOR", "CREDIT", "DAIN" };

                // محاولة 1: الحصول من CUSTOMERS.CUST_BALANCE
                try
                {
                    // ISNULL turns a NULL CUST_BALANCE into 0, so ExecuteScalar returns null here
                    // only when no customer row matches. A missing column or table throws instead,
                    // and the empty catch moves on to the table attempts.
                    using var command1 = new SqlCommand(@"
                        Use Marketing
                        SELECT ISNULL(CUST_BALANCE, 0) AS Balance
                        FROM dbo.CUSTOMERS
                        WHERE CUST_NO = @CustomerNumber", con);

                    command1.Parameters.AddWithValue("@CustomerNumber", customerNumber);
                    var balanceValue = command1.ExecuteScalar();
                    
                    // A null result (no row) and a DBNull result are both treated as no answer, so
                    // control falls through to the next attempt.
                    if (balanceValue != null && balanceValue != DBNull.Value)
                    {
                        con.Close();
                        return Convert.ToDecimal(balanceValue);
                    }
                }
                catch
                {
                    // Continue to next method
                }

                // محاولة 2: الحصول من جدول التفاصيل المالية
                foreach (var tableName in balanceTableNames)
                {
                    try
                    {
                        // Each candidate table is joined on ACCOUNT_ID and summed as DEBTOR minus
                        // CREDITOR. The table and column names are spliced into the SQL text from
                        // the fixed arrays above, while the customer number stays a parameter.
                        using var command2 = new SqlCommand($@"
                            Use Marketing
                            SELECT ISNULL(SUM(ad.{debitColumns[0]} - ad.{creditColumns[0]}), 0) AS Balance
                            FROM dbo.CUSTOMERS c
                            INNER JOIN dbo.{tableName} ad ON ad.{accountIdColumns[0]} = c.{accountIdColumns[0]}
                            WHERE c.CUST_NO = @CustomerNumber", con);

                        command2.Parameters.AddWithValue("@CustomerNumber", customerNumber);
                        var balance = command2.ExecuteScalar();
                        // A SUM over no rows is NULL, but ISNULL makes it 0. So the first
                        // candidate table that exists with matching columns returns a balance, 0
                        // when the customer has no rows in it. A missing table or column throws,
                        // and the next name is tried.
                        if (balance != null && balance != DBNull.Value)
                        {
                            con.Close();
                            return Convert.ToDecimal(balance);
                        }
                    }
                    catch
                    {
                        // Continue to next table
                    }
                }

                // Reached when every attempt threw or matched no customer, which is the only path
                // to a null balance.
                con.Close();
                return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting customer balance from Marketing database");
                return null;
            }
        });
    }

    /// <summary>
    /// Uses a caller-supplied connection string to read up to 100 customers from the first
    /// candidate customer table whose query succeeds. If none does, it logs the names of up to ten
    /// base tables as a warning and returns an empty list.
    /// </summary>
    public async Task<List<ImportJalnolixCustomer>> GetAllCustomersWithConnectionStringAsync(string connectionString)
    {
        return await Task.Run(() =>
        {
            var customers = new List<ImportJalnolixCustomer>();
            try
            {
                using var con = new SqlConnection(connectionString);
                if (con.State != ConnectionState.Open)
                    con.Open();

                var tableNames = new[] { "CUSTOMERS", "CUSTOMER", "CLIENTS", "CLIENT" };
                var nameColumns = new[] { "CUST_NAME", "CUSTOMER_NAME", "CLIENT_NAME", "NAME" };
                var numberColumns = new[] { "CUST_NO", "CUSTOMER_NO", "CLIENT_NO", "CUST_NUMBER", "NUMBER" };

                // Set only after a table's query has run to completion. A table that exists but
                // lacks one of the expected columns therefore still counts as not found.
                var tableExists = false;
                foreach (var tableName in tableNames)
                {
                    try
                    {
                        // التحقق من وجود الجدول
                        using var checkCommand = new SqlCommand($@"
                            SELECT COUNT(*) 
                            FROM INFORMATION_SCHEMA.TABLES 
                            WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = '{tableName}'", con);

                        // The existence check has no USE statement, so it runs in the connection's
                        // current database. Once a data query has run Use Marketing, the session
                        // stays in Marketing for later checks on this connection. The cast to int
                        // matches the int that COUNT(*) returns.
                        var tableCount = (int)checkCommand.ExecuteScalar();
                        if (tableCount == 0)
                            continue;

                        // جلب البيانات من الجدول
                        using var command = new SqlCommand($@"
                            Use Marketing
                            SELECT TOP 100
                                ISNULL([{nameColumns[0]}], '') AS Name,
                                ISNULL([{nameColumns[1]}], '') AS EnglishName,
                                ISNULL([{numberColumns[0]}], 0) AS Number,
                                ISNULL(CUST_PHONE, '') AS PhoneNumber,
                                ISNULL(CUST_PHONE2, '') AS SecondPhoneNumber,
                                ISNULL(CUST_EMAIL, '') AS Email,
                                ISNULL(CUST_ADDRESS, '') AS Address,
                                ISNULL(CUST_CREDIT, 0) AS AllowedValue,
                                ISNULL(CUST_PERIOD, 0) AS MaximumPaymentPeriod,
                                ISNULL(CUST_VIP, 0) AS IsVIP,
                                ISNULL(CUST_NOTES, '') AS Note,
                                ISNULL(CUST_DATE, GETDATE()) AS StartDate,
                                0 AS Balance,
                                0 AS TotalDebit,
                                0 AS TotalCredit
                            FROM dbo.[{tableName}]
                            ORDER BY [{nameColumns[0]}]", con);

                        // Besides the first name and number candidates, the query names fixed
                        // columns such as CUST_PHONE2 and CUST_VIP. If any of them is missing the
                        // command throws, the error is logged with the table name, and the loop
                        // tries the next name.
                        using var reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // Balance, TotalDebit and TotalCredit are constant 0 in this query, so
                            // customers read this way carry zero totals rather than sums from
                            // BALANCE_EDIT.
                            customers.Add(new ImportJalnolixCustomer()
                            {
                                Name = reader["Name"] != DBNull.Value ? reader["Name"].ToString() : string.Empty,
                                EnglishName = reader["EnglishName"] != DBNull.Value ? reader["EnglishName"].ToString() : string.Empty,
                                Number = reader["Number"] != DBNull.Value ? Convert.ToInt32(reader["Number"]) : 0,
                                PhoneNumber = reader["PhoneNumber"] != DBNull.Value ? reader["PhoneNumber"].ToString() : string.Empty,
                                SecondPhoneNumber = reader["SecondPhoneNumber"] != DBNull.Value ? reader["SecondPhoneNumber"].ToString() : string.Empty,
                                Email = reader["Email"] != DBNull.Value ? reader["Email"].ToString() : string.Empty,
                                Address = reader["Address"] != DBNull.Value ? reader["Address"].ToString() : string.Empty,
                                AllowedValue = reader["AllowedValue"] != DBNull.Value ? Convert.ToDecimal(reader["AllowedValue"]) : null,
                                MaximumPaymentPeriod = reader["MaximumPaymentPeriod"] != DBNull.Value ? Convert.ToInt32(reader["MaximumPaymentPeriod"]) : null,
                                IsVIP = reader["IsVIP"] != DBNull.Value ? Convert.ToBoolean(reader["IsVIP"]) : null,
                                Note = reader["Note"] != DBNull.Value ? reader["Note"].ToString() : string.Empty,
                                StartDate = reader["StartDate"] != DBNull.Value ? Convert.ToDateTime(reader["StartDate"]) : null,
                                Balance = reader["Balance"] != DBNull.Value ? Convert.ToDecimal(reader["Balance"]) : null,
                                TotalDebit = reader["TotalDebit"] != DBNull.Value ? Convert.ToDecimal(reader["TotalDebit"]) : null,
                                TotalCredit = reader["TotalCredit"] != DBNull.Value ? Convert.ToDecimal(reader["TotalCredit"]) : null
                            });
                        }
                        
                        // The reader's using declaration ends with this try block, so the reader
                        // is closed before the fallback query reuses the connection. A connection
                        // normally allows only one open reader at a time unless MARS is enabled.
                        tableExists = true;
                        break; // إذا وجدنا الجدول، نتوقف عن البحث
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Error getting customers with connection string - Table: {TableName}", tableName);
                        // Continue to next table name
                    }
                }

                // Runs only when no candidate table produced a full result. It lists the first ten
                // base tables by name and reports them in the log; the customers list stays empty.
                if (!tableExists)
                {
                    // محاولة البحث في جداول أخرى
                    using var command = new SqlCommand(@"
                        Use Marketing
                        SELECT TOP 10 * FROM INFORMATION_SCHEMA.TABLES 
                        WHERE TABLE_TYPE = 'BASE TABLE' 
                        ORDER BY TABLE_NAME", con);

                    using var reader = command.ExecuteReader();
                    var availableTables = new List<string>();
                    while (reader.Read())
                    {
                        availableTables.Add(reader["TABLE_NAME"].ToString());
                    }
                    
                    _logger.LogWarning("Available tables: {Tables}", string.Join(", ", availableTables));
                }

                con.Close();
                return customers;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting all customers with connection string");
                return null;
            }
        });
    }

    /// <summary>
    /// Reads Marketing customers whose CUST_NO is numeric, filtered on CUST_CUSTOM by the
    /// isCustomer flag. Carries the same BALANCE_EDIT totals as GetCustomersAsync and orders the
    /// rows by name.
    /// </summary>
    public async Task<List<ImportJalnolixCustomer>> GetAllCustomersSimpleAsync(string connectionString, bool isCustomer = true)
    {
        return await Task.Run(() =>
        {
            var customers = new List<ImportJalnolixCustomer>();
            try
            {
                using var con = new SqlConnection(connectionString);
                if (con.State != ConnectionState.Open)
                    con.Open();

                // isCustomer true selects CUST_CUSTOM = 1 and false selects 0. Only these two
                // integers can reach the interpolated SQL, and rows whose CUST_CUSTOM is NULL or
                // any other value are never returned.
                var custom = isCustomer ? 1 : 0;

                // استخدام الجدول CUSTOMERS الذي وجدناه
                using var command = new SqlCommand($@"
                    Use Marketing
                    SELECT 
                        CASE WHEN ISNUMERIC(c.CUST_NO) = 1 THEN CAST(c.CUST_NO AS INT) ELSE 0 END AS Number,
                        ISNULL(c.CUST_NAME, '') AS Name,
                        ISNULL(c.CUST_PHONE, '') AS PhoneNumber,
                        ISNULL(c.CUST_MOBILE, '') AS SecondPhoneNumber,
                        ISNULL(c.CUST_E_MAIL, '') AS Email,
                        ISNULL(c.CUST_ADRESS, '') AS Address,
                        ISNULL(c.CUST_FAX, '') AS Fax,
                        CASE WHEN ISNUMERIC(c.CUST_MAX_DEBIT) = 1 THEN CAST(c.CUST_MAX_DEBIT AS DECIMAL(18,2)) ELSE 0 END AS AllowedValue,
                        ISNULL(SUM(ISNULL(be.BL_DEBIT, 0)), 0) AS TotalDebit,
                        ISNULL(SUM(ISNULL(be.BL_CREDIT, 0)), 0) AS TotalCredit,
                        ISNULL(SUM(ISNULL(be.BL_DEBIT, 0) - ISNULL(be.BL_CREDIT, 0)), 0) AS Balance,
                        ISNULL(SUM(ISNULL(be.BL_DEBIT, 0) - ISNULL(be.BL_CREDIT, 0)), 0) AS BalanceEdit,
                        ISNULL(c.CUST_UPDATE_DATE, GETDATE()) AS StartDate
                    FROM dbo.CUSTOMERS c
                    LEFT JOIN dbo.BALANCE_EDIT be ON be.CUST_ID = c.CUST_ID
                    WHERE ISNUMERIC(c.CUST_NO) = 1 AND c.CUST_CUSTOM = {custom}
                    GROUP BY c.CUST_NO, c.CUST_NAME, c.CUST_PHONE, c.CUST_MOBILE, c.CUST_E_MAIL, 
                             c.CUST_ADRESS, c.CUST_FAX, c.CUST_MAX_DEBIT, c.CUST_UPDATE_DATE
                    ORDER BY c.CUST_NAME", con);

                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // This query has no EnglishName, Note, MaximumPaymentPeriod or IsVIP columns,
                    // so the mapping reads only the aliases it selects. Reading a missing alias by
                    // name would throw, and the call would return null.
                    customers.Add(new ImportJalnolixCustomer()
                    {
                        Number = reader["Number"] != DBNull.Value ? Convert.ToInt32(reader["Number"]) : 0,
                        Name = reader["Name"] != DBNull.Value ? reader["Name"].ToString() : string.Empty,
                        PhoneNumber = reader["PhoneNumber"] != DBNull.Value ? reader["PhoneNumber"].ToString() : string.Empty,
                        SecondPhoneNumber = reader["SecondPhoneNumber"] != DBNull.Value ? reader["SecondPhoneNumber"].ToString() : string.Empty,
                        Email = reader["Email"] != DBNull.Value ? reader["Email"].ToString() : string.Empty,
                        Address = reader["Address"] != DBNull.Value ? reader["Address"].ToString() : string.Empty,
                        AllowedValue = reader["AllowedValue"] != DBNull.Value ? Convert.ToDecimal(reader["AllowedValue"]) : null,
                        StartDate = reader["StartDate"] != DBNull.Value ? Convert.ToDateTime(reader["StartDate"]) : null,
                        TotalDebit = reader["TotalDebit"] != DBNull.Value ? Convert.ToDecimal(reader["TotalDebit"]) : null,
                        TotalCredit = reader["TotalCredit"] != DBNull.Value ? Convert.ToDecimal(reader["TotalCredit"]) : null,
                        Balance = reader["Balance"] != DBNull.Value ? Convert.ToDecimal(reader["Balance"]) : null,
                        BalanceEdit = reader["BalanceEdit"] != DBNull.Value ? Convert.ToDecimal(reader["BalanceEdit"]) : null
                    });
                }

                con.Close();
                return customers;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting all customers simple");
                return null;
            }
        });
    }
}
