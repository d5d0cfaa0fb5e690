/*
 * Forwards each call to one of three injected connection services, passing its arguments through
 * and returning that service's result as is. The Jalnolix invoice and item reads take an instance
 * name. Its existence checks and customer read take a connection string. The TraderSystem reads
 * need a connection string and a database name. ResolveTraderSystemDatabaseAsync can supply that
 * name from the connection string, and it may return null. ShwehdiSoft rows come back in the
 * Jalnolix models, so the screens handle both sources alike.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Models.ImportJalnolix;
using IxdaLor.ERP.Core.Models.ImportTraderSystem;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.PurchaseFirstProductos;

namespace IxdaLor.ERP.Wpf.Helpers.ImportJalnolix
{
    /// <summary>
    /// The screens' one door to the other vendors' databases (Jalnolix pharmacy/marketing,
    /// ShwehdiSoft, TraderSystem): each call is the Infrastructure importer service's.
    /// </summary>
    public class Connect(IJalnolixConnectionService jalnolix, IShwehdiSoftConnectionService shwehdiSoft, ITraderSystemConnectionService traderSystem)
    {
        public bool PharmacyDatabaseIsExist(string connectionString) => jalnolix.PharmacyDatabaseIsExist(connectionString);

        public bool MarketingDatabaseIsExist(string connectionString) => jalnolix.MarketingDatabaseIsExist(connectionString);

        public bool ShwehdiSoftDatabaseIsExist(string connectionString) => shwehdiSoft.ShwehdiSoftDatabaseIsExist(connectionString);

        // Both vendors' reads return each account with its balance.
        public Task<List<ImportJalnolixCustomer>> GetAllCustomersSimpleAsync(string connectionString, bool isCustomer = true, bool calculateBalances = true) =>
            jalnolix.GetAllCustomersSimpleAsync(connectionString, isCustomer);

        /// <summary>
        /// Only connectionString and isCustomer reach the ShwehdiSoft service, and the rows use the
        /// same customer model as the Jalnolix read.
        /// </summary>
        public Task<List<ImportJalnolixCustomer>> GetAllCustomersFromShwehdiSoftAsync(string connectionString, bool isCustomer = true, bool calculateBalances = true) =>
            shwehdiSoft.GetAllCustomersSimpleAsync(connectionString, isCustomer);

        /// <summary>
        /// GetDataAsync and GetDataV2Async call two different service reads but return the same
        /// invoice model, so a caller can use either one.
        /// </summary>
        public Task<List<ImportJalnolixPurshaseInvoice>> GetDataAsync(string instanceName) => jalnolix.GetDataAsync(instanceName);

        public Task<List<ImportJalnolixPurshaseInvoice>> GetDataV2Async(string instanceName) => jalnolix.GetDataV2Async(instanceName);

        public Task<List<ItemWithUnitsJalnolixImportModel>> GetItemDataAsync(string instanceName) => jalnolix.GetItemDataAsync(instanceName);

        public Task<List<ItemWithUnitsJalnolixImportModel>> GetItemDataV2Async(string instanceName) => jalnolix.GetItemDataV2Async(instanceName);

        /// <summary>
        /// Items and purchase invoices from ShwehdiSoft use the Jalnolix models, so imports from
        /// both sources take the same path.
        /// </summary>
        public Task<List<ItemWithUnitsJalnolixImportModel>> GetShwehdiSoftItemDataAsync(string connectionString) => shwehdiSoft.GetItemDataAsync(connectionString);

        public Task<List<ImportJalnolixPurshaseInvoice>> GetShwehdiSoftPurchaseInvoicesAsync(string connectionString) => shwehdiSoft.GetPurchaseInvoicesAsync(connectionString);

        /// <summary>
        /// A null result leaves no database name to give the TraderSystem reads below.
        /// </summary>
        public Task<string?> ResolveTraderSystemDatabaseAsync(string connectionString) => traderSystem.ResolveDatabaseNameAsync(connectionString);

        public Task<List<ImportTraderSystemCustomer>> GetTraderSystemCustomersAsync(string connectionString, string databaseName) =>
            traderSystem.GetCustomersAsync(connectionString, databaseName);

        public Task<List<ImportTraderSystemSupplier>> GetTraderSystemSuppliersAsync(string connectionString, string databaseName) =>
            traderSystem.GetSuppliersAsync(connectionString, databaseName);

        public Task<List<ImportTraderSystemItem>> GetTraderSystemItemsAsync(string connectionString, string databaseName) =>
            traderSystem.GetItemDataAsync(connectionString, databaseName);

        /// <summary>
        /// TraderSystem customers, suppliers and items have their own models, but its purchase
        /// invoices come back in the Jalnolix invoice model.
        /// </summary>
        public Task<List<ImportJalnolixPurshaseInvoice>> GetTraderSystemPurchaseInvoiceAsync(string connectionString, string databaseName) =>
            traderSystem.GetPurchaseInvoiceDataAsync(connectionString, databaseName);
    }
}
