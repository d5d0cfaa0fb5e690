/*
 * Adds an id, a name and an optional parent id to InputModel, and attaches the Place entity, which
 * JsonIgnore keeps out of JSON output.
 */
using IxdaLor.ERP.Core.Entities.Places;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Core.Models.Place
{
    public class OutputModel : InputModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = null!;
        public Guid? ParentPlaceId { get; set; }
        [JsonIgnore]
        public Entities.Places.Place Place { get; set; } = null!;
    }
}
