/*
 * Fills MeasureUnitRows with the selected item's measure units, picks a default unit, and sets
 * IsTwoMeasureUnit and tab order by whether the item has more than one unit. It awaits only a
 * completed task, so it runs synchronously.
 */
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;

public partial class FormViewModel : NotifyPropertyChanged
{
    private async Task LoadSelectedItemMeasureUnitsAsync()
    {
        // With no selected item, the method returns and leaves MeasureUnitRows unchanged.
        if (ItemSelectedRow == null)
        {
            return;
        }

        // Matches by Item.Key and takes the first row in ItemRows with that key; if none matches,
        // itemRow is null, so measureUnits is null.
        MeasureUnitWQuntityModelCostom itemRow = ItemRows.Where((MeasureUnitWQuntityModelCostom i) => i.Item.Key == ItemSelectedRow.Item.Key).FirstOrDefault();
        List<MeasureUnitModel> measureUnits = itemRow?.ItemMeasureUnit.Select((ItemMeasureUnitCostom x) => x.MeasureUnit).ToList();
        if (measureUnits == null)
        {
            return;
        }

        MeasureUnitRows.Replace(measureUnits);
        if (itemRow.ItemMeasureUnit.Count > 1)
        {
            // Picks the first unit whose Quantity is above 1, else the first unit. For example,
            // units of 1 piece and 12 pieces select the 12 unit.
            MeasureUnitSelectedRow = (itemRow.ItemMeasureUnit.Where((ItemMeasureUnitCostom i) => i.Quantity > 1).FirstOrDefault() ?? itemRow.ItemMeasureUnit.FirstOrDefault()).MeasureUnit;
            IsTwoMeasureUnit = true;
            // OrderTabIndex gets the same flag that IsTwoMeasureUnit holds.
            OrderTabIndex(true);
        }
        else
        {
            // The item's first unit becomes the selection.
            MeasureUnitSelectedRow = itemRow.ItemMeasureUnit.FirstOrDefault().MeasureUnit;
            IsTwoMeasureUnit = false;
            OrderTabIndex(false);
        }

        await Task.CompletedTask;
    }
}
