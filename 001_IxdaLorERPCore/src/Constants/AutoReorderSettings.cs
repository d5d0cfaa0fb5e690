/*
 * Constant setting keys and default values for automatic reordering, plus a helper that builds a
 * per-item quantity key. The defaults leave the feature off, use a quantity multiplier of 2 and
 * use the Zero pricing strategy.
 */
using IxdaLor.ERP.Core.Models.Enums;

namespace IxdaLor.ERP.Core.Constants
{
    public static class AutoReorderSettings
    {
        public const string EnabledKey = "AutoReorder.Enabled";
        public const bool DefaultEnabled = false;

        public const string SuspenseAccountIdKey = "AutoReorder.SuspenseAccountId";

        public const string DefaultQuantityMultiplierKey = "AutoReorder.DefaultQuantityMultiplier";
        public const decimal DefaultQuantityMultiplier = 2m;

        public const string PricingStrategyKey = "AutoReorder.PricingStrategy";
        public const AutoReorderPricingStrategy DefaultPricingStrategy = AutoReorderPricingStrategy.Zero;

        public const string DefaultCurrencyIdKey = "AutoReorder.DefaultCurrencyId";

        /// <summary>
        /// The N format writes the Guid as 32 hex digits with no hyphens or braces, so each item
        /// gets exactly one key of the form AutoReorder.Item.&lt;32 hex digits&gt;.Quantity.
        /// </summary>
        public static string ItemQuantityOverrideKey(Guid itemId) => $"AutoReorder.Item.{itemId:N}.Quantity";
    }
}
