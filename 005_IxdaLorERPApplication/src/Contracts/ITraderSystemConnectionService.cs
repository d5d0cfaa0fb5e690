using IxdaLor.ERP.Core.Models.ImportTraderSystem;
using IxdaLor.ERP.Core.Models.PurchaseFirstProductos;

namespace IxdaLor.ERP.Application.Contracts
{
    public interface ITraderSystemConnectionService
    {
        /// <summary>
        /// Enumerates the SQL Server instances accessible from this machine.
        /// </summary>
        Task<List<string>> GetSqlInstancesAsync();

        /// <summary>
        /// Resolves the database name on a given instance.
        /// Returns null if none found.
        /// </summary>
        Task<string?> ResolveDatabaseNameAsync(string connectionString);

        /// <summary>
        /// Should be checked before the item, customer, supplier and invoice reads below, which all
        /// expect an existing database.
        /// </summary>
        bool TraderSystemDatabaseIsExist(string connectionString);

        /// <summary>
        /// databaseName is the name returned by ResolveDatabaseNameAsync for the same connection
        /// string.
        /// </summary>
        Task<List<ImportTraderSystemItem>> GetItemDataAsync(string connectionString, string databaseName);

        Task<List<ImportTraderSystemCustomer>> GetCustomersAsync(string connectionString, string databaseName);

        Task<List<ImportTraderSystemSupplier>> GetSuppliersAsync(string connectionString, string databaseName);

        /// <summary>
        /// Purchase invoices are returned in the same model used by the other import source.
        /// </summary>
        Task<List<ImportJalnolixPurshaseInvoice>> GetPurchaseInvoiceDataAsync(string connectionString, string databaseName);
    }
}
