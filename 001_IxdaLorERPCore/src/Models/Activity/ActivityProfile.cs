using System;
using System.Collections.Generic;
using System.Linq;
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Activity;

/// <summary>
/// A resolved capability set for one domain, built by <see cref="ActivityCatalog"/>.
/// </summary>
public sealed class ActivityProfile
{
    /// <summary>
    /// Copied into a fresh set, so changing the caller's sequence afterwards does not change the
    /// profile.
    /// </summary>
    private readonly IReadOnlySet<Capability> _capabilities;

    public ActivityProfile(ActivityDomain domain, IEnumerable<Capability> capabilities,
        SalePricingBase pricingBase = SalePricingBase.Piece)
    {
        Domain = domain;
        PricingBase = pricingBase;
        // A null capability list gives a profile that allows only Universal.
        _capabilities = new HashSet<Capability>(capabilities ?? Enumerable.Empty<Capability>());
    }

    public ActivityDomain Domain { get; }

    /// <summary>
    /// Pharmacy sells by the unit; every other domain reads the piece price.
    /// </summary>
    public SalePricingBase PricingBase { get; }

    /// <summary>
    /// Universal is allowed for every profile even though it is never stored in the set.
    /// </summary>
    public bool Allows(Capability capability) => capability == Capability.Universal || _capabilities.Contains(capability);

    /// <summary>
    /// Null or empty input returns true, since All over nothing is true.
    /// </summary>
    public bool AllowsAll(params Capability[] capabilities)
        => capabilities is null || capabilities.All(Allows);

    /// <summary>
    /// Null or empty input also returns true, unlike a bare Any, so "no requirement" never blocks.
    /// </summary>
    public bool AllowsAny(params Capability[] capabilities)
        => capabilities is null || capabilities.Length == 0 || capabilities.Any(Allows);
}
