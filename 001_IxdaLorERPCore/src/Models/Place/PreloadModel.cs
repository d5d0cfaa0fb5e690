/*
 * Bundles countries, cities, locations and streets as OutputModel lists, plus parent country,
 * location and place key-value lists, with every list starting empty.
 */
using IxdaLor.ERP.Core.Entities.Places;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.Place
{
    public class PreloadModel
    {
        public List<OutputModel> Countrys { get; set; } = [];
        public List<OutputModel> Citys { get; set; } = [];
        public List<OutputModel> Location { get; set; } = [];
        public List<OutputModel> Street { get; set; } = [];

        public List<KeyValuePair> ParentCountry { get; set; } = [];
        public List<KeyValuePair> ParentLocation { get; set; } = [];
        public List<KeyValuePair> ParentPlace { get; set; } = [];
    }
}
