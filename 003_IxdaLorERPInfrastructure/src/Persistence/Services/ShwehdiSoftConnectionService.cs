/*
 * Reads data from a SQL Server database named ShwehdiSoftDB, reached through a connection string
 * the caller passes in, and maps it into import models for customers, items with their units, and
 * stock-based purchase invoice lines. Each public method opens its own connection, runs one fixed
 * batch that first switches to ShwehdiSoftDB with USE, reads the rows through a data reader, and
 * disposes of the connection, command and reader when its scope ends. No connection or state is
 * shared between calls; the logger is the only field. The async methods wrap blocking ADO.NET
 * calls in Task.Run, so the work runs on a thread-pool thread rather than as asynchronous I/O.
 * Errors are logged and returned as null, or as false from the existence check, so callers must
 * test the result rather than catch exceptions.
 */
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Models.ImportJalnolix;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.PurchaseFirstProductos;
using System.Data;

namespace IxdaLor.ERP.Infrastructure.Persistence.Services;

public class ShwehdiSoftConnectionService : IShwehdiSoftConnectionService
{
    private readonly ILogger<ShwehdiSoftConnectionService> _logger;

    public ShwehdiSoftConnectionService(ILogger<ShwehdiSoftConnectionService> logger)
    {
        // Rejecting a null logger here means the catch blocks can log without checking it first.
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// Returns true only when the server behind connectionString lists a database named
    /// ShwehdiSoftDB, compared ignoring case, so "shwehdisoftdb" also matches. A bad connection
    /// string, an unreachable server or a failed login ends in the catch and also returns false, so
    /// false does not tell "missing" apart from "cannot connect".
    /// </summary>
    public bool ShwehdiSoftDatabaseIsExist(string connectionString)
    {
        try
        {
            using var connection = new SqlConnection(connectionString);

            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }

            // Get list of databases from the connection schema
            var databases = connection.GetSchema("Databases");

            // Check if database exists
            foreach (DataRow row in databases.Rows)
            {
                if (row["database_name"].ToString().Equals("ShwehdiSoftDB", StringComparison.OrdinalIgnoreCase))
                {
                    // Returning from inside the loop still disposes the connection through the
                    // using declaration, so the connection is closed on this path as well.
                    return true;
                }
            }

            // Reached only when no row matched.
            connection.Close();
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error checking ShwehdiSoftDB database existence");
            return false;
        }
    }

