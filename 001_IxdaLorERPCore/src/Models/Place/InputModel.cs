/*
 * Holds country, city, location and street ids with their names and a PlaceType. Country and
 * street names are required, while city and location names are optional.
 */
using IxdaLor.ERP.Core.Models.Enums.Place;

namespace IxdaLor.ERP.Core.Models.Place
{
    public class InputModel
    {
        public Guid CountryId { get; set; }
        public Guid CityId { get; set; }
        public Guid LocationId { get; set; }
        public Guid StreetId { get; set; }

        public string CountryName { get; set; } = null!;
        public string? CityName { get; set; }
        public string? LocationyName { get; set; }
        public string StreetName { get; set; } = null!;

        public PlaceType PlaceType { get; set; }
    }
}
