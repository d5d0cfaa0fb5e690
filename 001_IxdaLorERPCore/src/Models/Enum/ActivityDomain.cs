namespace IxdaLor.ERP.Core.Models.Enum;

/// <summary>
/// Business activity domain configured in Settings. Drives which UI capabilities are
/// available (inventory / batch-expiry / barcode / packaging / POS / sales pricing / …).
/// Stored as an integer; default <see cref="General"/>.
/// </summary>
public enum ActivityDomain
{
    [Title("ActivityDomainGeneral")]
    General = 0,

    [Title("ActivityDomainPharmacy")]
    Pharmacy = 1,

    [Title("ActivityDomainCleaning")]
    Cleaning = 2,

    [Title("ActivityDomainFoodstuff")]
    Foodstuff = 3,

    /// <summary>
    /// ShipChandling is 5, so 4 is unassigned. Stored integers must keep these numbers fixed.
    /// </summary>
    [Title("ActivityDomainShipChandling")]
    ShipChandling = 5,
    [Title("Everything")] Everything,
    [Title("Showroom")] Showroom,
    [Title("Mazaden")] Mazaden,
    [Title("ClinicManagement")] ClinicManagement,
    [Title("DXBAirport")] DXBAirport,
}
