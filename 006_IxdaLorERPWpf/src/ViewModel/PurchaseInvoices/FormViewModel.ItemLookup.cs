/*
 * Looks up items for the purchase invoice form by barcode or by name through a service scope
 * opened with _erpServices.InitializeAsync, and loads the chosen item and its measure units into
 * the form's bound collections. A lookup that ends in one match sets ItemSelectedRow, refills
 * MeasureUnitRows and picks a default unit, then sets IsTwoMeasureUnit and calls OrderTabIndex to
 * match the unit count. When several items match, ItemRows is filled and a view listing them is
 * opened, and SetSelectedItem later picks a row from ItemRows by key. The filter methods feed the
 * drop-down as the user types, and they share _filterItemCancellationTokenSource with the barcode
 * lookup, so each call cancels and replaces the previous source.
 */
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using System.Collections.ObjectModel;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Wpf.IxdaLorApp;

using System.Threading;
using System.Windows;
using IxdaLor.ERP.Core.Shared;
using Microsoft.Extensions.DependencyInjection;
using Application = System.Windows.Application;
using IxdaLor.ERP.Wpf.Extentions;
using MediatR;
using System.Windows.Controls;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using System.Windows.Threading;
using IxdaLor.ERP.Core.Extensions;



namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices
{
    public partial class FormViewModel
    {
        /// <summary>
        /// Returns true when the barcode was handled and false on an invalid response, no match or
        /// a logged exception. A pending GenerateBarcode request is consumed here instead of
        /// running a lookup.
        /// </summary>
        public async Task<bool> GetItemByBarCodeAsync(bool notSetNewPrice)
        {
            // Stored before any early return, so the flag holds even when no lookup runs.
            NotSetNewPrice = notSetNewPrice;
            if (GenerateBarcode)
            {
                // GenerateBarcode is a one-shot flag: clearing it lets the next call do a real
                // lookup.
                GenerateBarcode = false;
                return true;
            }
            try
            {
                // Cancelling here signals the token that FilterItemAsync passed to its service
                // call, so an older drop-down search ends with OperationCanceledException.
                _filterItemCancellationTokenSource?.Cancel();
                _filterItemCancellationTokenSource?.Dispose();
                _filterItemCancellationTokenSource = new CancellationTokenSource();

                Core.Shared.Response<IEnumerable<MeasureUnitWQuntityModelCostom>> response;
                // The service scope is disposed as soon as the response arrives; everything after
                // it works only on the returned models.
                using (var app = await _erpServices.InitializeAsync())
                {
                    response = await app.PurchaseInvoice.GetItemsByBarCodeAsync(ItemBarcode);
                }
                if (!response.IsValid) { return false; }
                if (response.Model.Count() < 1) { return false; }
                // A single match is selected in place, in the same steps as SelectItemRow.
                if (response.Model.Count() == 1)
                {
                    var _itemResPonse =response.Model!= null? response.Model.FirstOrDefault():new MeasureUnitWQuntityModelCostom();
                    this.CurrentItem = response.Model!=null? response.Model.FirstOrDefault()!.Item!.Value : "";
                    // The match is added only if absent, so ItemRows does not gain a duplicate and
                    // ItemSelectedRow points at a row in the list.
                    if (!ItemRows.Contains(_itemResPonse))
                    {
                        ItemRows.Add(_itemResPonse);
                    }


                    this.ItemSelectedRow = _itemResPonse;
                    // MeasureUnitRows is rebuilt from this item's units before its count decides
                    // between the one-unit and multi-unit layouts.
                    MeasureUnitRows.Replace(_itemResPonse.ItemMeasureUnit.Select(i => i.MeasureUnit));


                    if (MeasureUnitRows.Count > 1)
                    {
                        // With several units, the default is the first whose Quantity exceeds 1;
                        // for units with Quantity 1 and 12 the one with 12 is chosen, and if none
                        // exceeds 1 the selection becomes null.
                        MeasureUnitSelectedRow = _itemResPonse.ItemMeasureUnit.Where(i => i.Quantity > 1).Select(i => i.MeasureUnit).FirstOrDefault();
                        IsTwoMeasureUnit = true;
                        OrderTabIndex(true);
                    }
                    else
                    {

                        // With one unit, that unit is selected directly.
                        MeasureUnitSelectedRow = _itemResPonse.ItemMeasureUnit.FirstOrDefault().MeasureUnit;
                        IsTwoMeasureUnit = false;
                        OrderTabIndex(false);
                    }
                    return true;
                }
                else if (response.Model.Count() > 1)
                {
                    ItemSearch.Invalidate();
                    ItemRows.Replace(response.Model);
                    // All matching items are converted to key/value pairs for the view that lets
                    // the user choose among items sharing the barcode.
                    OpenItemsSameBarcodeView(this, ItemsSameBarcodeExtention.ConverMeasureUnitWQuntityModelCostomToKeyValuePair(response.Model));

                    return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                // The barcode is logged with the exception as context for the failed lookup.
                _erpServices.LogError("PurchaseInvoice / FormViewModel / GetItemByBarCodeAsync ", ItemBarcode, ex);
                return false;
            }
        }
        /// <summary>
        /// Resolves ItemSeacrchValue by name. A blank value returns false without calling the
        /// service; one match is selected; among several, an exact name match is selected,
        /// otherwise the list view opens.
        /// </summary>
        public async Task<bool> GetItemByNameAsync(bool notSetNewPrice)
        {
            NotSetNewPrice= notSetNewPrice;
            try
            {
                // The value is copied into a local that is used later for the exact-name
                // comparison.
                string serchValue = ItemSeacrchValue;
                if(string.IsNullOrWhiteSpace(serchValue))
                {
                    return false;
                }
                Core.Shared.Response<ICollection<Core.Models.ItemComponent.Item.MeasureUnitWQuntityModelCostom>> response;
                using (var app = await _erpServices.InitializeAsync())
                {
                    response = await app.PurchaseInvoice.GetItemByNameAsync(ItemSeacrchValue.Trim());

                    if(!response.IsValid)
                    {
                        // An invalid response is shown to the user before returning false.
                        _erpServices.DisplayMessage(response);
                        return false;
                    }

                 

                    if (!response.IsValid) { return false; }

                    if (response.Model.Count() < 1) { return false; }
                    if (response.Model.Count() == 1)
                    {
                        SelectItemRow(response.Model.First());
                        return true;

                    }
                    if (response.Model.Count() > 1)
                    {
                        // Both sides are trimmed and compared ignoring case, so a search for "
                        // milk " selects an item named "Milk" over "Milk 1L".
                        var item = response.Model.FirstOrDefault(m =>string.Equals(m.Item.Value?.Trim(), serchValue.Trim(), System.StringComparison.OrdinalIgnoreCase));
                        if(item!=null)
                        {
                            SelectItemRow(item);
                            return true;
                        }
                        // Without an exact name match, every candidate is listed and the user
                        // chooses.
                        ItemRows.Replace(response.Model);
                        OpenItemsSameBarcodeView(this, ItemsSameBarcodeExtention.ConverMeasureUnitWQuntityModelCostomToKeyValuePair(response.Model));

                        return true;

                    }
                    return true;
                }
             
            }
            catch (Exception ex)
            {
                _erpServices.LogError("PurchaseInvoice / FilterItemAsync ", null, ex);
                return false;
            }
        }
        /// <summary>
        /// Selects one item row: sets CurrentItem from Item.Value, adds the row if it is missing,
        /// and picks the default unit by the same rule used in the barcode lookup.
        /// </summary>
        private void SelectItemRow(MeasureUnitWQuntityModelCostom responseModel)
        {
            CurrentItem = responseModel.Item.Value;

            if (!ItemRows.Contains(responseModel))
            {
                ItemRows.Add(responseModel);
            }
            ItemSelectedRow = responseModel;
            MeasureUnitRows.Replace(responseModel.ItemMeasureUnit.Select(i => i.MeasureUnit));


            if (MeasureUnitRows.Count > 1)
            {
                // The first unit with Quantity above 1 becomes the default when the item has more
                // than one unit.
                MeasureUnitSelectedRow = responseModel.ItemMeasureUnit.Where(i => i.Quantity > 1).Select(i => i.MeasureUnit).FirstOrDefault();
                IsTwoMeasureUnit = true;
                OrderTabIndex(true);
            }
            else
            {

                MeasureUnitSelectedRow = responseModel.ItemMeasureUnit.FirstOrDefault().MeasureUnit;
                IsTwoMeasureUnit = false;
                OrderTabIndex(false);
            }
        }
        /// <summary>
        /// Expects ItemRows to already hold a row whose Item.Key equals item.Key; the first such
        /// row becomes ItemSelectedRow and its units are loaded as in SelectItemRow.
        /// </summary>
        public void SetSelectedItem(Core.Shared.KeyValuePair item)
        {
            ItemSelectedRow = ItemRows.Where(i => i.Item.Key == item.Key).FirstOrDefault();

            MeasureUnitRows.Replace(ItemSelectedRow.ItemMeasureUnit.Select(i => i.MeasureUnit));


            if (MeasureUnitRows.Count > 1)
            {
                MeasureUnitSelectedRow = ItemSelectedRow.ItemMeasureUnit.Where(i => i.Quantity > 1).Select(i => i.MeasureUnit).FirstOrDefault();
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
        /// Fills the drop-down from ItemSeacrchValue as the user types. Each call cancels the
        /// previous request and takes a new version from ItemSearch, so only the newest search
        /// updates the list.
        /// </summary>
        public async Task<bool> FilterItemAsync()
        {
            _filterItemCancellationTokenSource?.Cancel();
            _filterItemCancellationTokenSource?.Dispose();
            _filterItemCancellationTokenSource = new CancellationTokenSource();
             // The token is passed to FilterItemMAsync so this request can be abandoned when a
             // newer filter or barcode lookup starts.
             CancellationToken cancellationToken = _filterItemCancellationTokenSource.Token;
            //  ✅ استخراج المعرف الفريد لهذا الطلب
            int version = ItemSearch.BeginRequest();
            try
            {
                Core.Shared.Response<ICollection<MeasureUnitWQuntityModelCostom>> response;
                using (var app = await _erpServices.InitializeAsync())
                {
                    response = await app.PurchaseInvoice.FilterItemMAsync(ItemSeacrchValue, cancellationToken);
                }

                            // ✅ التحقق من أن هذا الطلب ما زال حالياً
                                if (!ItemSearch.IsCurrent(version))
                                {
                                    // A stale response returns true without touching ItemRows or
                                    // the drop-down, so a slower older search cannot overwrite
                                    // newer results.
                                    return true;
                                } 
                if (!response.IsValid)
                {
                    _erpServices.DisplayMessage(response);
                    return false;
                }

                
                // The drop-down opens only when the filter returned at least one row and closes
                // otherwise.
                ItemRows.Replace(response.Model);

                if (ItemRows.Count > 0)
                {
                    IsDropDownOpen = true;
                }
                else
                {
                    IsDropDownOpen = false;
                }

                return true;
            }
            catch (OperationCanceledException)
            {
                // ممتاز، هذا يعني أن الإلغاء عمل كما هو متوقع. لا تفعل شيئاً.
                return false;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and reported as false.
                _erpServices.LogError("PurchaseInvoice / FilterItemAsync ", null, ex);
                return false;
            }
        }

        /// <summary>
        /// Fills the drop-down from a barcode typed into the search box. An invalid response clears
        /// ItemRows and closes the list, while an empty result only closes it and keeps the earlier
        /// rows.
        /// </summary>
        public async Task<bool> FilterItemByBarcodeAsync()
        {
            _filterItemCancellationTokenSource?.Cancel();
            _filterItemCancellationTokenSource?.Dispose();
            _filterItemCancellationTokenSource = new CancellationTokenSource();
             CancellationToken cancellationToken = _filterItemCancellationTokenSource.Token;
            try
            {
                Core.Shared.Response<IEnumerable<MeasureUnitWQuntityModelCostom>> response;
                using (var app = await _erpServices.InitializeAsync())
                {
                    // The search text is trimmed before it is used as a barcode.
                    response = await app.PurchaseInvoice.GetItemsByBarCodeAsync(ItemSeacrchValue.Trim());
                }
                if (!response.IsValid)
                {
                    ItemRows.Clear();
                    IsDropDownOpen = false;
                    return false;
                }
                if (response.Model.Count() < 1)
                {
                    IsDropDownOpen = false;
                    return false;
                }
                ItemRows.Replace(response.Model);

                if (ItemRows.Count > 0)
                {
                    IsDropDownOpen = true;
                }
                else
                {
                    IsDropDownOpen = false;
                }

                return true;
            }
            catch (OperationCanceledException)
            {
                // A cancelled lookup returns false without logging.
                return false;
            }
            catch (Exception ex)
            {
                _erpServices.LogError("PurchaseInvoice / FilterItemByBarcodeAsync ", null, ex);
                return false;
            }
        }

        /// <summary>
        /// Handles Enter in the search box: filters by the trimmed text, then selects the row whose
        /// trimmed name equals it and copies that row's Locker into LockerSeacrchValue. No measure
        /// units are loaded here.
        /// </summary>
        public async Task<bool> AddNewItemAfterEnterAsync(bool notSetNewPrice)
        {
            NotSetNewPrice=notSetNewPrice;
            try
            {
                if (string.IsNullOrWhiteSpace(ItemSeacrchValue))
                {
                    return false;
                }
                using (var app = await _erpServices.InitializeAsync())
                {
                    var response = await app.PurchaseInvoice.FilterItemMAsync(ItemSeacrchValue.Trim());
                    if (!response.IsValid)
                    {
                        _erpServices.DisplayMessage(response);
                        return false;
                    }

                    // ItemRows is replaced even when no exact match is found, so the list shows
                    // the filter result.
                    ItemRows.Replace(response.Model);
                    if (ItemRows.Count() < 1)
                    {
                        return false;
                    }
                    // This comparison is ordinal and case-sensitive, unlike GetItemByNameAsync, so
                    // "milk" does not match an item named "Milk".
                    if (ItemRows.Where(i => i.Item.Value.Trim() == ItemSeacrchValue.Trim()).Count() < 1)
                    {
                        return false;
                    }
                    ItemSelectedRow = response.Model.Where(i => i.Item.Value.Trim() == ItemSeacrchValue.Trim()).FirstOrDefault();
                    LockerSeacrchValue = ItemSelectedRow.Locker;


                    return true;
                }
            }
            catch (Exception ex)
            {
                _erpServices.LogError("PurchaseInvoice / FilterItemAsync ", null, ex);
                return false;
            }
        }

        #region - Methods -
        /// <summary>
        /// Loads the measure units of the item with this id for editing an existing invoice line,
        /// selects the unit that line already uses, and sets the box quantity and tab order for the
        /// unit count.
        /// </summary>
        private async Task GetItemMeasureUnitOnSelectedRowAsync(Guid id)
        {
            using (var itemServices = await _erpServices.InitializeAsync().ConfigureAwait(false))
            {

                var response = await itemServices.PurchaseInvoice.GetItemMeasureUnitByItemIdAsync(id).ConfigureAwait(false);
                if (!response.IsValid)
                {
                    _erpServices.DisplayMessage(response);
                    return;

                }
                if (response.Model.Count() > 1)
                {
                    // A new collection is built for each load, so units of a previously edited
                    // item do not stay in the list.
                    MeasureUnitEditRows = new ObservableCollection<MeasureUnitModel>();

                    foreach (var i in response.Model)
                    {
                        MeasureUnitEditRows.Add(i);
                    }

                    // The unit is matched by Key to PurchaseInvoiceSelectedRow, so editing starts
                    // on the line's current unit.
                    MeasureUnitEditSelectedRow = response.Model.FirstOrDefault(c => c.MeasureUnit.Key == PurchaseInvoiceSelectedRow.MeasureUnit.Key);
                    IsTwoMeasureUnit = true;

                    // Takes the first unit with QuantityOfBox above 1; for units with 1 and 24 the
                    // value is 24. The null-forgiving operator assumes such a unit exists whenever
                    // there are several units.
                    QuantityOfBoxOnEdit = response.Model.FirstOrDefault(c => c.QuantityOfBox > 1)!.QuantityOfBox;
                    OrderTabIndex(true);

                }
                else
                {
                    MeasureUnitEditRows = new ObservableCollection<MeasureUnitModel>();
                    foreach (var i in response.Model)
                    {
                        MeasureUnitEditRows.Add(i);
                    }
                    // With one unit or none, the first unit or null is selected and the
                    // single-unit layout is used.
                    MeasureUnitEditSelectedRow = response.Model.FirstOrDefault();
                    IsTwoMeasureUnit = false;
                    OrderTabIndex(false);
                }
                await Task.CompletedTask;

            }

        }




        #endregion




    }
}
