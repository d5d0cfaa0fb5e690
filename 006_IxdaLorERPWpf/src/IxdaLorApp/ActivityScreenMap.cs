/*
 * Decides whether a named view may be shown under the current activity, and which view name to
 * open in its place. Allows looks the name up in a case-insensitive table that ties views to
 * capabilities, then asks Activity whether the current profile grants that capability. Resolve
 * swaps a view for its ship chandling counterpart when the profile's domain is ship chandling.
 * Both read Activity.Profile on each call and cache nothing, so their results follow
 * Activity.Reload.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using MediatR;
using Microsoft.Extensions.Configuration;
using IxdaLor.ERP.Core.Models.Activity;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Infrastructure;

namespace IxdaLor.ERP.Wpf.IxdaLorApp
{
    /// <summary>
    /// Maps each view to the capability it relies on, so the WPF front-end can
    /// keep out the views an activity does not use.
    /// </summary>
    public static class ActivityScreenMap
    {
        // Views not listed here stay reachable under every activity.
        private static readonly Dictionary<string, Capability> Screens = new Dictionary<string, Capability>(StringComparer.OrdinalIgnoreCase)
        {
            // Commissions
            { "MarketCommission", Capability.Commissions },
            { "MarketersCommissionIndex", Capability.Commissions },
            { "CustomerCommissionsIndex", Capability.Commissions },
            { "MarketersIndex", Capability.Commissions },
            { "MarketIndex", Capability.Commissions },

            // Alerts
            { "ExpirationAlertIndex", Capability.Alerts },

            // Supporting documents
            { "AutoDraftsIndex", Capability.SupportingDocuments },

            // Recovery
            { "RecoveredSalesIndex", Capability.Recovery },
            { "RecoveredPurchaseIndex", Capability.Recovery },
            { "RecoveredPurchaseForm", Capability.Recovery },

            // Inventory and its processing / near-finish screens
            { "ItemIndex", Capability.Inventory },
            { "InventoryDetailAccountingHistoriesIndex", Capability.Inventory },
            { "ItemGroupIndex", Capability.Inventory },
            { "ItemMovmentIndex", Capability.Inventory },
            { "ItemNearFinishIndex", Capability.Inventory },
            { "ItemDamageForm", Capability.Inventory },
            { "ItemDamageIndex", Capability.Inventory },
            { "InventoryMovmentForm", Capability.Inventory },
            { "InventoryMovmentIndex", Capability.Inventory },
            { "InventoryAdjustmentForm", Capability.Inventory },
            { "InventoryAdjustmentFormV2", Capability.Inventory },
            { "InventoryAdjustmentFormV3", Capability.Inventory },
            { "InventoryAdjustmentIndex", Capability.Inventory },
            { "NawaqisInventoryIndex", Capability.Inventory },
            { "ShortcomingIndex", Capability.Inventory },
            { "PrepareOrderIndex", Capability.Inventory },
            { "LockerIndex", Capability.Inventory },
            { "CurrentInventoriesPrice", Capability.Inventory },

            // Manufacturing
            { "ManufacturingProcessForm", Capability.Inventory },
            { "ManufacturingProcessIndex", Capability.Inventory },

            // Barcode / quick actions shortcut
            { "FastMenuIndex", Capability.Barcode },
        };

        // Under ship chandling these views are swapped for their ship chandling counterparts.
        private static readonly Dictionary<string, string> ShipChandlingReplacements =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "SalesInvoicesIndex", "ShipInvoiceWorkspace" },
            };

        /// <summary>
        /// A blank name, or a name missing from Screens, returns true, so only listed views can be
        /// hidden. For example, "itemindex" matches "ItemIndex" through the ignore-case comparer
        /// and is allowed only when the profile grants Inventory.
        /// </summary>
        public static bool Allows(string viewName)
        {
            Capability capability;
            if (string.IsNullOrWhiteSpace(viewName) || !Screens.TryGetValue(viewName, out capability))
            {
                return true;
            }

            // Activity.Allows checks the fallback Everything profile when no context can be
            // resolved.
            return Activity.Allows(capability);
        }

        /// <summary>
        /// Returns the name unchanged unless it is non-null, the domain is ship chandling and a
        /// replacement exists. For example, "salesinvoicesindex" becomes "ShipInvoiceWorkspace"
        /// under ship chandling and stays as given under any other domain. A null name returns
        /// null.
        /// </summary>
        public static string Resolve(string viewName)
        {
            string replacement;
            // The null check comes first because Dictionary.TryGetValue throws on a null key.
            return viewName != null
                && Activity.Profile.Domain == ActivityDomain.ShipChandling
                && ShipChandlingReplacements.TryGetValue(viewName, out replacement)
                    ? replacement
                    : viewName;
        }
    }
}
