/*
 * Extends the item output model with the lists and pairs an item screen works with: measure unit
 * choices, the item's own measure unit rows, categories, three category selections, a locker and
 * an OrigenNumber pair.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemComponent;
public class ExtendOutputModel : IxdaLor.ERP.Core.Models.ItemComponent.Item.OutputModel
{
    public List<KeyValuePair> FirstMeasureUnits { get; set; } = new List<KeyValuePair>();
    public List<KeyValuePair> SecondMeasureUnits { get; set; } = new List<KeyValuePair>();
    /// <summary>
    /// Unlike the three category pairs, Locker and OrigenNumber have no initializer and stay null
    /// until assigned.
    /// </summary>
    public KeyValuePair Locker { get; set; }
    public List<IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.OutputModel> ItemMeasureUnits { get; set; } = new List<IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit.OutputModel>();
    public List<IxdaLor.ERP.Core.Models.ItemComponent.Categories.OutputModel> Categories { get; set; } = new List<IxdaLor.ERP.Core.Models.ItemComponent.Categories.OutputModel>();
    public KeyValuePair FirstCategorys { get; set; } = new KeyValuePair();
    public KeyValuePair SecondCategorys { get; set; } = new KeyValuePair();
    public KeyValuePair ThirdCategorys { get; set; } = new KeyValuePair();

    public KeyValuePair OrigenNumber { get; set; }

}
