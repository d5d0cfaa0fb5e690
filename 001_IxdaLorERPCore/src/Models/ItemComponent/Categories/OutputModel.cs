/*
 * Category tree node whose children sit in Categories, an empty HashSet by default that compares
 * nodes by reference. The Parent entity is excluded from JSON output.
 */
using System.Text.Json.Serialization;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Categories
{
    public class OutputModel
    {

        public Guid Id { get; set; }
        public Guid? ParentId { get; set; }
        public string Name { get; set; }
        [JsonIgnore]
        public Category? Parent { get; set; }
        public ICollection<OutputModel> Categories { get; set; } = new HashSet<OutputModel>();
    }
}
