using System;
using System.Collections.Generic;
using System.Linq;
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Activity;

/// <summary>
/// The single place a domain's allow-list is written down, held as data rather than asserted in
/// every view model. This file is the readable definition of the matrix.
/// </summary>
public static class ActivityCatalog
{
    /// <summary>
    /// Universal is left out because Allows already grants it unconditionally.
    /// </summary>
    private static readonly Capability[] AllCapabilities = System.Enum.GetValues<Capability>()
        .Where(c => c != Capability.Universal).ToArray();

    /// <summary>
    /// Capabilities each domain is closed to. A domain without a row is allowed everything.
    /// </summary>
    private static readonly Dictionary<ActivityDomain, Capability[]> ClosedCapabilities = new()
    {
        [ActivityDomain.Pharmacy] = new[]
        {
            Capability.Commissions, Capability.ForeignCurrencyBilling, Capability.ShipDocuments
        },

        [ActivityDomain.Cleaning] = new[]
        {
            Capability.BatchExpiry, Capability.RetailPos,
            Capability.ForeignCurrencyBilling, Capability.ShipDocuments
        },

        [ActivityDomain.ShipChandling] = new[] { Capability.RetailPos }
    };

    /// <summary>
    /// Where a domain's sale is priced. A domain without a row reads the piece price.
    /// </summary>
    private static readonly Dictionary<ActivityDomain, SalePricingBase> PricingBases = new()
    {
        [ActivityDomain.Pharmacy] = SalePricingBase.Unit
    };

    /// <summary>
    /// Every ActivityDomain value gets a profile once, when the class is first used, so For never
    /// builds at call time.
    /// </summary>
    private static readonly Dictionary<ActivityDomain, ActivityProfile> Profiles =
        System.Enum.GetValues<ActivityDomain>().ToDictionary(d => d, Build);

    /// <summary>
    /// The legacy shipping value resolves to ship chandling; a domain without a profile falls back to General.
    /// </summary>
    public static ActivityProfile For(ActivityDomain domain)
    {
        // Stored value 4 is mapped to ShipChandling before lookup, so old data gets that domain's
        // profile.
        if (domain == (ActivityDomain)LegacyShippingValue) domain = ActivityDomain.ShipChandling;
        // Falls back to General for any value with no profile, such as an int cast outside the
        // enum.
        return Profiles.TryGetValue(domain, out var profile) ? profile : Profiles[ActivityDomain.General];
    }

    /// <summary>
    /// Compared as a cast int, so it still matches when no enum member carries that name.
    /// </summary>
    private const int LegacyShippingValue = 4;

    private static ActivityProfile Build(ActivityDomain domain)
    {
        // No closed row means the domain gets every capability but Universal.
        var closed = ClosedCapabilities.TryGetValue(domain, out var list) ? list : Array.Empty<Capability>();
        var pricing = PricingBases.TryGetValue(domain, out var basis) ? basis : SalePricingBase.Piece;
        // A profile is everything minus its closed list; for Cleaning, BatchExpiry, RetailPos,
        // ForeignCurrencyBilling and ShipDocuments are left out.
        return new ActivityProfile(domain, AllCapabilities.Except(closed), pricing);
    }
}
