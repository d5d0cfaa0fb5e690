/*
 * Reads customers, items with units, purchase invoices, and table and column names from an
 * external database. Each call receives its own connection string, so callers must pass it on
 * every read.
 */
using IxdaLor.ERP.Core.Models.ImportJalnolix;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.PurchaseFirstProductos;

namespace IxdaLor.ERP.Application.Contracts
{
    public interface IShwehdiSoftConnectionService
    {
        /// <summary>
        /// The existence check is synchronous, unlike every read below it.
        /// </summary>
        bool ShwehdiSoftDatabaseIsExist(string connectionString);
        Task<List<ImportJalnolixCustomer>> GetAllCustomersSimpleAsync(string connectionString,
            bool isCustomer = true);
        Task<List<ItemWithUnitsJalnolixImportModel>> GetItemDataAsync(string connectionString);
        Task<List<ImportJalnolixPurshaseInvoice>> GetPurchaseInvoicesAsync(string connectionString);
        Task<List<string>> GetTableNamesAsync(string connectionString);
        Task<List<string>> GetColumnNamesAsync(string connectionString, string tableName);
    }
}