    /// <summary>
    /// Lists the base tables of ShwehdiSoftDB in alphabetical order; views are excluded by the
    /// TABLE_TYPE filter. The connection string does not need ShwehdiSoftDB as its initial catalog,
    /// because the batch switches database itself. Returns an empty list when there are no tables
    /// and null on any error.
    /// </summary>
    public async Task<List<string>> GetTableNamesAsync(string connectionString)
    {
        // Opening the connection and ExecuteReader both block, so they run inside Task.Run, and
        // the await hands back the list the lambda returns.
        return await Task.Run(() =>
        {
            try
            {
                var tableNames = new List<string>();
                using var connection = new SqlConnection(connectionString);

                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                // Query to get table names using INFORMATION_SCHEMA
                var query = @"
                            Use ShwehdiSoftDB
                            SELECT TABLE_NAME 
                            FROM INFORMATION_SCHEMA.TABLES 
                            WHERE TABLE_TYPE = 'BASE TABLE' 
                            ORDER BY TABLE_NAME";

                // USE and SELECT are sent as one batch, so the INFORMATION_SCHEMA views are read
                // from ShwehdiSoftDB. If that database does not exist or cannot be opened,
                // ExecuteReader throws and the method returns null.
                using var command = new SqlCommand(query, connection);
                using var reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // Only TABLE_NAME is read, not the schema, so tables with the same name in
                    // different schemas show up as repeated names.
                    tableNames.Add(reader["TABLE_NAME"].ToString());
                }

                connection.Close();
                return tableNames;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting table names from ShwehdiSoftDB");
                return null;
            }
        });
    }

    /// <summary>
    /// Returns the column names of tableName in their declared order, taken from ORDINAL_POSITION.
    /// An unknown table gives an empty list, not null. The filter is on TABLE_NAME alone, so a name
    /// that exists in several schemas returns the columns of all of them together.
    /// </summary>
    public async Task<List<string>> GetColumnNamesAsync(string connectionString, string tableName)
    {
        return await Task.Run(() =>
        {
            try
            {
                var columnNames = new List<string>();
                using var connection = new SqlConnection(connectionString);

                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                // Query to get column names using INFORMATION_SCHEMA
                var query = @"
                            Use ShwehdiSoftDB
                            SELECT COLUMN_NAME 
                            FROM INFORMATION_SCHEMA.COLUMNS 
                            WHERE TABLE_NAME = @TableName 
                            ORDER BY ORDINAL_POSITION";

                using var command = new SqlCommand(query, connection);
                // The name is bound as a parameter rather than placed in the SQL text. A null name
                // is sent as DBNull, and TABLE_NAME = NULL is never true, so null yields an empty
                // list.
                command.Parameters.AddWithValue("@TableName", (object)tableName ?? DBNull.Value);
                using var reader = command.ExecuteReader();

                while (reader.Read())
                {
                    columnNames.Add(reader["COLUMN_NAME"].ToString());
                }

                connection.Close();
                return columnNames;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting column names from ShwehdiSoftDB for table {TableName}", tableName);
                return null;
            }
        });
    }

    /// <summary>
    /// Reads customers whose name is not empty, ordered by name. When isCustomer is true only
    /// CustomerType 1 is returned; otherwise types 2 and 3. Rows with any other CustomerType are
    /// never returned by either call. Returns null on error.
    /// </summary>
    public async Task<List<ImportJalnolixCustomer>> GetAllCustomersSimpleAsync(string connectionString, bool isCustomer = true)
    {
        return await Task.Run(() =>
        {
            var customers = new List<ImportJalnolixCustomer>();

            try
            {
                using var connection = new SqlConnection(connectionString);

                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                // The filter is one of two fixed literals and is never built from caller input
                // before it is placed into the query.
                string customerAnatherFilter = "";
                if (isCustomer)
                {
                    customerAnatherFilter = "AND CustomerType = 1";
                }
                else
                {
                    customerAnatherFilter = "AND (CustomerType = 2 OR CustomerType = 3)";
                }
                // Query to get simple customer data from Customers table
                var query = $@"
                            Use ShwehdiSoftDB
                            SELECT 
                                ISNULL(id, 0) AS Number,
                                ISNULL(CustomerName, '') AS Name,
                                ISNULL(Phone, '') AS PhoneNumber,
                                ISNULL(Mobile, '') AS SecondPhoneNumber,
                                ISNULL(Email, '') AS Email,
                                ISNULL(Address, '') AS Address,
                                0 AS AllowedValue,
                                ISNULL(CreatedDate, GETDATE()) AS StartDate,
                                ISNULL(Debit, 0) AS TotalDebit,
                                ISNULL(Credit, 0) AS TotalCredit,
                                ISNULL(Balance, 0) AS Balance,
                                ISNULL(Balance, 0) AS BalanceEdit
                            FROM dbo.Customers
                            WHERE CustomerName IS NOT NULL AND CustomerName <> '' {customerAnatherFilter}
                            ORDER BY CustomerName";

                // The SQL already replaces NULLs through ISNULL, so the DBNull checks below act
                // only as fallbacks. AllowedValue is always 0. A missing CreatedDate becomes the
                // server's current time when the query runs. Balance is selected twice, so
                // BalanceEdit starts out equal to Balance.
                using var command = new SqlCommand(query, connection);
                using var reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // Because the query replaces NULLs, the nullable decimal fields end up as 0,
                    // not null. For example, a row with Debit NULL, Credit 150 and Balance -150
                    // maps to TotalDebit 0, TotalCredit 150, Balance -150 and BalanceEdit -150. An
                    // id that does not fit in an int makes Convert.ToInt32 throw, and the whole
                    // call then returns null.
                    var customer = new ImportJalnolixCustomer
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
                    };
                    customers.Add(customer);
                }

                connection.Close();
                return customers;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting all customers simple from ShwehdiSoftDB");
                return null;
            }
        });
    }

    /// <summary>
    /// Returns one row per unit of each valid item (IsValid = 1 and a non-empty name). Because the
    /// join is a LEFT JOIN, an item with no units still gives one row, using the item's own
    /// barcode, price 0 and quantity 1. For example, "Soap" with a Piece unit (ConvertQty 1) and a
    /// Box unit (ConvertQty 12) gives two entries with Quantity 1 and 12. Each entry uses that
    /// unit's barcode, or ItemBarCode when the unit's barcode is NULL.
    /// </summary>
    public async Task<List<ItemWithUnitsJalnolixImportModel>> GetItemDataAsync(string connectionString)
    {
        return await Task.Run(() =>
        {
            var items = new List<ItemWithUnitsJalnolixImportModel>();
            try
            {
                using var connection = new SqlConnection(connectionString);

                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                // Query to get item names and barcodes from Items table joined with Units table
                var query = @"
                            Use ShwehdiSoftDB
                            SELECT 
                                ISNULL(i.ItemName, '') AS ItemName,
                                ISNULL(u.Barcode, ISNULL(i.ItemBarCode, '')) AS Barcode,
                                ISNULL(u.LessSalePrice, 0) AS Price,
                                ISNULL(u.ConvertQty, 1) AS Quantity,
                                ISNULL(u.Cost, 0) AS PurshasePicePrice,
                                0 AS SecondPrice,
                                0 AS ThirdPrice
                            FROM dbo.Items i
                            LEFT JOIN dbo.Units u ON u.BelongItem = i.id
                            WHERE i.IsValid = 1 
                                AND i.ItemName IS NOT NULL 
                                AND i.ItemName <> ''
                            ORDER BY i.ItemName, u.UnitName";

                // Rows are ordered by item name and then unit name, so items that share a name are
                // mixed together in the result.
                using var command = new SqlCommand(query, connection);
                using var reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // If ConvertQty holds a fractional value, Convert.ToInt32 rounds it to the
                    // nearest integer, with halves going to the even neighbour. SecondPrice and
                    // ThirdPrice are always 0 because the query selects them as constants.
                    var item = new ItemWithUnitsJalnolixImportModel
                    {
                        ItemName = reader["ItemName"] != DBNull.Value ? reader["ItemName"].ToString() : string.Empty,
                        Barcode = reader["Barcode"] != DBNull.Value ? reader["Barcode"].ToString() : string.Empty,
                        Price = reader["Price"] != DBNull.Value ? Convert.ToDecimal(reader["Price"]) : 0,
                        Quantity = reader["Quantity"] != DBNull.Value ? Convert.ToInt32(reader["Quantity"]) : 1,
                        PurshasePicePrice = reader["PurshasePicePrice"] != DBNull.Value ? Convert.ToDecimal(reader["PurshasePicePrice"]) : 0,
                        SecondPrice = reader["SecondPrice"] != DBNull.Value ? Convert.ToDecimal(reader["SecondPrice"]) : 0,
                        ThirdPrice = reader["ThirdPrice"] != DBNull.Value ? Convert.ToDecimal(reader["ThirdPrice"]) : 0
                    };
                    items.Add(item);
                }

                connection.Close();
                return items;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting item data from ShwehdiSoftDB");
                return null;
            }
        });
    }

    /// <summary>
    /// Builds one purchase line for each valid item that has a default unit (u1) with a default
    /// price (p1). The inner joins drop items that lack either one. CROSS APPLY passes the item id
    /// and u1's ConvertQty to Stocks.TF_GetItemValidQty. Items for which it returns no row are
    /// dropped, and the ValidQty &gt; 0 filter keeps only items with a positive quantity. Returns
    /// null on error.
    /// </summary>
    public async Task<List<ImportJalnolixPurshaseInvoice>> GetPurchaseInvoicesAsync(string connectionString)
    {
        return await Task.Run(() =>
        {
            var invoices = new List<ImportJalnolixPurshaseInvoice>();
            try
            {
                using var connection = new SqlConnection(connectionString);

                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                // Query to get purchase invoices data from Items table joined with Units table
                var query = @"
                            Use ShwehdiSoftDB
                            SELECT 
                                ISNULL(i.ItemName, '') AS ItemName,
                                ISNULL(u1.Barcode, ISNULL(i.ItemBarCode, '')) AS Barcode,
                                ISNULL(stock.ValidQty, 0) AS PiceQuantity,
                                ISNULL(u1.Cost, 0) AS PurshasePicePrice,
                                ISNULL(p1.Price, 0) AS SalesPicePrice,
                                ISNULL(p2.Price, 0) AS SalesBoxPrice,
                                ISNULL(u2.ConvertQty, 0) AS BoxQuantity,
                                ISNULL(u2.Cost, 0) AS PurshaseBoxPrice,
                                0 AS SecondSalesPicePrice,
                                0 AS ThiedSalesPicePrice,
                                ISNULL(u2.ConvertQty, 0) AS QuantityOfBox,
                                NULL AS ExpiryDate
                            FROM dbo.Items i
                            INNER JOIN dbo.Units u1 ON u1.BelongItem = i.id AND u1.IsDefault = 1
                            INNER JOIN dbo.UnitPrices p1 ON p1.BelongUnit = u1.id AND p1.IsDefault = 1
                            CROSS APPLY (SELECT ValidQty FROM [Stocks].[TF_GetItemValidQty](i.id, u1.ConvertQty)) stock(ValidQty)
                            OUTER APPLY (SELECT TOP 1 ux.id, ux.ConvertQty, ux.Cost FROM dbo.Units ux WHERE ux.BelongItem = i.id AND ux.IsDefault = 0 AND ux.ConvertQty > 1 ORDER BY ux.ConvertQty, ux.id) u2
                            LEFT JOIN dbo.UnitPrices p2 ON p2.BelongUnit = u2.id AND p2.IsDefault = 1
                            WHERE i.IsValid = 1
                                AND i.ItemName IS NOT NULL 
                                AND i.ItemName <> ''
                                AND stock.ValidQty > 0
                            ORDER BY i.ItemName";

                // OUTER APPLY picks as the box unit (u2) the non-default unit with the smallest
                // ConvertQty above 1, using id to break ties. For example, with Pack (6) and
                // Carton (24), Pack is chosen: BoxQuantity and QuantityOfBox become 6,
                // PurshaseBoxPrice is Pack's cost, and SalesBoxPrice is Pack's default price, or 0
                // if Pack has none. An item with no such unit gets 0 in every box field.
                using var command = new SqlCommand(query, connection);
                // Allows 300 seconds instead of the 30-second default before ExecuteReader times
                // out. A timeout is caught like any other error and makes the method return null.
                command.CommandTimeout = 300;
                using var reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // SecondSalesPicePrice and ThiedSalesPicePrice are set to 0 directly, not read
                    // from the row. The query always selects ExpiryDate as NULL, so ExpiryDate is
                    // always null here. BoxQuantity (decimal) and QuantityOfBox (int) are read
                    // from the same ConvertQty value.
                    var invoice = new ImportJalnolixPurshaseInvoice
                    {
                        ItemName = reader["ItemName"] != DBNull.Value ? reader["ItemName"].ToString() : string.Empty,
                        Barcode = reader["Barcode"] != DBNull.Value ? reader["Barcode"].ToString() : string.Empty,
                        PiceQuantity = reader["PiceQuantity"] != DBNull.Value ? Convert.ToDecimal(reader["PiceQuantity"]) : 0,
                        PurshasePicePrice = reader["PurshasePicePrice"] != DBNull.Value ? Convert.ToDecimal(reader["PurshasePicePrice"]) : 0,
                        SalesPicePrice = reader["SalesPicePrice"] != DBNull.Value ? Convert.ToDecimal(reader["SalesPicePrice"]) : 0,
                        SalesBoxPrice = reader["SalesBoxPrice"] != DBNull.Value ? Convert.ToDecimal(reader["SalesBoxPrice"]) : 0,
                        BoxQuantity = reader["BoxQuantity"] != DBNull.Value ? Convert.ToDecimal(reader["BoxQuantity"]) : 0,
                        PurshaseBoxPrice = reader["PurshaseBoxPrice"] != DBNull.Value ? Convert.ToDecimal(reader["PurshaseBoxPrice"]) : 0,
                        SecondSalesPicePrice = 0,
                        ThiedSalesPicePrice = 0,
                        QuantityOfBox = reader["QuantityOfBox"] != DBNull.Value ? Convert.ToInt32(reader["QuantityOfBox"]) : 0,
                        ExpiryDate = reader["ExpiryDate"] != DBNull.Value && reader["ExpiryDate"] != null
                            ? Convert.ToDateTime(reader["ExpiryDate"])
                            : null
                    };
                    invoices.Add(invoice);
                }
                connection.Close();
                return invoices;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting purchase invoices from ShwehdiSoftDB");
                return null;
            }
        });
    }

    // Helper method to find a column by multiple possible names
    private string FindColumn(List<string> availableColumns, string[] possibleNames)
    {
        // Checks the candidate names in the caller's order and returns the first one found in
        // availableColumns, ignoring case, spelled as it appears in availableColumns. For example,
        // candidates ["Mobile", "Phone"] against columns ["id", "PHONE", "Mobile"] return
        // "Mobile", because candidate order decides, not column order.
        foreach (var possibleName in possibleNames)
        {
            foreach (var column in availableColumns)
            {
                if (column.Equals(possibleName, StringComparison.OrdinalIgnoreCase))
                {
                    return column;
                }
            }
        }
        // Returned when none of the candidates appears in availableColumns, or when either list is
        // empty.
        return null;
    }
}
