/*
 * Groups one item pair with its color and size rows and the lists of colors and sizes; unlike the
 * row list, Colors and Sizes start null.
 */
using IxdaLor.ERP.Core.Models.Enum.Clothes;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Products;

public class ProductInfoModel
{
    public KeyValuePair Item { get; set; }
    public List<MeasureUnitWQuntityModelCostom> ItemWithColorSize { get; set; } = new List<MeasureUnitWQuntityModelCostom>();
    public List<ItemColor> Colors { get; set; }
    public List<ItemSize> Sizes { get; set; }
}
