/*
 * Looks up items for the first-purchase form by id, barcode or search text through the
 * FirstPurchaseInvoices service, and loads the results into the view model's item and measure-unit
 * state. Each lookup opens a service scope with InitializeAsync, awaits one call and checks the
 * Response before using its Model. A single match is selected at once: the measure-unit list is
 * filled, a default unit is picked, and IsTwoMeasureUnit and the tab order are set. When a barcode
 * matches several rows, they are kept in ItemRows and a picker view is opened. SetSelectedItem
 * later resolves the picked key against those same ItemRows.
 */
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Models.ItemComponent.Products;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Runtime.CompilerServices;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos
{
    public partial class FirstFormViewModel : NotifyPropertyChanged
    {

        /// <summary>
        /// Loads the rows for ItemId and always treats the first row as the selection. It does not
        /// branch on the row count: ItemSelectedRows receives the whole list.
        /// </summary>
        public async Task<bool> GetProductByIdAsync(bool notSetNewPrice)
        {
            // Stored before the GenerateBarcode early return, so the caller's choice is recorded
            // even when the lookup is skipped.
            NotSetNewPrice = notSetNewPrice;
             // A true GenerateBarcode skips exactly one lookup: the flag is reset and the call
             // reports success without querying, so the next call queries normally.
             if (GenerateBarcode == true)
            {
                GenerateBarcode = false;
                return true;
            }
            try
            {
                // Cleared before querying, so rows from an earlier multi-match never survive a new
                // lookup. If the lookup then fails, ItemRows stays empty.
                ItemRows.Clear();
                Response<IEnumerable<MeasureUnitWQuntityModelCostom>> response;
                using (var app = await _services.InitializeAsync(false))
                {

                    response = await app.FirstPurchaseInvoices.GetProductByIdAsync(ItemId);
                }
                if (!response.IsValid)
                {
                    return false;
                }
                // An invalid or empty result returns false before any assignment, so CurrentItem
                // and the current selection keep their previous values.
                if (response.Model.Count() < 1)
                {
                    return false;
                }
           
              var  itemMeasureUnits =  response.Model;
                // Only Item.Value, the display part of the first row's pair, is kept in
                // CurrentItem.
                CurrentItem = response.Model.FirstOrDefault().Item.Value;
                ItemSelectedRows  = itemMeasureUnits.ToList();
                var itemMeasureUnit = response.Model.FirstOrDefault();
                ItemSelectedRow = itemMeasureUnit;
                MeasureUnitRows.Replace(itemMeasureUnit.ItemMeasureUnit.Select(i => i.MeasureUnit));
                // With several units, the default is the first unit whose Quantity exceeds 1. For
                // example, piece (1) and box (12) selects box. If no unit has Quantity above 1,
                // the selected unit becomes null.
                if (MeasureUnitRows.Count > 1)
                {
                    MeasureUnitSelectedRow = itemMeasureUnit.ItemMeasureUnit.Where(i => i.Quantity > 1)
                        .Select(i => i.MeasureUnit).FirstOrDefault();
                    IsTwoMeasureUnit = true;
                    OrderTabIndex(true);

                }
                else
                {
                    // Covers the case of one unit: that unit is selected and the single-unit tab
                    // order is applied.
                    MeasureUnitSelectedRow = itemMeasureUnit.ItemMeasureUnit.FirstOrDefault().MeasureUnit;
                    IsTwoMeasureUnit = false;
                    OrderTabIndex(false);
                }

                return true;
             }
            catch (Exception ex)
            {
                // Any exception is logged with ItemBarcode as context, and the lookup reports
                // false.
                _services.LogError("PurchaseInvoice / FormViewModel / GetItemByBarCodeAsync ", ItemBarcode, ex);
                return false;
            }
        }

        //GetProductByBarCodeAsync
        public async Task<bool> GetProductByBarCodeAsync(bool notSetNewPrice)
        {
            // Uses ItemBarcode and branches on the number of rows returned: none gives false, one
            // is selected directly, several open the colour and size picker.
            NotSetNewPrice = notSetNewPrice;
            if (GenerateBarcode == true)
            {
                GenerateBarcode = false;
                return true;
            }
            try
            {
                ItemRows.Clear();

                Response<IEnumerable<MeasureUnitWQuntityModelCostom>> response;
                using (var app = await _services.InitializeAsync(false))
                {
                    response = await app.FirstPurchaseInvoices.GetProductByBarCodeAsync(ItemBarcode);
                }
                if (!response.IsValid)
                {
                    return false;
                }
                if (response.Model.Count() < 1)
                {
                    return false;
                }

                // One row follows the same selection steps as the id lookup, but leaves
                // ItemSelectedRows unchanged.
                if (response.Model.Count() == 1)
                {
                    var itemMeasureUnit = response.Model.FirstOrDefault();
                    CurrentItem = response.Model.FirstOrDefault().Item.Value;
                    ItemSelectedRow = itemMeasureUnit;

                    MeasureUnitRows.Replace(itemMeasureUnit.ItemMeasureUnit.Select(i => i.MeasureUnit));
                    if (MeasureUnitRows.Count > 1)
                    {
                        MeasureUnitSelectedRow = itemMeasureUnit.ItemMeasureUnit.Where(i => i.Quantity > 1)
                            .Select(i => i.MeasureUnit).FirstOrDefault();
                        IsTwoMeasureUnit = true;
                        OrderTabIndex(true);

                    }
                    else
                    {
                        MeasureUnitSelectedRow = itemMeasureUnit.ItemMeasureUnit.FirstOrDefault().MeasureUnit;
                        IsTwoMeasureUnit = false;
                        OrderTabIndex(false);
                    }

                    return true;
                }
                if (response.Model.Count() > 1)
                {
                    // The rows are kept in ItemRows so a later SetSelectedItem call can find the
                    // picked row by key.
                    ItemRows.Replace(response.Model);
                    // Colors and Sizes are the distinct values across the rows, taken from the
                    // GroupBy keys. For example, rows red/M, red/L and blue/M give Colors [red,
                    // blue] and Sizes [M, L]. Item copies the key and value of the first row.
                    ProductInfoModel productInfoModel = new ProductInfoModel()
                    {
                        Item = new IxdaLor.ERP.Core.Shared.KeyValuePair()
                        {
                            Key = response.Model.First().Item.Key,
                            Value = response.Model.First().Item.Value
                        },

                        ItemWithColorSize = response.Model.ToList(),
                        Colors = response.Model.GroupBy(c => c.ItemColor).Select(c => c.Key).ToList(),
                        Sizes = response.Model.GroupBy(c => c.ItemSize).Select(c => c.Key).ToList()
                    };
                    // The view is opened with this view model as the first argument. The method
                    // returns true once the picker is shown, not once a choice has been made.
                    OpenProductColorSizeView(this, productInfoModel);
                    return true;
                }

                return true;
            }
            catch (Exception ex)
            {

                _services.LogError("PurchaseInvoice / FormViewModel / GetItemByBarCodeAsync ", ItemBarcode, ex);
                return false;
            }
        }




        /// <summary>
        /// Same flow as GetProductByBarCodeAsync, but calls GetItemsByBarCodeAsync. On several
        /// matches it opens a list of items sharing the barcode instead of a colour and size
        /// picker.
        /// </summary>
        public async Task<bool> GetItemByBarCodeAsync(bool notSetNewPrice)
        {
            NotSetNewPrice = notSetNewPrice;
            if (GenerateBarcode == true)
			{
                GenerateBarcode = false;
				return true;
			}
            try
            {
                ItemRows.Clear();
                
                Response<IEnumerable<MeasureUnitWQuntityModelCostom>> response;
                using (var app = await _services.InitializeAsync(false))
                {
                    // The service scope is disposed as soon as this call finishes. All checks and
                    // state changes below run after disposal.
                    response = await app.FirstPurchaseInvoices.GetItemsByBarCodeAsync(ItemBarcode);
                }
                                              

                if (!response.IsValid)
                {
                    return false;
                }
                if (response.Model.Count() < 1)
                {
                    return false;
                }

                if (response.Model.Count() == 1)
                {
                    var itemMeasureUnit = response.Model.FirstOrDefault();
                    CurrentItem = response.Model.FirstOrDefault().Item.Value;
                    ItemSelectedRow = itemMeasureUnit;
               
                    MeasureUnitRows.Replace(itemMeasureUnit.ItemMeasureUnit.Select(i => i.MeasureUnit));
                    if (MeasureUnitRows.Count > 1)
                    {
                        MeasureUnitSelectedRow = itemMeasureUnit.ItemMeasureUnit.Where(i => i.Quantity > 1)
                            .Select(i => i.MeasureUnit).FirstOrDefault();
                        IsTwoMeasureUnit = true;
                        OrderTabIndex(true);

                    }
                    else
                    {
                        MeasureUnitSelectedRow = itemMeasureUnit.ItemMeasureUnit.FirstOrDefault().MeasureUnit;
                        IsTwoMeasureUnit = false;
                        OrderTabIndex(false);
                    }

                    return true;
                }
                if (response.Model.Count() > 1)
                {
                   

                    ItemRows.Replace(response.Model);
                    // The rows are converted to key-value pairs for the view. Their keys must
                    // match Item.Key in ItemRows so that SetSelectedItem can find the chosen row.
                    OpenItemsSameBarcodeView(this, response.Model.ConverMeasureUnitWQuntityModelCostomToKeyValuePair());

                    return true;
                }

                return true;
            }
            catch (Exception ex)
            {

                _services.LogError("PurchaseInvoice / FormViewModel / GetItemByBarCodeAsync ", ItemBarcode, ex);
                return false;
            }
        }

        /// <summary>
        /// Completes a choice made in a picker. Precondition: ItemRows already holds a row whose
        /// Item.Key equals item.Key. It applies the same default-unit rules as the lookups but
        /// leaves CurrentItem unchanged.
        /// </summary>
        public void SetSelectedItem(IxdaLor.ERP.Core.Shared.KeyValuePair item)
        {
            // If several rows share the key, the first one in ItemRows wins.
            ItemSelectedRow = ItemRows.Where(i => i.Item.Key == item.Key).FirstOrDefault();
            MeasureUnitRows.Replace(ItemSelectedRow.ItemMeasureUnit.Select(i => i.MeasureUnit));
            if (MeasureUnitRows.Count > 1)
            {
                MeasureUnitSelectedRow = ItemSelectedRow.ItemMeasureUnit.Where(i => i.Quantity > 1)
                    .Select(i => i.MeasureUnit).FirstOrDefault();
                IsTwoMeasureUnit = true;
                OrderTabIndex(true);

            }
            else
            {
				MeasureUnitSelectedRow = ItemSelectedRow.ItemMeasureUnit.FirstOrDefault().MeasureUnit;
				IsTwoMeasureUnit = false;
                OrderTabIndex(false);
			}
        }

        /// <summary>
        /// Fills ItemRows from ItemSeacrchValue for the search drop-down. Unlike the lookups, a
        /// failed response is shown to the user through DisplayMessage.
        /// </summary>
        public async Task<bool> FilterItemAsync()
        {
            try
            {
                // Measure units are cleared first, so no unit list from a previous selection is
                // shown while a new search is pending.
                MeasureUnitRows.Clear();
                using (var app = await _services.InitializeAsync(false))
                {
                    var response = await app.FirstPurchaseInvoices.FilterItemMAsync(ItemSeacrchValue);
                    if (!response.IsValid)
                    {
                        _services.DisplayMessage(response);
                        return false;
                    }

                    // Unlike the other lookups, the rows are replaced while the service scope is
                    // still open.
                    ItemRows.Replace(response.Model);
                    // The drop-down opens only when the search returned at least one row, and
                    // closes on an empty result.
                    if (this.ItemRows.Count > 0)
                    {
                        this.IsDropDown = true;
                    }
                    else
                    {
                        this.IsDropDown = false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with a null context value, and the method returns false.
                _services.LogError("PurchaseInvoice / FilterItemAsync ", null, ex);
                return false;
            }

        }

    }
}
