/*
 * Flattens a place hierarchy into grid rows for four levels: country, city, location and street.
 * Each level reads the same Place OutputModel and walks up its Place and Parent links to fill in
 * the names and ids of its ancestors, so a street reaches its country through Place.Parent.Parent.
 * The sequence overloads are lazy Select projections over the single-item mappers.
 */
using IxdaLor.ERP.Core.Models.Place;
using IxdaLor.ERP.Wpf.ViewModel.Place.GridRow;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLor.ERP.Wpf.Extentions.Place
{
    public static class PlaceExtentions
    {
        public static CountryGridRow ToCountryGridRow(this OutputModel model)
        {
            return new ()
            {
                Id = model.Id,
                Name = model.Name,
            }; 
        }

        public static IEnumerable<CountryGridRow> ToCountryGridRows(this IEnumerable<OutputModel> items) => 
         items.Select(p =>p.ToCountryGridRow());



        /// <summary>
        /// Expects model.Place to be the country; if Place is null, building the row throws a
        /// NullReferenceException.
        /// </summary>
        public static CityGridRow ToCityGridRow(this OutputModel model)
        {
            return new()
            {
                Id = model.Id,
                Name = model.Name,
                CountryName = model.Place.Name,
                CountryId = model.Place.Id, 
            };
        }

        /// <summary>
        /// Shares its name with the single-item method, and overload resolution picks this one for
        /// sequences.
        /// </summary>
        public static IEnumerable<CityGridRow> ToCityGridRow(this IEnumerable<OutputModel> items) =>
         items.Select(p => p.ToCityGridRow());




        /// <summary>
        /// For a location, Place is its city and Place.Parent its country, so both links must be
        /// non-null.
        /// </summary>
        public static LocationGridRow ToLocationGridRow(this OutputModel model)
        {
            return new()
            {
                Id = model.Id,
                Name = model.Name,
                CityName = model.Place.Name,
                CityId = model.Place.Id,
                CountryName = model.Place.Parent.Name,
                CountryId = model.Place.Parent.Id,
            };
        }

        public static IEnumerable<LocationGridRow> ToLocationGridRow(this IEnumerable<OutputModel> items) =>
         items.Select(p => p.ToLocationGridRow());


        /// <summary>
        /// For a street, Place is the location, Place.Parent the city and Place.Parent.Parent the
        /// country; a null anywhere in that chain throws.
        /// </summary>
        public static StreetGridRow ToStreetGridRow(this OutputModel model)
        {
            return new()
            {
                Id = model.Id,
                Name = model.Name,
                LocationName = model.Place.Name,
                LocationId = model.Place.Id,
                CountryName = model.Place.Parent.Parent.Name,
                CountryId = model.Place.Parent.Parent.Id,
                CityName = model.Place.Parent.Name,
                CityId = model.Place.Parent.Id
            };
        }

        public static IEnumerable<StreetGridRow> ToStreetGridRow(this IEnumerable<OutputModel> items) =>
         items.Select(p => p.ToStreetGridRow());
    }
}
