/*
 * Exposes the application's settings as static properties, each backed by one or both of two
 * stores: the ISettingsService resolved from the shared service provider, and the local UserConfig
 * in Properties.Settings.Default. The identity and session values (UserLogin, TreasuryId,
 * TreasuryAccountId, ActiveSessionId) live only in UserConfig and are saved on every set. The
 * other properties pass a key and a UserConfig fallback to either the Global helpers or the
 * Treasury-scoped helpers. Reads prefer the service and fall back locally. Writes block until the
 * service (when it resolves) stores the value, then update UserConfig if it declares the key. The
 * Treasury-scoped helpers read TreasuryId on each call, so setting it redirects later reads and
 * writes of those properties.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Core.Application;
using IxdaLor.ERP.Core.Models.Enum;

using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Properties;

namespace IxdaLor.ERP.Wpf.IxdaLorApp
{
    /// <summary>
    /// Every member is static and the class keeps no fields of its own; all values live in
    /// UserConfig and in the settings service.
    /// </summary>
    public class ERPSettingProperty
    {
        /// <summary>
        /// Resolves the settings service anew on every access instead of caching it. A null result
        /// means the provider isn't set, the service isn't registered, or resolution threw; every
        /// helper treats null as "use UserConfig only".
        /// </summary>
        private static ISettingsService? Settings
        {
            get
            {
                try
                {
                    // The null-conditional gives null when ServiceProviderHelper.ServiceProvider
                    // is null, so reads made before it is assigned go straight to UserConfig.
                    return ServiceProviderHelper.ServiceProvider?.GetService<ISettingsService>();
                }
                catch
                {
                    // Swallowing any resolution exception keeps setting reads from failing;
                    // callers fall back to UserConfig exactly as when no service is registered.
                    return null;
                }
            }
        }

        /// <summary>
        /// The current Treasury (sales point), sourced from the UserConfig <c>TreasuryId</c> key,
        /// or null when no Treasury is set.
        /// </summary>
        private static Guid? CurrentTreasuryScopeId =>
            TreasuryId != Guid.Empty ? TreasuryId : null;

        /// <summary>
        /// Reads a per-Treasury setting: the Treasury-scoped row first, then the Global row,
        /// and the UserConfig value when the service is unreachable or has no row.
        /// </summary>
        private static T ReadTreasuryScoped<T>(string key, Func<T> userConfigFallback)
        {
            // Captured once into a local so the null check and both TryGet calls use the same
            // instance rather than resolving the service again.
            var settings = Settings;
            // With no service, the fallback alone decides the value and no scope is considered.
            if (settings == null) return userConfigFallback();

            // Guid.Empty in TreasuryId becomes null here, which skips the Treasury lookup and goes
            // straight to the Global row.
            var treasuryId = CurrentTreasuryScopeId;
            // A Treasury row wins over Global: if the current Treasury has a row for the key, the
            // Global row is never consulted. For example, a Treasury row PaperA4 = false and a
            // Global row true give false for that Treasury, while a Treasury with no row gets
            // true.
            if (treasuryId.HasValue && settings.TryGet<T>(key, out var scoped, SettingScope.Treasury, treasuryId))
                return scoped;

            // The fallback delegate runs only here or when the service is missing, so the
            // UserConfig cast inside it is never evaluated when the service supplies a value.
            return settings.TryGet<T>(key, out var value, SettingScope.Global, null) ? value : userConfigFallback();
        }

        /// <summary>
        /// Writes a per-Treasury setting to the settings service (Treasury scope when a Treasury
        /// is set, otherwise Global) and to UserConfig.
        /// </summary>
        private static void WriteTreasuryScoped<T>(string key, T value)
        {
            // The pattern match captures the resolved service once; when none resolves, the write
            // still reaches UserConfig below.
            if (Settings is { } write)
            {
                // The scope is read before Task.Run, so the row targets the Treasury that was
                // current when the setter was called.
                var treasuryId = CurrentTreasuryScopeId;
                // Running SetAsync on the thread pool and blocking on its result makes the setter
                // synchronous. Because the awaits run on a pool thread with ConfigureAwait(false),
                // their continuations don't need the caller's synchronization context, which a
                // blocked WPF UI thread could not service. GetAwaiter().GetResult() rethrows the
                // exception from SetAsync unwrapped, and in that case the UserConfig write below
                // does not run.
                Task.Run(async () =>
                {
                    if (treasuryId.HasValue)
                        await write.SetAsync(key, value, SettingScope.Treasury, treasuryId).ConfigureAwait(false);
                    else
                        await write.SetAsync(key, value, SettingScope.Global, null).ConfigureAwait(false);
                }).GetAwaiter().GetResult();
            }
            // The UserConfig copy goes to one unscoped local key, so switching Treasury does not
            // swap the local value; the last write from any Treasury is what the fallback returns.
            WriteUserConfigIfDeclared(key, value);
        }

        /// <summary>
        /// Writes to UserConfig only when the property is declared in Settings.Designer.cs.
        /// </summary>
        private static void WriteUserConfigIfDeclared<T>(string key, T value)
        {
            // Indexing the settings with a key that has no declared property fails, so the
            // Properties collection is checked first. A key with no UserConfig declaration is
            // stored in the service alone.
            if (IxdaLor.ERP.Wpf.Properties.Settings.Default.Properties[key] == null) return;
            ((SettingsBase)IxdaLor.ERP.Wpf.Properties.Settings.Default)[key] = value;
            // Each declared write is saved to disk at once, so a setter called in a loop saves
            // once per call.
            SaveChange();
        }

        // ─────────────────────────────────────────────────────────────────────
        // Global setting helpers
        // ─────────────────────────────────────────────────────────────────────
        // Reads first try the settings service at Global scope; if it is unreachable or no row
        // exists yet, they fall back to UserConfig. Writes go to both: the service (so other
        // users see the change) and the local UserConfig.
        // ─────────────────────────────────────────────────────────────────────

        /// <summary>
        /// Reads a Global setting via the settings service, falling back to UserConfig.
        /// </summary>
        /// <typeparam name="T">Type of the setting value.</typeparam>
        /// <param name="key">The setting key (matches the UserConfig key).</param>
        /// <param name="defaultValue">Fallback used if the service is unreachable or the row is missing.</param>
        /// <returns>The current setting value.</returns>
        private static T ReadGlobal<T>(string key, Func<T> defaultValue)
        {
            // Unlike ReadTreasuryScoped, no Treasury row is consulted, so a Treasury-scoped row
            // with the same key is ignored.
            var settings = Settings;
            if (settings == null) return defaultValue();

            // A missing Global row and an unreachable service both end in defaultValue(). For most
            // callers that reads the matching UserConfig key; ActivityDomain passes a constant
            // instead.
            return settings.TryGet<T>(key, out var value, SettingScope.Global, null) ? value : defaultValue();
        }

        /// <summary>
        /// Writes a Global setting to the settings service and to UserConfig.
        /// </summary>
        /// <typeparam name="T">Type of the setting value.</typeparam>
        /// <param name="key">The setting key.</param>
        /// <param name="value">The value to store.</param>
        private static void WriteGlobal<T>(string key, T value)
        {
            // Same blocking pattern as WriteTreasuryScoped, but it always targets the Global row;
            // an exception from SetAsync surfaces to the caller and skips the UserConfig write.
            if (Settings is { } write)
                Task.Run(async () => await write.SetAsync(key, value, SettingScope.Global, null)
                    .ConfigureAwait(false)).GetAwaiter().GetResult();
            // Runs after the service write, and also when no service resolved, so changes made
            // without a service still persist locally.
            WriteUserConfigIfDeclared(key, value);
        }

        /// <summary>
        /// Gets or sets the UserLogin property in the application settings.
        /// </summary>
        public static UserLogin UserLogin
        {
            // "as" yields null when the key holds null, as after LogOutUser, or holds a value of
            // another type, so callers must handle a null login.
            get { return Properties.Settings.Default["UserLogin"] as UserLogin; }
            // Stored only in UserConfig, never in the settings service, and saved immediately.
            set { Properties.Settings.Default["UserLogin"] = value; SaveChange(); }
        }
        /// <summary>
        /// Gets or sets the Treasury ID property in the application settings.
        /// </summary>
        public static Guid TreasuryId
        {
            // Unboxing cast: it throws if the stored value is null or not a Guid. Guid.Empty here
            // means no Treasury, which makes the Treasury-scoped helpers read and write Global
            // rows.
            get { return (Guid)Properties.Settings.Default["TreasuryId"]; }
            // Changing this redirects every later Treasury-scoped read and write; values already
            // written stay under the previous Treasury's rows.
            set { Properties.Settings.Default["TreasuryId"] = value; SaveChange(); }
        }

        /// <summary>
        /// Local-only like TreasuryId, with the same unboxing cast; nothing in this class ties it
        /// to the Treasury scope.
        /// </summary>
        public static Guid TreasuryAccountId
        {
            get { return (Guid)Properties.Settings.Default["TreasuryAccountId"]; }
            set { Properties.Settings.Default["TreasuryAccountId"] = value; SaveChange(); }
        }
        /// <summary>
        /// Local-only; the getter's cast throws if the stored value is null or not a Guid.
        /// </summary>
        public static Guid ActiveSessionId
        {
            get { return (Guid)Properties.Settings.Default["ActiveSessionId"]; }
            set
            {
                Properties.Settings.Default["ActiveSessionId"] = value;
                SaveChange();
            }
        }

        /// <summary>
        /// The only commission setting resolved per Treasury; the other commission rates and flags
        /// below use the Global helpers and ignore Treasury rows.
        /// </summary>
        public static decimal OrdersCommission
        {
            // The UserConfig fallback is an unboxing cast, so the stored value must be exactly a
            // decimal; a boxed double or int would throw InvalidCastException.
            get => ReadTreasuryScoped<decimal>("OrdersCommission", () => (decimal)Properties.Settings.Default["OrdersCommission"]);
            set => WriteTreasuryScoped("OrdersCommission", value);
        }
        public static decimal DirectSellingCommission
        {
            // Global-only: a Treasury row for this key is never read, unlike OrdersCommission.
            get => ReadGlobal<decimal>("DirectSellingCommission", () => (decimal)Properties.Settings.Default["DirectSellingCommission"]);
            set => WriteGlobal("DirectSellingCommission", value);
        }
        public static decimal JumletAljumlaCommission
        {
            get => ReadGlobal<decimal>("JumletAljumlaCommission", () => (decimal)Properties.Settings.Default["JumletAljumlaCommission"]);
            set => WriteGlobal("JumletAljumlaCommission", value);
        }
        public static decimal JumlaCommission
        {
            get => ReadGlobal<decimal>("JumlaCommission", () => (decimal)Properties.Settings.Default["JumlaCommission"]);
            set => WriteGlobal("JumlaCommission", value);
        }
        public static decimal SectoralCommission
        {
            get => ReadGlobal<decimal>("SectoralCommission", () => (decimal)Properties.Settings.Default["SectoralCommission"]);
            set => WriteGlobal("SectoralCommission", value);
        }
        /// <summary>
        /// Stored as a byte; the unboxing cast in the fallback requires the UserConfig value to be
        /// a boxed byte, and an int-typed entry would throw.
        /// </summary>
        public static byte CommissionCalculationType
        {
            get => ReadGlobal<byte>("CommissionCalculationType", () => (byte)Properties.Settings.Default["CommissionCalculationType"]);
            set => WriteGlobal("CommissionCalculationType", value);
        }
        public static byte CommissionDecimal
        {
            get => ReadGlobal<byte>("CommissionDecimal", () => (byte)Properties.Settings.Default["CommissionDecimal"]);
            set => WriteGlobal("CommissionDecimal", value);
        }
        public static decimal CommissionMarketPercentage
        {
            get => ReadGlobal<decimal>("CommissionMarketPercentage", () => (decimal)Properties.Settings.Default["CommissionMarketPercentage"]);
            set => WriteGlobal("CommissionMarketPercentage", value);
        }
        public static decimal CommissionMarketerPercentage
        {
            get => ReadGlobal<decimal>("CommissionMarketerPercentage", () => (decimal)Properties.Settings.Default["CommissionMarketerPercentage"]);
            set => WriteGlobal("CommissionMarketerPercentage", value);
        }
        public static decimal CommissionCustomerPercentage
        {
            get => ReadGlobal<decimal>("CommissionCustomerPercentage", () => (decimal)Properties.Settings.Default["CommissionCustomerPercentage"]);
            set => WriteGlobal("CommissionCustomerPercentage", value);
        }
        /// <summary>
        /// A Global flag read through ReadGlobal like the rates, so a Treasury row for this key
        /// would be ignored.
        /// </summary>
        public static bool IsCommissionCalculater
        {
            get => ReadGlobal<bool>("IsCommissionCalculater", () => (bool)Properties.Settings.Default["IsCommissionCalculater"]);
            set => WriteGlobal("IsCommissionCalculater", value);
        }
        public static string CompanyName
        {
            // For strings the fallback cast passes null through, so a null UserConfig value comes
            // back as null.
            get => ReadGlobal<string>("CompanyName", () => (string)Properties.Settings.Default["CompanyName"]);
            set => WriteGlobal("CompanyName", value);
        }
        public static string CompanyImage
        {
            get => ReadGlobal<string>("CompanyImage", () => (string)Properties.Settings.Default["CompanyImage"]);
            set => WriteGlobal("CompanyImage", value);
        }
        public static ActivityDomain ActivityDomain
        {
            // The fallback is the constant ActivityDomain.Showroom, not UserConfig, and T is
            // inferred as ActivityDomain from it. When the service is missing or has no Global
            // row, Showroom is returned whatever was last set.
            get => ReadGlobal("ActivityDomain", () => ActivityDomain.Showroom);
            // WriteUserConfigIfDeclared stores this locally only if an ActivityDomain property is
            // declared; either way the getter never reads it back.
            set => WriteGlobal("ActivityDomain", value);
        }
        public static string CompanyNote
        {
            get => ReadGlobal<string>("CompanyNote", () => (string)Properties.Settings.Default["CompanyNote"]);
            set => WriteGlobal("CompanyNote", value);
        }
        public static string BackupPath
        {
            get => ReadGlobal<string>("BackupPath", () => (string)Properties.Settings.Default["BackupPath"]);
            set => WriteGlobal("BackupPath", value);
        }
        public static bool AutoBackup
        {
            get => ReadGlobal<bool>("AutoBackup", () => (bool)Properties.Settings.Default["AutoBackup"]);
            set => WriteGlobal("AutoBackup", value);
        }
        /// <summary>
        /// A Global int setting; the fallback requires a boxed int in UserConfig.
        /// </summary>
        public static int ProfitRatioFromExcel
        {
            get => ReadGlobal<int>("ProfitRatioFromExcel", () => (int)Properties.Settings.Default["ProfitRatioFromExcel"]);
            set => WriteGlobal("ProfitRatioFromExcel", value);
        }
        public static bool MandatorySalesPrice
        {
            get => ReadGlobal<bool>("MandatorySalesPrice", () => (bool)Properties.Settings.Default["MandatorySalesPrice"]);
            set => WriteGlobal("MandatorySalesPrice", value);
        }
        public static bool PrintPurchaseInvoices
        {
            // Every property from here on uses the Treasury-scoped helpers, so each Treasury can
            // override the Global value for its key.
            get => ReadTreasuryScoped<bool>("PrintPurchaseInvoices", () => (bool)Properties.Settings.Default["PrintPurchaseInvoices"]);
            set => WriteTreasuryScoped("PrintPurchaseInvoices", value);
        }
        public static bool PrintSalesInvoices
        {
            get => ReadTreasuryScoped<bool>("PrintSalesInvoices", () => (bool)Properties.Settings.Default["PrintSalesInvoices"]);
            set => WriteTreasuryScoped("PrintSalesInvoices", value);
        }
        public static bool PrintRecoveredSales
        {
            get => ReadTreasuryScoped<bool>("PrintRecoveredSales", () => (bool)Properties.Settings.Default["PrintRecoveredSales"]);
            set => WriteTreasuryScoped("PrintRecoveredSales", value);
        }

        public static bool PrintRecoveredPurchases
        {
            get => ReadTreasuryScoped<bool>("PrintRecoveredPurchases", () => (bool)Properties.Settings.Default["PrintRecoveredPurchases"]);
            set => WriteTreasuryScoped("PrintRecoveredPurchases", value);
        }

        public static bool PrintVoucherExchange
        {
            get => ReadTreasuryScoped<bool>("PrintVoucherExchange", () => (bool)Properties.Settings.Default["PrintVoucherExchange"]);
            set => WriteTreasuryScoped("PrintVoucherExchange", value);
        }

        public static bool PrintVoucherReceive
        {
            get => ReadTreasuryScoped<bool>("PrintVoucherReceive", () => (bool)Properties.Settings.Default["PrintVoucherReceive"]);
            set => WriteTreasuryScoped("PrintVoucherReceive", value);
        }

        public static bool PrintSessionReport
        {
            get => ReadTreasuryScoped<bool>("PrintSessionReport", () => (bool)Properties.Settings.Default["PrintSessionReport"]);
            set => WriteTreasuryScoped("PrintSessionReport", value);
        }
        public static int SalesInvoicePrintCopies
        {
            get
            {
                // The clamp below applies to whichever source supplied the value, service row or
                // UserConfig.
                var raw = ReadTreasuryScoped<int>("SalesInvoicePrintCopies", () => (int)Properties.Settings.Default["SalesInvoicePrintCopies"]);
                // Values below 1 are raised to 1: raw 0 gives 1, raw -3 gives 1, raw 2 stays 2.
                return raw < 1 ? 1 : raw;
            }
            // The setter stores the value unclamped, so writing 0 persists 0 while the getter
            // still reports 1.
            set => WriteTreasuryScoped("SalesInvoicePrintCopies", value);
        }
        public static bool PrintWarehouseCopyWithSalesInvoice
        {
            get => ReadTreasuryScoped<bool>("PrintWarehouseCopyWithSalesInvoice", () => (bool)Properties.Settings.Default["PrintWarehouseCopyWithSalesInvoice"]);
            set => WriteTreasuryScoped("PrintWarehouseCopyWithSalesInvoice", value);
        }

        public static bool PaperA4
        {
            get => ReadTreasuryScoped<bool>("PaperA4", () => (bool)Properties.Settings.Default["PaperA4"]);
            set => WriteTreasuryScoped("PaperA4", value);
        }

        public static bool VoucherPrintLandscape
        {
            get => ReadTreasuryScoped<bool>("VoucherPrintLandscape", () => (bool)Properties.Settings.Default["VoucherPrintLandscape"]);
            set => WriteTreasuryScoped("VoucherPrintLandscape", value);
        }

        public static bool PaperSalesXP
        {
            get => ReadTreasuryScoped<bool>("PaperSalesXP", () => (bool)Properties.Settings.Default["PaperSalesXP"]);
            set => WriteTreasuryScoped("PaperSalesXP", value);
        }
        public static byte SalesInvoiceType
        {
            // Byte settings travel through TryGet<byte>; the fallback needs a boxed byte in
            // UserConfig.
            get => ReadTreasuryScoped<byte>("SalesInvoiceType", () => (byte)Properties.Settings.Default["SalesInvoiceType"]);
            set => WriteTreasuryScoped("SalesInvoiceType", value);
        }
        public static byte SalesBatchAllocationMode
        {
            get => ReadTreasuryScoped<byte>("SalesBatchAllocationMode", () => (byte)Properties.Settings.Default["SalesBatchAllocationMode"]);
            set => WriteTreasuryScoped("SalesBatchAllocationMode", value);
        }
        public static byte ItemViewType
        {
            get => ReadTreasuryScoped<byte>("ItemViewType", () => (byte)Properties.Settings.Default["ItemViewType"]);
            set => WriteTreasuryScoped("ItemViewType", value);
        }
        public static byte SelectedFastMenuType
        {
            get => ReadTreasuryScoped<byte>("SelectedFastMenuType", () => (byte)Properties.Settings.Default["SelectedFastMenuType"]);
            set => WriteTreasuryScoped("SelectedFastMenuType", value);
        }
        public static byte PurchaseInvoiceViewType
        {
            get => ReadTreasuryScoped<byte>("PurchaseInvoiceViewType", () => (byte)Properties.Settings.Default["PurchaseInvoiceViewType"]);
            set => WriteTreasuryScoped("PurchaseInvoiceViewType", value);
        }
        public static byte ClaimsMenuViewType
        {
            get => ReadTreasuryScoped<byte>("ClaimsMenuViewType", () => (byte)Properties.Settings.Default["ClaimsMenuViewType"]);
            set => WriteTreasuryScoped("ClaimsMenuViewType", value);
        }
        public static bool FunctionKeys
        {
            get => ReadTreasuryScoped<bool>("FunctionKeys", () => (bool)Properties.Settings.Default["FunctionKeys"]);
            set => WriteTreasuryScoped("FunctionKeys", value);
        }
        public static bool PurchaseFunctionKeys
        {
            get => ReadTreasuryScoped<bool>("PurchaseFunctionKeys", () => (bool)Properties.Settings.Default["PurchaseFunctionKeys"]);
            set => WriteTreasuryScoped("PurchaseFunctionKeys", value);
        }

        public static bool DirectInsertion
        {
            get => ReadTreasuryScoped<bool>("DirectInsertion", () => (bool)Properties.Settings.Default["DirectInsertion"]);
            set => WriteTreasuryScoped("DirectInsertion", value);
        }

        public static bool DefaultPayMethod
        {
            get => ReadTreasuryScoped<bool>("DefaultPayMethod", () => (bool)Properties.Settings.Default["DefaultPayMethod"]);
            set => WriteTreasuryScoped("DefaultPayMethod", value);
        }

        public static bool SalesSearchIncludeSpace
        {
            get => ReadTreasuryScoped<bool>("SalesSearchIncludeSpace", () => (bool)Properties.Settings.Default["SalesSearchIncludeSpace"]);
            set => WriteTreasuryScoped("SalesSearchIncludeSpace", value);
        }
        public static bool SalesSearchAnyWord
        {
            get => ReadTreasuryScoped<bool>("SalesSearchAnyWord", () => (bool)Properties.Settings.Default["SalesSearchAnyWord"]);
            set => WriteTreasuryScoped("SalesSearchAnyWord", value);
        }
        public static bool SalesSearchIncludeZeroQuantity
        {
            get => ReadTreasuryScoped<bool>("SalesSearchIncludeZeroQuantity", () => (bool)Properties.Settings.Default["SalesSearchIncludeZeroQuantity"]);
            set => WriteTreasuryScoped("SalesSearchIncludeZeroQuantity", value);
        }
        public static byte NumberOfBarcode
        {
            get => ReadTreasuryScoped<byte>("NumberOfBarcode", () => (byte)Properties.Settings.Default["NumberOfBarcode"]);
            set => WriteTreasuryScoped("NumberOfBarcode", value);
        }

        public static int BeginningNumberOfBarcode
        {
            get => ReadTreasuryScoped<int>("BeginningNumberOfBarcode", () => (int)Properties.Settings.Default["BeginningNumberOfBarcode"]);
            set => WriteTreasuryScoped("BeginningNumberOfBarcode", value);
        }
        public static int ItemNumberLength
        {
            get => ReadTreasuryScoped<int>("ItemNumberLength", () => (int)Properties.Settings.Default["ItemNumberLength"]);
            set => WriteTreasuryScoped("ItemNumberLength", value);
        }
        public static int LengthOfDecimalPoint
        {
            get => ReadTreasuryScoped<int>("LengthOfDecimalPoint", () => (int)Properties.Settings.Default["LengthOfDecimalPoint"]);
            set => WriteTreasuryScoped("LengthOfDecimalPoint", value);
        }
        public static bool IsLableBarcode
        {
            get => ReadTreasuryScoped<bool>("IsLableBarcode", () => (bool)Properties.Settings.Default["IsLableBarcode"]);
            set => WriteTreasuryScoped("IsLableBarcode", value);
        }
        public static bool IsStrip
        {
            get => ReadTreasuryScoped<bool>("IsStrip", () => (bool)Properties.Settings.Default["IsStrip"]);
            set => WriteTreasuryScoped("IsStrip", value);
        }
        public static bool IsRecoveredSaleHasValue
        {
            get => ReadTreasuryScoped<bool>("IsRecoveredSaleHasValue", () => (bool)Properties.Settings.Default["IsRecoveredSaleHasValue"]);
            set => WriteTreasuryScoped("IsRecoveredSaleHasValue", value);
        }

        public static bool PrudactPrice
        {
            get => ReadTreasuryScoped<bool>("PrudactPrice", () => (bool)Properties.Settings.Default["PrudactPrice"]);
            set => WriteTreasuryScoped("PrudactPrice", value);
        }
        public static bool MarketName
        {
            get => ReadTreasuryScoped<bool>("MarketName", () => (bool)Properties.Settings.Default["MarketName"]);
            set => WriteTreasuryScoped("MarketName", value);
        }
        public static bool PrudactName
        {
            get => ReadTreasuryScoped<bool>("PrudactName", () => (bool)Properties.Settings.Default["PrudactName"]);
            set => WriteTreasuryScoped("PrudactName", value);
        }

        public static int MinimumItemQuantity
        {
            // The 0 → 50 substitution happens only inside the UserConfig fallback. A UserConfig 0
            // reads as 50 and 30 reads as 30, but a service row holding 0 is returned as 0.
            get => ReadTreasuryScoped<int>("MinimumItemQuantity", () => { int v = (int)Properties.Settings.Default["MinimumItemQuantity"]; return v == 0 ? 50 : v; });
            set => WriteTreasuryScoped("MinimumItemQuantity", value);
        }
        public static int NumberOfAlertDays
        {
            // Same rule as MinimumItemQuantity: only a 0 from UserConfig becomes 50; a 0 stored in
            // the service comes back unchanged.
            get => ReadTreasuryScoped<int>("NumberOfAlertDays", () => { int v = (int)Properties.Settings.Default["NumberOfAlertDays"]; return v == 0 ? 50 : v; });
            set => WriteTreasuryScoped("NumberOfAlertDays", value);
        }
        public static byte SalesPaymentType
        {
            // Only a 0 from UserConfig becomes 1; a service row with 0 is returned as is. The
            // (byte)1 keeps both branches of the conditional typed as byte.
            get => ReadTreasuryScoped<byte>("SalesPaymentType", () => { byte v = (byte)Properties.Settings.Default["SalesPaymentType"]; return v == 0 ? (byte)1 : v; });
            set => WriteTreasuryScoped("SalesPaymentType", value);
        }

        // ==================== فلاتر أعمدة الأصناف ====================
        public static bool itemdgrdBoxQuantity
        {
            // Item grid column flags; each key is read per Treasury and written to both stores
            // like the settings above.
            get => ReadTreasuryScoped<bool>("itemdgrdBoxQuantity", () => (bool)Properties.Settings.Default["itemdgrdBoxQuantity"]);
            set => WriteTreasuryScoped("itemdgrdBoxQuantity", value);
        }
        public static bool itemdgrdPiceQuantity
        {
            get => ReadTreasuryScoped<bool>("itemdgrdPiceQuantity", () => (bool)Properties.Settings.Default["itemdgrdPiceQuantity"]);
            set => WriteTreasuryScoped("itemdgrdPiceQuantity", value);
        }
        public static bool itemdgrdBoxCost
        {
            get => ReadTreasuryScoped<bool>("itemdgrdBoxCost", () => (bool)Properties.Settings.Default["itemdgrdBoxCost"]);
            set => WriteTreasuryScoped("itemdgrdBoxCost", value);
        }
        public static bool itemdgrdPiceCost
        {
            get => ReadTreasuryScoped<bool>("itemdgrdPiceCost", () => (bool)Properties.Settings.Default["itemdgrdPiceCost"]);
            set => WriteTreasuryScoped("itemdgrdPiceCost", value);
        }
        public static bool itemdgrdPicePrice
        {
            get => ReadTreasuryScoped<bool>("itemdgrdPicePrice", () => (bool)Properties.Settings.Default["itemdgrdPicePrice"]);
            set => WriteTreasuryScoped("itemdgrdPicePrice", value);
        }
        public static bool itemdgrdBoxPrice
        {
            get => ReadTreasuryScoped<bool>("itemdgrdBoxPrice", () => (bool)Properties.Settings.Default["itemdgrdBoxPrice"]);
            set => WriteTreasuryScoped("itemdgrdBoxPrice", value);
        }
        public static bool itemdgrdClassification
        {
            get => ReadTreasuryScoped<bool>("itemdgrdClassification", () => (bool)Properties.Settings.Default["itemdgrdClassification"]);
            set => WriteTreasuryScoped("itemdgrdClassification", value);
        }
        public static bool itemdgrdCapacity
        {
            get => ReadTreasuryScoped<bool>("itemdgrdCapacity", () => (bool)Properties.Settings.Default["itemdgrdCapacity"]);
            set => WriteTreasuryScoped("itemdgrdCapacity", value);
        }
        public static bool itemdgrdAvgBoxPrice
        {
            get => ReadTreasuryScoped<bool>("itemdgrdAvgBoxPrice", () => (bool)Properties.Settings.Default["itemdgrdAvgBoxPrice"]);
            set => WriteTreasuryScoped("itemdgrdAvgBoxPrice", value);
        }
        public static bool itemdgrdAvgPicePrice
        {
            get => ReadTreasuryScoped<bool>("itemdgrdAvgPicePrice", () => (bool)Properties.Settings.Default["itemdgrdAvgPicePrice"]);
            set => WriteTreasuryScoped("itemdgrdAvgPicePrice", value);
        }
        public static bool itemdgrdItemName
        {
            get => ReadTreasuryScoped<bool>("itemdgrdItemName", () => (bool)Properties.Settings.Default["itemdgrdItemName"]);
            set => WriteTreasuryScoped("itemdgrdItemName", value);
        }
        public static bool itemdgrdLocker
        {
            get => ReadTreasuryScoped<bool>("itemdgrdLocker", () => (bool)Properties.Settings.Default["itemdgrdLocker"]);
            set => WriteTreasuryScoped("itemdgrdLocker", value);
        }
        public static bool itemdgrdMaxPurchasePrice
        {
            get => ReadTreasuryScoped<bool>("itemdgrdMaxPurchasePrice", () => (bool)Properties.Settings.Default["itemdgrdMaxPurchasePrice"]);
            set => WriteTreasuryScoped("itemdgrdMaxPurchasePrice", value);
        }
        public static bool itemdgrdMaxPurchasePriceBoxSize
        {
            get => ReadTreasuryScoped<bool>("itemdgrdMaxPurchasePriceBoxSize", () => (bool)Properties.Settings.Default["itemdgrdMaxPurchasePriceBoxSize"]);
            set => WriteTreasuryScoped("itemdgrdMaxPurchasePriceBoxSize", value);
        }
        public static bool itemdgrdLastPurchasePrice
        {
            get => ReadTreasuryScoped<bool>("itemdgrdLastPurchasePrice", () => (bool)Properties.Settings.Default["itemdgrdLastPurchasePrice"]);
            set => WriteTreasuryScoped("itemdgrdLastPurchasePrice", value);
        }
        public static bool itemdgrdLastPurchasePriceBoxSize
        {
            get => ReadTreasuryScoped<bool>("itemdgrdLastPurchasePriceBoxSize", () => (bool)Properties.Settings.Default["itemdgrdLastPurchasePriceBoxSize"]);
            set => WriteTreasuryScoped("itemdgrdLastPurchasePriceBoxSize", value);
        }

        // ==================== اختيار الأعمدة المعروضة في نافذة الأصناف ====================
        public static bool ShowExpiryDateInItem
        {
            get => ReadTreasuryScoped<bool>("ShowExpiryDateInItem", () => (bool)Properties.Settings.Default["ShowExpiryDateInItem"]);
            set => WriteTreasuryScoped("ShowExpiryDateInItem", value);
        }
        public static bool ShowSecondItemPrice
        {
            get => ReadTreasuryScoped<bool>("ShowSecondItemPrice", () => (bool)Properties.Settings.Default["ShowSecondItemPrice"]);
            set => WriteTreasuryScoped("ShowSecondItemPrice", value);
        }
        public static bool ShowQuantityOfBoxInItem
        {
            get => ReadTreasuryScoped<bool>("ShowQuantityOfBoxInItem", () => (bool)Properties.Settings.Default["ShowQuantityOfBoxInItem"]);
            set => WriteTreasuryScoped("ShowQuantityOfBoxInItem", value);
        }
        public static bool ShowBarcodeInItem
        {
            get => ReadTreasuryScoped<bool>("ShowBarcodeInItem", () => (bool)Properties.Settings.Default["ShowBarcodeInItem"]);
            set => WriteTreasuryScoped("ShowBarcodeInItem", value);
        }
        public static bool ShowRecoveredSalesItem
        {
            get => ReadTreasuryScoped<bool>("ShowRecoveredSalesItem", () => (bool)Properties.Settings.Default["ShowRecoveredSalesItem"]);
            set => WriteTreasuryScoped("ShowRecoveredSalesItem", value);
        }

        // ==================== اختيار ما يُطبع في فاتورة المبيعات ====================
        public static bool PrintShowHeader
        {
            // Flags for what a printed sales invoice shows; they use the same
            // Treasury-then-Global-then-UserConfig resolution.
            get => ReadTreasuryScoped<bool>("PrintShowHeader", () => (bool)Properties.Settings.Default["PrintShowHeader"]);
            set => WriteTreasuryScoped("PrintShowHeader", value);
        }
        public static bool PrintShowNotes
        {
            get => ReadTreasuryScoped<bool>("PrintShowNotes", () => (bool)Properties.Settings.Default["PrintShowNotes"]);
            set => WriteTreasuryScoped("PrintShowNotes", value);
        }
        public static bool PrintShowBalances
        {
            get => ReadTreasuryScoped<bool>("PrintShowBalances", () => (bool)Properties.Settings.Default["PrintShowBalances"]);
            set => WriteTreasuryScoped("PrintShowBalances", value);
        }
        public static bool PrintShowBarcode
        {
            get => ReadTreasuryScoped<bool>("PrintShowBarcode", () => (bool)Properties.Settings.Default["PrintShowBarcode"]);
            set => WriteTreasuryScoped("PrintShowBarcode", value);
        }

        public static bool UseLegacyProfitReportPurchaseInvoice
        {
            get => ReadTreasuryScoped<bool>("UseLegacyProfitReportPurchaseInvoice", () => (bool)Properties.Settings.Default["UseLegacyProfitReportPurchaseInvoice"]);
            set => WriteTreasuryScoped("UseLegacyProfitReportPurchaseInvoice", value);
        }

        // ==================== Auto Sale Pricing ====================

        public static bool AutoSalePricingEnabled
        {
            // The three automatic sale pricing values resolve independently, so one can come from
            // a Treasury row while another comes from the Global row or UserConfig.
            get => ReadTreasuryScoped<bool>("AutoSalePricingEnabled", () => (bool)Properties.Settings.Default["AutoSalePricingEnabled"]);
            set => WriteTreasuryScoped("AutoSalePricingEnabled", value);
        }

        public static decimal AutoSalePricingMarginPercent
        {
            // A decimal margin read per Treasury; the fallback requires a boxed decimal.
            get => ReadTreasuryScoped<decimal>("AutoSalePricingMarginPercent", () => (decimal)Properties.Settings.Default["AutoSalePricingMarginPercent"]);
            set => WriteTreasuryScoped("AutoSalePricingMarginPercent", value);
        }

        public static int AutoSalePricingRounding
        {
            // An int read per Treasury and returned as stored, with no range check here.
            get => ReadTreasuryScoped<int>("AutoSalePricingRounding", () => (int)Properties.Settings.Default["AutoSalePricingRounding"]);
            set => WriteTreasuryScoped("AutoSalePricingRounding", value);
        }

        /// <summary>
        /// Clears only UserLogin and leaves TreasuryId, TreasuryAccountId and ActiveSessionId as
        /// they were, so the next login keeps the previous Treasury scope unless it is reassigned.
        /// </summary>
        public static void LogOutUser()
        {
            // Writes null directly instead of going through the UserLogin setter; the effect is
            // the same, and the getter's "as" then returns null.
            Properties.Settings.Default["UserLogin"] = null;
            SaveChange();
        }
        static void SaveChange()
        {
            // Settings.Default.Save persists all pending UserConfig changes at once, including any
            // values assigned earlier without saving.
            Properties.Settings.Default.Save();
        }
    }
}
