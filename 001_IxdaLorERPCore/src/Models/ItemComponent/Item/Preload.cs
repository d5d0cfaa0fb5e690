/*
 * Bundles the data a new item form starts from: the last item number, measure unit and category
 * pairs, and a category model.
 */
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;

public class Preload
{
    public CategoryInItemPurchaseListModle categoryIn;
    public int LastItemNumber { get; set; }
    public List<KeyValuePair> MeagureUnits = new List<KeyValuePair>();
    public List<KeyValuePair> categories = new List<KeyValuePair>();

}
