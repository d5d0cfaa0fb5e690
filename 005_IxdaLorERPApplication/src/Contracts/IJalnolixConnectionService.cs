using IxdaLor.ERP.Core.Models.ImportJalnolix;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.PurchaseFirstProductos;

namespace IxdaLor.ERP.Application.Contracts
{
    /// <summary>
    /// Members take either an instance name, which the service resolves itself, or a full
    /// connection string. The two parameters are not interchangeable.
    /// </summary>
    public interface IJalnolixConnectionService
    {
        /// <summary>
        /// Instance names returned here feed the instanceName parameters of the other members.
        /// </summary>
        Task<List<string>> GetSqlInstancesAsync();
        /// <summary>
        /// Takes candidate instance names, for example from GetSqlInstancesAsync, and answers with
        /// a single string.
        /// </summary>
        Task<string> DatabaseIsExistAsync(List<string> instanceNames);
        Task<List<ImportJalnolixPurshaseInvoice>> GetDataAsync(string instanceName);
        /// <summary>
        /// The V2 variants return the same model types as the originals, so callers can switch
        /// between them without changing mapping code.
        /// </summary>
        Task<List<ImportJalnolixPurshaseInvoice>> GetDataV2Async(string instanceName);
        Task<List<ItemWithUnitsJalnolixImportModel>> GetItemDataAsync(string instanceName);
        Task<List<ItemWithUnitsJalnolixImportModel>> GetItemDataV2Async(string instanceName);
        /// <summary>
        /// These checks are synchronous and take a connection string, not an instance name.
        /// </summary>
        bool MarketingDatabaseIsExist(string connectionString);
        bool PharmacyDatabaseIsExist(string connectionString);
        /// <summary>
        /// جلب جميع العملاء من قاعدة البيانات
        /// </summary>
        /// <param name="instanceName">اسم الخدمة</param>
        /// <returns>قائمة بالعملاء</returns>
        Task<List<ImportJalnolixCustomer>> GetCustomersAsync(string instanceName);

        /// <summary>
        /// جلب جميع الموردين من قاعدة البيانات
        /// </summary>
        /// <param name="instanceName">اسم الخدمة</param>
        /// <returns>قائمة بالموردين</returns>
        Task<List<ImportJalnolixSupplier>> GetSuppliersAsync(string instanceName);

        /// <summary>
        /// جلب جميع الجداول من قاعدة البيانات
        /// </summary>
        /// <param name="instanceName">اسم الخدمة</param>
        /// <returns>قائمة بأسماء الجداول</returns>
        Task<List<string>> GetTableNamesAsync(string instanceName);

        /// <summary>
        /// جلب جميع الأعمدة لجدول معين
        /// </summary>
        /// <param name="instanceName">اسم الخدمة</param>
        /// <param name="tableName">اسم الجدول</param>
        /// <returns>قائمة بأسماء الأعمدة</returns>
        Task<List<string>> GetColumnNamesAsync(string instanceName, string tableName);

        /// <summary>
        /// البحث عن عميل بالاسم أو رقم الهاتف
        /// </summary>
        /// <param name="instanceName">اسم الخدمة</param>
        /// <param name="searchValue">قيمة البحث (الاسم أو رقم الهاتف)</param>
        /// <returns>بيانات العميل المطابق أو null</returns>
        Task<ImportJalnolixCustomer> SearchCustomerAsync(string instanceName, string searchValue);

        /// <summary>
        /// جلب عميل بواسطة رقم العميل
        /// </summary>
        /// <param name="instanceName">اسم الخدمة</param>
        /// <param name="customerNumber">رقم العميل</param>
        /// <returns>بيانات العميل</returns>
        Task<ImportJalnolixCustomer> GetCustomerByNumberAsync(string instanceName, int customerNumber);

        /// <summary>
        /// جلب رصيد العميل
        /// </summary>
        /// <param name="instanceName">اسم الخدمة</param>
        /// <param name="customerNumber">رقم العميل</param>
        /// <returns>رصيد العميل</returns>
        Task<decimal?> GetCustomerBalanceAsync(string instanceName, int customerNumber);

        /// <summary>
        /// جلب جميع العملاء باستخدام نص اتصال (connection string) مباشر
        /// </summary>
        /// <param name="connectionString">نص الاتصال بقاعدة البيانات</param>
        /// <returns>قائمة بالعملاء</returns>
        Task<List<ImportJalnolixCustomer>> GetAllCustomersWithConnectionStringAsync(string connectionString);

        /// <summary>
        /// جلب جميع العملاء أو الموردين بشكل مبسط (ID و الاسم فقط)
        /// </summary>
        /// <param name="connectionString">نص الاتصال بقاعدة البيانات</param>
        /// <param name="isCustomer">تحديد نوع الجلب (true للعملاء، false للموردين)</param>
        /// <returns>قائمة بالعملاء أو الموردين المختصرين</returns>
        Task<List<ImportJalnolixCustomer>> GetAllCustomersSimpleAsync(string connectionString, bool isCustomer = true);
    }
}
