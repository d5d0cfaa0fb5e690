/*
 * Checks that ActivityCatalog.For returns a profile per ActivityDomain that allows only its listed
 * capabilities and sets its sale pricing base. It also checks that a legacy numeric value and an
 * unknown value still resolve to a profile.
 */
using IxdaLor.ERP.Core.Models.Activity;
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Tests.Core;

public class ActivityCatalogTests
{
    [Fact]
    public void Each_domain_is_closed_only_to_its_listed_capabilities()
    {
        var general = ActivityCatalog.For(ActivityDomain.General);
        var pharmacy = ActivityCatalog.For(ActivityDomain.Pharmacy);
        var cleaning = ActivityCatalog.For(ActivityDomain.Cleaning);

        // General is the open profile, allowing every Capability value.
        Assert.True(general.AllowsAll(Enum.GetValues<Capability>()));
        Assert.False(pharmacy.Allows(Capability.Commissions));
        Assert.True(pharmacy.Allows(Capability.BatchExpiry));
        Assert.Equal(SalePricingBase.Unit, pharmacy.PricingBase);
        // AllowsAny is false only when none of the given capabilities are allowed.
        Assert.False(cleaning.AllowsAny(Capability.BatchExpiry, Capability.RetailPos));
        Assert.True(cleaning.Allows(Capability.Universal));
        Assert.Equal(SalePricingBase.Piece, cleaning.PricingBase);
    }

    [Fact]
    public void Legacy_shipping_value_and_unknown_values_resolve_to_a_profile()
    {
        // The raw value 4 resolves to the ship chandling profile, which does not allow RetailPos.
        Assert.Equal(ActivityDomain.ShipChandling, ActivityCatalog.For((ActivityDomain)4).Domain);
        Assert.False(ActivityCatalog.For((ActivityDomain)4).Allows(Capability.RetailPos));
        // An undefined value such as 99 falls back to General instead of failing.
        Assert.Equal(ActivityDomain.General, ActivityCatalog.For((ActivityDomain)99).Domain);
    }
}
