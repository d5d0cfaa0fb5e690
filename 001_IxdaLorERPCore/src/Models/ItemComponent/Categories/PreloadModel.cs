using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;
using System.Text.Json.Serialization;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Categories
{
    /// <summary>
    /// Inherits a category's fields and also holds the full tree plus a list for each level. These
    /// are all public fields, so System.Text.Json skips them by default.
    /// </summary>
    public class PreloadModel: OutputModel
    {
        public OutputModel Categores = new OutputModel();
        public List<OutputModel> FirstCategores = new List<OutputModel>();
        public List<OutputModel> ScondCategores = new List<OutputModel>();
        public List<OutputModel> ThirdCategores = new List<OutputModel>();
        /// <summary>
        /// The first-level categories as pairs (FirstCategores holds the same); kept out of JSON, where
        /// its name would clash with the inherited Categories.
        /// </summary>
        [JsonIgnore]
        public List<KeyValuePair> categories = new List<KeyValuePair>();
        public List<KeyValuePair> Secondcategories = new List<KeyValuePair>();
    }
}
