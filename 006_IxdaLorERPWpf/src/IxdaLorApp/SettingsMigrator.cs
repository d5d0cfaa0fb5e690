/*
 * Copies legacy WPF user settings into the key/value settings service, writing each key only if it
 * is not already stored, and then builds a Sales Invoice item-grid column profile from the old
 * column-visibility flags. MigrateAsync loads the existing global entries and, when a treasury is
 * active, the treasury entries. It walks the Migrations table and reads each legacy value through
 * TryRead. It then passes the same two dictionaries to MigrateSalesItemGridColumnsAsync, which
 * uses ResolveBefore to settle each flag from the treasury store, then the global store, then the
 * legacy property, and writes one JSON profile. Treasury-scoped entries land in the global scope
 * when no treasury id is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Wpf.Properties;

namespace IxdaLor.ERP.Wpf.IxdaLorApp
{
    /// <summary>
    /// Holds no mutable state; its only shared data are the static Migrations table and the
    /// Settings.Default legacy store.
    /// </summary>
    public static class SettingsMigrator
    {
        /// <summary>
        /// Each entry pairs a store key with its target scope and a deferred reader, and the key
        /// doubles as the legacy property name. Because readers are lambdas, a legacy property is
        /// read only for keys not yet in the store. The generic argument fixes the stored type, so
        /// a missing or unconvertible property yields false or 0 for value types and null only for
        /// string entries. The itemdgrdBoxCost, itemdgrdPiceCost and itemdgrdItemName flags are
        /// migrated here but take no part in the grid profile.
        /// </summary>
        private static readonly (string Key, SettingScope Scope, Func<object> Reader)[] Migrations =
        {
            // ===== Per-treasury settings (Treasury scope) =====
            ("PrintSalesInvoices", SettingScope.Treasury, () => TryRead<bool>("PrintSalesInvoices")),
            ("PrintPurchaseInvoices", SettingScope.Treasury, () => TryRead<bool>("PrintPurchaseInvoices")),
            ("PrintRecoveredSales", SettingScope.Treasury, () => TryRead<bool>("PrintRecoveredSales")),
            ("PrintRecoveredPurchases", SettingScope.Treasury, () => TryRead<bool>("PrintRecoveredPurchases")),
            ("PrintVoucherExchange", SettingScope.Treasury, () => TryRead<bool>("PrintVoucherExchange")),
            ("PrintVoucherReceive", SettingScope.Treasury, () => TryRead<bool>("PrintVoucherReceive")),
            ("PrintSessionReport", SettingScope.Treasury, () => TryRead<bool>("PrintSessionReport")),
            ("PaperA4", SettingScope.Treasury, () => TryRead<bool>("PaperA4")),
            ("PaperSalesXP", SettingScope.Treasury, () => TryRead<bool>("PaperSalesXP")),
            ("VoucherPrintLandscape", SettingScope.Treasury, () => TryRead<bool>("VoucherPrintLandscape")),
            ("SalesInvoiceType", SettingScope.Treasury, () => TryRead<byte>("SalesInvoiceType")),
            ("ItemViewType", SettingScope.Treasury, () => TryRead<byte>("ItemViewType")),
            ("SelectedFastMenuType", SettingScope.Treasury, () => TryRead<byte>("SelectedFastMenuType")),
            ("PurchaseInvoiceViewType", SettingScope.Treasury, () => TryRead<byte>("PurchaseInvoiceViewType")),
            ("ClaimsMenuViewType", SettingScope.Treasury, () => TryRead<byte>("ClaimsMenuViewType")),
            ("FunctionKeys", SettingScope.Treasury, () => TryRead<bool>("FunctionKeys")),
            ("PurchaseFunctionKeys", SettingScope.Treasury, () => TryRead<bool>("PurchaseFunctionKeys")),
            ("DirectInsertion", SettingScope.Treasury, () => TryRead<bool>("DirectInsertion")),
            ("DefaultPayMethod", SettingScope.Treasury, () => TryRead<bool>("DefaultPayMethod")),
            ("SalesSearchIncludeSpace", SettingScope.Treasury, () => TryRead<bool>("SalesSearchIncludeSpace")),
            ("SalesSearchAnyWord", SettingScope.Treasury, () => TryRead<bool>("SalesSearchAnyWord")),
            ("SalesSearchIncludeZeroQuantity", SettingScope.Treasury, () => TryRead<bool>("SalesSearchIncludeZeroQuantity")),
            ("NumberOfBarcode", SettingScope.Treasury, () => TryRead<byte>("NumberOfBarcode")),
            ("BeginningNumberOfBarcode", SettingScope.Treasury, () => TryRead<int>("BeginningNumberOfBarcode")),
            ("ItemNumberLength", SettingScope.Treasury, () => TryRead<int>("ItemNumberLength")),
            ("LengthOfDecimalPoint", SettingScope.Treasury, () => TryRead<int>("LengthOfDecimalPoint")),
            ("IsLableBarcode", SettingScope.Treasury, () => TryRead<bool>("IsLableBarcode")),
            ("IsStrip", SettingScope.Treasury, () => TryRead<bool>("IsStrip")),
            ("IsRecoveredSaleHasValue", SettingScope.Treasury, () => TryRead<bool>("IsRecoveredSaleHasValue")),
            ("PrudactPrice", SettingScope.Treasury, () => TryRead<bool>("PrudactPrice")),
            ("MarketName", SettingScope.Treasury, () => TryRead<bool>("MarketName")),
            ("PrudactName", SettingScope.Treasury, () => TryRead<bool>("PrudactName")),
            ("MinimumItemQuantity", SettingScope.Treasury, () => TryRead<int>("MinimumItemQuantity")),
            ("NumberOfAlertDays", SettingScope.Treasury, () => TryRead<int>("NumberOfAlertDays")),
            ("SalesPaymentType", SettingScope.Treasury, () => TryRead<byte>("SalesPaymentType")),
            ("itemdgrdBoxQuantity", SettingScope.Treasury, () => TryRead<bool>("itemdgrdBoxQuantity")),
            ("itemdgrdPiceQuantity", SettingScope.Treasury, () => TryRead<bool>("itemdgrdPiceQuantity")),
            ("itemdgrdBoxCost", SettingScope.Treasury, () => TryRead<bool>("itemdgrdBoxCost")),
            ("itemdgrdPiceCost", SettingScope.Treasury, () => TryRead<bool>("itemdgrdPiceCost")),
            ("itemdgrdPicePrice", SettingScope.Treasury, () => TryRead<bool>("itemdgrdPicePrice")),
            ("itemdgrdBoxPrice", SettingScope.Treasury, () => TryRead<bool>("itemdgrdBoxPrice")),
            ("itemdgrdClassification", SettingScope.Treasury, () => TryRead<bool>("itemdgrdClassification")),
            ("itemdgrdCapacity", SettingScope.Treasury, () => TryRead<bool>("itemdgrdCapacity")),
            ("itemdgrdAvgBoxPrice", SettingScope.Treasury, () => TryRead<bool>("itemdgrdAvgBoxPrice")),
            ("itemdgrdAvgPicePrice", SettingScope.Treasury, () => TryRead<bool>("itemdgrdAvgPicePrice")),
            ("itemdgrdItemName", SettingScope.Treasury, () => TryRead<bool>("itemdgrdItemName")),
            ("itemdgrdLocker", SettingScope.Treasury, () => TryRead<bool>("itemdgrdLocker")),
            ("itemdgrdMaxPurchasePrice", SettingScope.Treasury, () => TryRead<bool>("itemdgrdMaxPurchasePrice")),
            ("itemdgrdMaxPurchasePriceBoxSize", SettingScope.Treasury, () => TryRead<bool>("itemdgrdMaxPurchasePriceBoxSize")),
            ("itemdgrdLastPurchasePrice", SettingScope.Treasury, () => TryRead<bool>("itemdgrdLastPurchasePrice")),
            ("itemdgrdLastPurchasePriceBoxSize", SettingScope.Treasury, () => TryRead<bool>("itemdgrdLastPurchasePriceBoxSize")),
            ("ShowExpiryDateInItem", SettingScope.Treasury, () => TryRead<bool>("ShowExpiryDateInItem")),
            ("ShowSecondItemPrice", SettingScope.Treasury, () => TryRead<bool>("ShowSecondItemPrice")),
            ("ShowQuantityOfBoxInItem", SettingScope.Treasury, () => TryRead<bool>("ShowQuantityOfBoxInItem")),
            ("ShowBarcodeInItem", SettingScope.Treasury, () => TryRead<bool>("ShowBarcodeInItem")),
            ("ShowRecoveredSalesItem", SettingScope.Treasury, () => TryRead<bool>("ShowRecoveredSalesItem")),
            ("PrintShowHeader", SettingScope.Treasury, () => TryRead<bool>("PrintShowHeader")),
            ("PrintShowNotes", SettingScope.Treasury, () => TryRead<bool>("PrintShowNotes")),
            ("PrintShowBalances", SettingScope.Treasury, () => TryRead<bool>("PrintShowBalances")),
            ("PrintShowBarcode", SettingScope.Treasury, () => TryRead<bool>("PrintShowBarcode")),
            ("UseLegacyProfitReportPurchaseInvoice", SettingScope.Treasury, () => TryRead<bool>("UseLegacyProfitReportPurchaseInvoice")),
            ("AutoSalePricingEnabled", SettingScope.Treasury, () => TryRead<bool>("AutoSalePricingEnabled")),
            ("AutoSalePricingMarginPercent", SettingScope.Treasury, () => TryRead<decimal>("AutoSalePricingMarginPercent")),
            ("AutoSalePricingRounding", SettingScope.Treasury, () => TryRead<int>("AutoSalePricingRounding")),
            ("OrdersCommission", SettingScope.Treasury, () => TryRead<decimal>("OrdersCommission")),
            // ===== Global settings (Global scope) =====
            ("DirectSellingCommission", SettingScope.Global, () => TryRead<decimal>("DirectSellingCommission")),
            ("JumletAljumlaCommission", SettingScope.Global, () => TryRead<decimal>("JumletAljumlaCommission")),
            ("JumlaCommission", SettingScope.Global, () => TryRead<decimal>("JumlaCommission")),
            ("SectoralCommission", SettingScope.Global, () => TryRead<decimal>("SectoralCommission")),
            ("CommissionCalculationType", SettingScope.Global, () => TryRead<byte>("CommissionCalculationType")),
            ("CommissionDecimal", SettingScope.Global, () => TryRead<byte>("CommissionDecimal")),
            ("CommissionMarketPercentage", SettingScope.Global, () => TryRead<decimal>("CommissionMarketPercentage")),
            ("CommissionMarketerPercentage", SettingScope.Global, () => TryRead<decimal>("CommissionMarketerPercentage")),
            ("CommissionCustomerPercentage", SettingScope.Global, () => TryRead<decimal>("CommissionCustomerPercentage")),
            ("IsCommissionCalculater", SettingScope.Global, () => TryRead<bool>("IsCommissionCalculater")),
            ("CompanyName", SettingScope.Global, () => TryRead<string>("CompanyName")),
            ("CompanyImage", SettingScope.Global, () => TryRead<string>("CompanyImage")),
            ("CompanyNote", SettingScope.Global, () => TryRead<string>("CompanyNote")),
            ("BackupPath", SettingScope.Global, () => TryRead<string>("BackupPath")),
            ("AutoBackup", SettingScope.Global, () => TryRead<bool>("AutoBackup")),
            ("ProfitRatioFromExcel", SettingScope.Global, () => TryRead<int>("ProfitRatioFromExcel")),
        };

        /// <summary>Reads each legacy WPF property value once, migrates not-yet-present keys to the
        /// new key/value store, then upgrades the Sales-Invoice item-grid profile.</summary>
        public static async Task MigrateAsync(ISettingsService settings)
        {
            // Guid.Empty means no active treasury, so it becomes null and later code tests
            // HasValue instead of querying or writing a treasury scope with an empty id.
            Guid? treasuryId = ERPSettingProperty.TreasuryId == Guid.Empty ? null : ERPSettingProperty.TreasuryId;

            // Fetched once before the loop and reused both for the skip check and by
            // ResolveBefore.
            var globalExisting = await settings.GetAllAsync(SettingScope.Global).ConfigureAwait(false);
            // With no treasury an empty dictionary is used, so ResolveBefore finds nothing there
            // and moves on to the global entries.
            IReadOnlyDictionary<string, string> treasuryExisting = treasuryId.HasValue
                ? await settings.GetAllAsync(SettingScope.Treasury, treasuryId).ConfigureAwait(false)
                : new Dictionary<string, string>();

            foreach (var (key, scope, reader) in Migrations)
            {
                var targetScope = scope;
                Guid? scopeId = null;
                // Treasury entries keep their scope and take the treasury id; otherwise they are
                // redirected to Global with a null id, so PaperA4 with no treasury is checked
                // against and written to the global entries.
                if (scope == SettingScope.Treasury)
                {
                    // Without an active treasury, treasury settings fall back to the global scope.
                    if (treasuryId.HasValue)
                        scopeId = treasuryId;
                    else
                        targetScope = SettingScope.Global;
                }

                // The existence check uses the dictionary matching the final scope, so a
                // redirected treasury key is skipped if the global store already has it. Keys
                // already present are never overwritten, so a second run writes only keys still
                // missing.
                var existing = targetScope == SettingScope.Treasury ? treasuryExisting : globalExisting;
                if (existing.ContainsKey(key))
                    continue;

                // Null occurs only for string readers whose property is missing, null or
                // unreadable; value-type readers return false or 0, and those values are written.
                var value = reader();
                if (value is null)
                    continue;

                // The value is boxed as object; the type pattern recovers its runtime type so
                // SetAsync gets a typed byte, bool, int, decimal, Guid or string argument, with
                // ToString as the catch-all.
                switch (value)
                {
                    case byte b: await settings.SetAsync(key, b, targetScope, scopeId).ConfigureAwait(false); break;
                    case bool bo: await settings.SetAsync(key, bo, targetScope, scopeId).ConfigureAwait(false); break;
                    case int i: await settings.SetAsync(key, i, targetScope, scopeId).ConfigureAwait(false); break;
                    case decimal d: await settings.SetAsync(key, d, targetScope, scopeId).ConfigureAwait(false); break;
                    case System.Guid g: await settings.SetAsync(key, g, targetScope, scopeId).ConfigureAwait(false); break;
                    case string s: await settings.SetAsync(key, s, targetScope, scopeId).ConfigureAwait(false); break;
                    default: await settings.SetAsync(key, value.ToString() ?? string.Empty, targetScope, scopeId).ConfigureAwait(false); break;
                }
            }

            // Runs after the loop with the dictionaries fetched before it, so itemdgrd keys not
            // found in them are resolved from the legacy properties again.
            await MigrateSalesItemGridColumnsAsync(settings, globalExisting, treasuryExisting).ConfigureAwait(false);
        }

        /// <summary>Global key of the Sales Invoice item-grid column profile.</summary>
        private const string SalesItemGridProfileKey = "gl.SecondSalesInvoiceForm.ItemGrid";

        /// <summary>Turns the 13 <c>itemdgrd*</c> visibility flags into the Sales Invoice item-grid
        /// profile: every flag that resolves to <c>false</c> becomes a hidden column. Skips migration
        /// when the profile key already exists or no column is hidden.</summary>
        private static async Task MigrateSalesItemGridColumnsAsync(
            ISettingsService settings,
            IReadOnlyDictionary<string, string> globalExisting,
            IReadOnlyDictionary<string, string> treasuryExisting)
        {
            // An existing profile takes precedence; it is checked only in the global entries
            // because the profile is always written globally.
            if (globalExisting.ContainsKey(SalesItemGridProfileKey))
                return;

            // These are the candidate columns; the array order sets the order of entries in the
            // resulting JSON.
            var hiddenByDefault = new[]
            {
                "itemdgrdBoxQuantity",
                "itemdgrdPiceQuantity",
                "itemdgrdPicePrice",
                "itemdgrdBoxPrice",
                "itemdgrdAvgBoxPrice",
                "itemdgrdAvgPicePrice",
                "itemdgrdCapacity",
                "itemdgrdLocker",
                "itemdgrdClassification",
                "itemdgrdMaxPurchasePrice",
                "itemdgrdMaxPurchasePriceBoxSize",
                "itemdgrdLastPurchasePrice",
                "itemdgrdLastPurchasePriceBoxSize",
            };

            // Comparing the bool? to false hides a column only on an explicit false; true or an
            // unresolved null leaves it visible. Example: itemdgrdCapacity is stored as "False" in
            // the treasury scope, itemdgrdLocker is false in the legacy property, and the rest are
            // true, which gives hiddenColumns = [itemdgrdCapacity, itemdgrdLocker].
            var hiddenColumns = hiddenByDefault
                .Where(key => ResolveBefore(treasuryExisting, globalExisting, key) == false)
                .ToArray();

            // When nothing is hidden no profile is written, so the key stays absent and this whole
            // check repeats on the next run.
            if (hiddenColumns.Length == 0)
                return;

            // One 'h':true entry per hidden column.
            var json = "{" + string.Join(",", hiddenColumns.Select(c => "\"" + c + "\":{\"h\":true}")) + "}";
            // For the example above the stored value is
            // {"itemdgrdCapacity":{"h":true},"itemdgrdLocker":{"h":true}}. The keys are fixed
            // literals, so no JSON escaping is needed. The profile goes to Global with no scope id
            // even when a treasury is active.
            await settings.SetAsync(SalesItemGridProfileKey, json, SettingScope.Global).ConfigureAwait(false);
        }

        /// <summary>Resolves a flag from the treasury store, then the global store, then the legacy WPF property.</summary>
        private static bool? ResolveBefore(
            IReadOnlyDictionary<string, string> treasuryExisting,
            IReadOnlyDictionary<string, string> globalExisting,
            string key)
        {
            // The treasury value wins over the global one. bool.TryParse accepts only "True" or
            // "False", ignoring case, so any other stored text counts as absent and falls through
            // to the global entry.
            if (treasuryExisting.TryGetValue(key, out var treasuryRaw) && bool.TryParse(treasuryRaw, out var treasuryValue))
                return treasuryValue;

            // The same parse rule applies here; an unparsable global value falls through to the
            // legacy property.
            if (globalExisting.TryGetValue(key, out var globalRaw) && bool.TryParse(globalRaw, out var globalValue))
                return globalValue;

            // The last resort is the legacy property read as bool?, so a missing or unconvertible
            // property gives null rather than false, and that keeps the column visible.
            return TryRead<bool?>(key);
        }

        /// <summary>Reads a single legacy WPF property once; returns the default (<c>null</c>/<c>0</c>/<c>false</c>) if the key is missing or the value cannot be converted.</summary>
        private static T TryRead<T>(string key)
        {
            // Every failure, including a key unknown to Settings.Default, is caught and turned
            // into default(T).
            try
            {
                var raw = Settings.Default[key];
                // A null stored value returns default(T) at once instead of reaching the
                // conversion.
                if (raw is null) return default!;

                // This matches directly when the stored object already has type T, for example a
                // bool property read as bool or bool?, so no conversion is needed.
                if (raw is T typed) return typed;

                // Otherwise the value is converted with the invariant culture, so the string "1.5"
                // becomes decimal 1.5 whatever the machine's culture. A failed conversion or an
                // overflow, such as 300 into byte, throws and is caught below.
                return (T)System.Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
            }
            catch
            {
                // For T = string or bool? default! is null; for bool, byte, int and decimal it is
                // false or 0.
                return default!;
            }
        }
    }
}
