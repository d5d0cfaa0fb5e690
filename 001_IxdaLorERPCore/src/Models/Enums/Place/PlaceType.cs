/*
 * Place kinds numbered from Country = 1, so City, Location and Street take 2, 3 and 4.
 */
namespace IxdaLor.ERP.Core.Models.Enums.Place
{
    public enum PlaceType
    {
        Country = 1,

        City,

        Location,

        Street
    }
}
