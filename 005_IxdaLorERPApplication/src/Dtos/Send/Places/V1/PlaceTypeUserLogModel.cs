/*
 * Maps a place type name to an Arabic audit label by exact, case-sensitive match; anything else,
 * including null, gets the "Country" label.
 */
namespace IxdaLor.ERP.Application.Dtos.Send.Places.V1
{
    //  PlaceType is string ("Country" / "City")
    internal static class PlaceTypeUserLogModel
    {
        public static string Resolve(string placeType) => placeType switch
        {
            "Country" => "بلد",
            "City" => "مدينة",
            "Location" => "منطقة",
            "Street" => "شارع",
            _ => "بلد",
        };
    }
}
