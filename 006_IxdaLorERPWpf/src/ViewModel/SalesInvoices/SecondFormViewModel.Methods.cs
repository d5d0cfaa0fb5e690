/*
 * Works out how much of a requested sales quantity the current inventory can supply. When the
 * chosen item falls short, it splits the request across other items of the same product group.
 * Stock figures come from app.SalesInvoices through a short-lived scope opened by
 * _services.InitializeAsync, and each group item's stock is reduced by what the invoice grid
 * already holds for that item. Requests in a multi-piece unit are filled first in whole boxes,
 * item by item, then any remainder in single pieces. Built rows collect in a temporary list and
 * enter the grid only after the whole request is covered, merged into a matching existing row when
 * there is one. Split-dialog properties and the method that seeds them close the file.
 */
using System.Globalization;
using System.Windows;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.SalesInvoices;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using static IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail.InputDetailGridRow;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.ViewModel.BatchSelection;
using System.Windows.Controls;
using System.Windows.Input;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;

public partial class SecondFormViewModel : NotifyPropertyChanged, IMultiPaymentSource
{
    /// <summary>
    /// Loads stock for the item picked in the search box before it is added. The total goes to
    /// _searchItemAvailableQuantity and the piece and box figures to PiceAvailableQuantity and
    /// BoxAvailableQuantity. With no item it returns silently, and with no inventory it shows a
    /// message. Any exception is logged, not rethrown, so callers see failure only as unchanged
    /// fields.
    /// </summary>
    private async Task GetItemAvailableQuantityBeforeAddAsync()
    {
        if (SelectedItem == null)
        {
            return;
        }

        if (SelectedInventory == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectInventory);
            return;
        }

        try
        {
            Response<ItemQuantityModel> availableQuantityRes;
            using (var app = await _services.InitializeAsync(false))
            {
                // SelectedItem is checked again after the await, because the selection can be
                // cleared while the service scope is being opened.
                if (SelectedItem == null)
                {
                    return;
                }
                availableQuantityRes = await app.SalesInvoices.GetItemAvailableQuantityAsync(SelectedInventory.Id, SelectedItem.Item.Key);
            }

            // An invalid response is shown to the user and leaves all three quantity fields
            // holding their previous values.
            if (!availableQuantityRes.IsValid)
            {
                _services.DisplayMessage(availableQuantityRes);
                return;
            }
            _searchItemAvailableQuantity = availableQuantityRes.Model.AvailableQuantity;
            PiceAvailableQuantity = availableQuantityRes.Model.PiceQuantity;
            BoxAvailableQuantity = availableQuantityRes.Model.BoxQuantity;
            await Task.CompletedTask;
        }
        catch (Exception e)
        {
            _services.LogError($"SalesInvoice / SecondFormViewModel / GetItemAvailableQuantityBeforeAddAsync ", new { SelectedInventory, SelectedItem }, e);
        }
    }

    /// <summary>
    /// Does the same lookup for the item of the grid row in SelectedSalesDetail, but writes its
    /// total to _selectedInvDetailAvailableQuantity. PiceAvailableQuantity and BoxAvailableQuantity
    /// are shared with the search lookup, so whichever call finishes last decides what they show.
    /// </summary>
    private async Task GetItemAvailableQuantityAsync()
    {
        if (SelectedInventory == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectInventory);
            return;
        }

        try
        {
            Response<ItemQuantityModel> availableQuantityRes;
            using (var app = await _services.InitializeAsync(false))
            {
                availableQuantityRes = await app.SalesInvoices.GetItemAvailableQuantityAsync(SelectedInventory.Id, SelectedSalesDetail.Item.Key);
            }

            if (!availableQuantityRes.IsValid)
            {
                _services.DisplayMessage(availableQuantityRes);
                return;
            }
            _selectedInvDetailAvailableQuantity = availableQuantityRes.Model.AvailableQuantity;
            PiceAvailableQuantity = availableQuantityRes.Model.PiceQuantity;
            BoxAvailableQuantity = availableQuantityRes.Model.BoxQuantity;
        }
        catch (Exception e)
        {
            _services.LogError($"SalesInvoice / SecondFormViewModel / GetItemAvailableQuantityAsync ", new { SelectedInventory, SelectedItem }, e);
        }
    }

    /// <summary>
    /// Offers to replace an unavailable search item with other items of its group. On consent, it
    /// covers InsertQuantity, measured in the selected unit, from those items in the order the
    /// service returns them. Declining, or an invalid response, refocuses the item combo box. A
    /// shortfall shows ItemGroupItemsNotAvailable and adds nothing to the grid.
    /// </summary>
    private async Task GetOtherItemsInGroupBeforeAddAsync()
    {
        if (SelectedItem == null)
            return;

        try
        {
            if (!_services.Confirm(string.Format(Core.Resources.Messages.ProductNotAvailableDoYouWantToReplace, SelectedItem.Item.Value)))
            {
                OnSelectAndFoucsItemCmb();
                return;
            }
            // SelectedItem is read again after the confirmation dialog closes, before the group
            // query uses it.
            if (SelectedItem == null)
            {
                return;
            }
            Response<List<GroupItemSalesModel>> items;
            using (var app = await _services.InitializeAsync(false))
            {
                items = await app.SalesInvoices.GetOtherItemsInGroupAsync(SelectedInventory.Id, SelectedItem.Item);
            }
            if (!items.IsValid)
            {
                _services.DisplayMessage(items);
                OnSelectAndFoucsItemCmb();
                return;
            }

            var temporarySalesDetails = new List<InputDetailGridRow>();
            var groupItems = items.Model;
            // piceQuantity is the number of single pieces in the selected unit, and quantity is
            // the request converted to pieces: 3 boxes of 12 give 36.
            var piceQuantity = SelectedItemUnit.PiceQuantity;
            decimal quantity = InsertQuantity * piceQuantity;
            // This first check uses the service's raw availability. Stock already placed in the
            // grid is subtracted later, so the check at the end of the method catches shortfalls
            // that this one lets through.
            var sumItemsAvailableQuantity = groupItems.Sum(i => i.AvailableQuantity);
            if (quantity > sumItemsAvailableQuantity)
            {
                _services.DisplayMessage(string.Format(CultureInfo.InvariantCulture, Core.Resources.Messages.ItemGroupItemsNotAvailable, SelectedItem.Item.Value));
                return;
            }
            // With a single-piece unit the request is filled greedily: each item gives all its
            // remaining stock until one item can cover the rest, which ends the loop.
            if (piceQuantity == 1)
            {
                foreach (var item in groupItems)
                {
                    // محاسبه موجودی واقعی با کسر کالاهایی که قبلاً در گرید فاکتور درج شده‌اند
                    var existQuantity = TryGetExistItemQuantity(item.Item.Key);
                    // The reduced figure is written back into the fetched model, so every later
                    // comparison and sum in this method sees stock net of the grid.
                    item.AvailableQuantity = item.AvailableQuantity - existQuantity;

                    var salesDetailRow = CreateSalesDetailRowByModel(item);
                    // Example: 10 pieces are wanted and the items hold 4 and 9. The first item
                    // yields a row of 4, leaving 6, and the second covers those 6 and stops the
                    // loop.
                    if (item.AvailableQuantity >= quantity)
                    {
                        salesDetailRow.Quantity = quantity;
                        temporarySalesDetails.Add(salesDetailRow);
                        quantity = default;
                        break;
                    }
                    // Items left with zero or negative stock after the grid subtraction produce no
                    // row.
                    if (item.AvailableQuantity > decimal.Zero)
                    {
                        salesDetailRow.Quantity = item.AvailableQuantity;
                        temporarySalesDetails.Add(salesDetailRow);
                        quantity = quantity - item.AvailableQuantity;
                    }
                }
            }
            else
            {
                // Multi-piece units are filled in two passes: whole boxes first, then single
                // pieces from what is left over.
                foreach (var item in groupItems)
                {
                    // محاسبه موجودی واقعی با کسر کالاهایی که قبلاً در گرید فاکتور درج شده‌اند
                    var existQuantity = TryGetExistItemQuantity(item.Item.Key);
                    item.AvailableQuantity = item.AvailableQuantity - existQuantity;

                    var salesDetailRow = CreateSalesDetailRowByModelInBoxUnit(item);
                    var availableQuantityInBoxUnit = GetAvailableQuantityInBoxUnit(item.AvailableQuantity, piceQuantity);
                    // InsertQuantity counts the boxes still owed, while quantity tracks the same
                    // shortfall in pieces; both are lowered together below.
                    if (availableQuantityInBoxUnit >= InsertQuantity)
                    {
                        salesDetailRow.Quantity = InsertQuantity;
                        temporarySalesDetails.Add(salesDetailRow);
                        quantity = default;
                        break;
                    }
                    // Example: 12 pieces per box, 3 boxes wanted (36 pieces), two items holding 20
                    // each. The first gives 1 box, leaving 24 pieces, 8 in its stock and
                    // InsertQuantity 2. The second gives 1 box, leaving 12 pieces and
                    // InsertQuantity 1. The piece pass then takes 8 and 4.
                    if (availableQuantityInBoxUnit > decimal.Zero)
                    {
                        salesDetailRow.Quantity = availableQuantityInBoxUnit;
                        temporarySalesDetails.Add(salesDetailRow);
                        var maxQuantityInPice = availableQuantityInBoxUnit * piceQuantity;
                        quantity = quantity - maxQuantityInPice;
                        // Lowering the item's stock by the pieces in those boxes leaves only its
                        // loose remainder for the piece pass below.
                        item.AvailableQuantity -= maxQuantityInPice;
                        // InsertQuantity is lowered and announced so the bound quantity field
                        // shows the boxes still to be placed.
                        InsertQuantity -= availableQuantityInBoxUnit;
                        OnPropertyChange(this, nameof(InsertQuantity));
                    }
                }
                // Any remainder in pieces is filled with single-piece rows built by
                // CreateSalesDetailRowByModel. The grid subtraction is not repeated here, because
                // each item's stock was already reduced in the box pass.
                if (quantity > decimal.Zero)
                {
                    // This check uses the leftover stock after the box pass. A remainder that
                    // loose pieces cannot make up stops here, before any row reaches the grid.
                    var sumItemsAvailQuantity = groupItems.Sum(i => i.AvailableQuantity);
                    if (quantity > sumItemsAvailQuantity)
                    {
                        _services.DisplayMessage(string.Format(CultureInfo.InvariantCulture, Core.Resources.Messages.ItemGroupItemsNotAvailable, SelectedItem.Item.Value));
                        return;
                    }
                    foreach (var item in groupItems)
                    {
                        var salesDetailRow = CreateSalesDetailRowByModel(item);
                        if (item.AvailableQuantity >= quantity)
                        {
                            salesDetailRow.Quantity = quantity;
                            temporarySalesDetails.Add(salesDetailRow);
                            quantity = default;
                            break;
                        }
                        if (item.AvailableQuantity > decimal.Zero)
                        {
                            salesDetailRow.Quantity = item.AvailableQuantity;
                            temporarySalesDetails.Add(salesDetailRow);
                            quantity = quantity - item.AvailableQuantity;
                        }
                    }
                }
            }
            // Reached when the loops ran out of items, for instance when grid rows had already
            // used stock that the first sum check still counted.
            if (quantity > decimal.Zero)
            {
                _services.DisplayMessage(string.Format(Core.Resources.Messages.ItemGroupItemsNotAvailable, SelectedItem.Item.Value));
                return;
            }

            // Rows reach the grid only once the full request is covered. A row matching one
            // already in the grid is merged through AddExistSalesDetailRowAsync; any other row is
            // appended.
            foreach (var item in temporarySalesDetails)
            {
                if (IsDetailRowExist(item))
                {
                    await AddExistSalesDetailRowAsync(item);
                }
                else
                {
                    await AddSalesDetailRowAsync(item);
                }
            }
            // The item input area is cleared and focus returned to the item combo box only after a
            // successful fill.
            await ClearItemRowsAsync();
            ClearItemMeasureUnitAndQuantity();
            OnSelectAndFoucsItemCmb();
        }
        catch (Exception e)
        {
            _services.LogError($"SalesInvoice / SecondFormViewModel / GetOtherItemsInGroupBeforeAddAsync ", new { SelectedInventory, SelectedItem }, e);
        }
    }

    /// <summary>
    /// Runs the same fill as the method above, but queries GetAllItemsInGroupAsync. The
    /// confirmation runs before the try block, so an exception there is not logged by this method.
    /// </summary>
    private async Task GetAllItemsInGroupBeforeAddAsync()
    {
        if (!_services.Confirm(string.Format(Core.Resources.Messages.ProductNotAvailableDoYouWantToReplace, SelectedItem.Item.Value)))
        {
            OnSelectAndFoucsItemCmb();
            return;
        }

        try
        {
            Response<List<GroupItemSalesModel>> items;
            using (var app = await _services.InitializeAsync(false))
            {
                items = await app.SalesInvoices.GetAllItemsInGroupAsync(SelectedInventory.Id, SelectedItem.Item);
            }
            if (!items.IsValid)
            {
                _services.DisplayMessage(items);
                OnSelectAndFoucsItemCmb();
                return;
            }

            var temporarySalesDetails = new List<InputDetailGridRow>();
            var groupItems = items.Model;
            var piceQuantity = SelectedItemUnit.PiceQuantity;
            // The request in pieces again. The piece and box branches below follow the same rules
            // as in GetOtherItemsInGroupBeforeAddAsync.
            decimal quantity = InsertQuantity * piceQuantity;
            var sumItemsAvailableQuantity = groupItems.Sum(i => i.AvailableQuantity);
            if (quantity > sumItemsAvailableQuantity)
            {
                _services.DisplayMessage(string.Format(Core.Resources.Messages.ItemGroupItemsNotAvailable, SelectedItem.Item.Value));
                return;
            }
            if (piceQuantity == 1)
            {
                foreach (var item in groupItems)
                {
                    // محاسبه موجودی واقعی با کسر کالاهایی که قبلاً در گرید فاکتور درج شده‌اند
                    var existQuantity = TryGetExistItemQuantity(item.Item.Key);
                    item.AvailableQuantity = item.AvailableQuantity - existQuantity;

                    var salesDetailRow = CreateSalesDetailRowByModel(item);
                    if (item.AvailableQuantity >= quantity)
                    {
                        salesDetailRow.Quantity = quantity;
                        temporarySalesDetails.Add(salesDetailRow);
                        quantity = default;
                        break;
                    }
                    if (item.AvailableQuantity > decimal.Zero)
                    {
                        salesDetailRow.Quantity = item.AvailableQuantity;
                        temporarySalesDetails.Add(salesDetailRow);
                        quantity = quantity - item.AvailableQuantity;
                    }
                }
            }
            else
            {
                foreach (var item in groupItems)
                {
                    // محاسبه موجودی واقعی با کسر کالاهایی که قبلاً در گرید فاکتور درج شده‌اند
                    var existQuantity = TryGetExistItemQuantity(item.Item.Key);
                    item.AvailableQuantity = item.AvailableQuantity - existQuantity;

                    var salesDetailRow = CreateSalesDetailRowByModelInBoxUnit(item);
                    var availableQuantityInBoxUnit = GetAvailableQuantityInBoxUnit(item.AvailableQuantity, piceQuantity);
                    if (availableQuantityInBoxUnit >= InsertQuantity)
                    {
                        salesDetailRow.Quantity = InsertQuantity;
                        temporarySalesDetails.Add(salesDetailRow);
                        quantity = default;
                        break;
                    }
                    if (availableQuantityInBoxUnit > decimal.Zero)
                    {
                        salesDetailRow.Quantity = availableQuantityInBoxUnit;
                        temporarySalesDetails.Add(salesDetailRow);
                        var maxQuantityInPice = availableQuantityInBoxUnit * piceQuantity;
                        quantity = quantity - maxQuantityInPice;
                        item.AvailableQuantity -= maxQuantityInPice;
                        InsertQuantity -= availableQuantityInBoxUnit;
                        OnPropertyChange(this, nameof(InsertQuantity));
                    }
                }

                // Leftover pieces after the box pass are spread as single-piece rows over the
                // items' remaining stock.
                if (quantity > decimal.Zero)
                {
                    var sumItemsAvailQuantity = groupItems.Sum(i => i.AvailableQuantity);
                    if (quantity > sumItemsAvailQuantity)
                    {
                        _services.DisplayMessage(string.Format(Core.Resources.Messages.ItemGroupItemsNotAvailable, SelectedItem.Item.Value));
                        return;
                    }
                    foreach (var item in groupItems)
                    {
                        var salesDetailRow = CreateSalesDetailRowByModel(item);
                        if (item.AvailableQuantity >= quantity)
                        {
                            salesDetailRow.Quantity = quantity;
                            temporarySalesDetails.Add(salesDetailRow);
                            quantity = default;
                            break;
                        }
                        if (item.AvailableQuantity > decimal.Zero)
                        {
                            salesDetailRow.Quantity = item.AvailableQuantity;
                            temporarySalesDetails.Add(salesDetailRow);
                            quantity = quantity - item.AvailableQuantity;
                        }
                    }
                }
            }
            // A nonzero remainder means the group could not cover the request once grid quantities
            // were subtracted.
            if (quantity > decimal.Zero)
            {
                _services.DisplayMessage(string.Format(Core.Resources.Messages.ItemGroupItemsNotAvailable, SelectedItem.Item.Value));
                return;
            }

            foreach (var item in temporarySalesDetails)
            {
                if (IsDetailRowExist(item))
                {
                    await AddExistSalesDetailRowAsync(item);
                }
                else
                {
                    await AddSalesDetailRowAsync(item);
                }
            }
            await ClearItemRowsAsync();
            ClearItemMeasureUnitAndQuantity();
            OnSelectAndFoucsItemCmb();
        }
        catch (Exception e)
        {
            _services.LogError($"SalesInvoice / SecondFormViewModel / GetOtherItemsInGroupBeforeAddAsync ", new { SelectedInventory, SelectedItem }, e);
        }
    }

    /// <summary>
    /// Handles a quantity change on the grid row SelectedSalesDetail when its own item lacks stock.
    /// After confirmation it removes the row and refills NewQuantity, in the row's unit, first from
    /// the row's own item and then from the rest of the group. It returns true once the grid is
    /// updated. Every false return after the removal adds the old row back.
    /// </summary>
    private async Task<bool> GetAllItemsInGroupOnChangeQuantityAsync()
    {
        if (!_services.Confirm(string.Format(Core.Resources.Messages.ProductNotAvailableDoYouWantToReplace, SelectedSalesDetail.Item.Value)))
        {
            OnSelectAndFoucsItemCmb();
            return false;
        }
        // Holds the removed row while it is out of the grid, so the catch block can restore it. It
        // is set back to null once the row no longer needs restoring.
        SalesInvoiceDetail.InputDetailGridRow removedSalesDetail = null;
        try
        {
            Response<List<GroupItemSalesModel>> items;
            using (var app = await _services.InitializeAsync(false))
            {
                items = await app.SalesInvoices.GetAllItemsInGroupAsync(SelectedInventory.Id, SelectedSalesDetail.Item);
            }
            if (!items.IsValid)
            {
                _services.DisplayMessage(items);
                OnSelectAndFoucsItemCmb();
                return false;
            }

            var temporarySalesDetails = new List<InputDetailGridRow>();
            var groupItems = items.Model;
            // Pieces per unit come from the row's own measure units, matched on the row's current
            // unit key. FirstOrDefault yields 0 when no unit matches.
            var piceQuantity = SelectedSalesDetail.MeasureUnites.Where(mu => mu.Id == SelectedSalesDetail.MeasureUnit.Key).Select(mu => mu.PiceQuantity).FirstOrDefault();
            // requiredQuantity is the new quantity in pieces: 2 boxes of 6 give 12.
            decimal requiredQuantity = NewQuantity * piceQuantity;

            // The group entry for the row's own item, or null if the group result lacks it. It is
            // tried first, so the row keeps its item whenever that item's stock allows.
            var selectedSaleDetailItem = groupItems.Where(p => p.Item.Key == SelectedSalesDetail.Item.Key).FirstOrDefault();
            var currentItemName = SelectedSalesDetail.Item.Value;
            // The row and NewQuantity are captured before RemoveSalesDetailRowAsync runs. The
            // restore paths and the box branch therefore use the values as they stood when the
            // edit began.
            var oldSelectedSalesDetail = SelectedSalesDetail;
            var oldNewQuantity = NewQuantity;
            
            // This check runs before the removal, against raw availability, so a plainly
            // impossible request returns false without touching the grid.
            var sumItemsAvailableQuantity = groupItems.Sum(i => i.AvailableQuantity);
            if (requiredQuantity > sumItemsAvailableQuantity)
            {
                _services.DisplayMessage(string.Format(Core.Resources.Messages.ItemGroupItemsNotAvailable, currentItemName));
                return false;
            }
            // The edited row is removed before redistribution. This keeps its own quantity from
            // being counted by TryGetExistItemQuantity. Both failure paths below and the catch
            // re-add it.
            await RemoveSalesDetailRowAsync();
            // Set only after the removal, so the catch block restores the row only once it has
            // actually left the grid.
            removedSalesDetail = oldSelectedSalesDetail;

            if (piceQuantity == 1)
            {
                SalesInvoiceDetail.InputDetailGridRow salesDetailRow;
                // Own item first: if it alone covers the request, a new row for it is added
                // directly, without going through the temporary list.
                if (selectedSaleDetailItem != null)
                {
                    salesDetailRow = CreateSalesDetailRowByModel(selectedSaleDetailItem);
                    // محاسبه موجودی واقعی با کسر کالاهایی که قبلاً در گرید فاکتور درج شده‌اند
                    var existQuantity = TryGetExistItemQuantity(selectedSaleDetailItem.Item.Key);
                    selectedSaleDetailItem.AvailableQuantity = selectedSaleDetailItem.AvailableQuantity - existQuantity;
                    if (selectedSaleDetailItem.AvailableQuantity >= requiredQuantity)
                    {
                        salesDetailRow.Quantity = requiredQuantity;
                        // Assign matching batch before adding to grid.
                        await BatchSelectionDialog.TryAttachBatchPicksAsync(
                            _services, SelectedInventory.Id, salesDetailRow, salesDetailRow.Quantity);
                        // The row is added straight to SalesDetailRows, so the totals are
                        // recalculated here in this order: row total, invoice total, invoice
                        // discount spread over rows, row net, then invoice net.
                        SalesDetailRows.Add(salesDetailRow);
                        // Cleared right after the add, so a later exception does not restore the
                        // old row next to its replacement.
                        removedSalesDetail = null;
                        CalculateRowTotalPrice(salesDetailRow);
                        CalculateInvoiceTotalValue();
                        DistributionInvoiceDiscountOnSalesDetailRows();
                        CalculateRowNetValue(salesDetailRow);
                        CalculateInvoiceNetValue();
                        // The new row becomes the selection before serial numbers are filled and
                        // the draft is saved.
                        SelectedSalesDetail = salesDetailRow;
                        await FillSerialNumberAsync();
                        await AutoDraftAsync();
                        return true;
                    }
                    if (selectedSaleDetailItem.AvailableQuantity > decimal.Zero)
                    {
                        salesDetailRow.Quantity = selectedSaleDetailItem.AvailableQuantity;
                        temporarySalesDetails.Add(salesDetailRow);
                        requiredQuantity = requiredQuantity - selectedSaleDetailItem.AvailableQuantity;
                        // The own item is dropped from groupItems so the loop below does not offer
                        // it a second time.
                        groupItems.Remove(selectedSaleDetailItem);
                    }
                    else if(selectedSaleDetailItem.AvailableQuantity <= decimal.Zero)
                    {
                        groupItems.Remove(selectedSaleDetailItem);
                    }
                }

                foreach (var item in groupItems)
                {
                    // محاسبه موجودی واقعی با کسر کالاهایی که قبلاً در گرید فاکتور درج شده‌اند
                    var existQuantity = TryGetExistItemQuantity(item.Item.Key);
                    item.AvailableQuantity = item.AvailableQuantity - existQuantity;

                    var detailRow = CreateSalesDetailRowByModel(item);
                    if (item.AvailableQuantity >= requiredQuantity)
                    {
                        detailRow.Quantity = requiredQuantity;
                        temporarySalesDetails.Add(detailRow);
                        requiredQuantity = default;
                        break;
                    }
                    if (item.AvailableQuantity > decimal.Zero)
                    {
                        detailRow.Quantity = item.AvailableQuantity;
                        temporarySalesDetails.Add(detailRow);
                        requiredQuantity = requiredQuantity - item.AvailableQuantity;
                    }
                }
            }
            else
            {
                // NewQuantity is reset to the box count captured before the removal, because the
                // box loops below decrement it as boxes are placed.
                NewQuantity = oldNewQuantity;
                SalesInvoiceDetail.InputDetailGridRow salesDetailRow;
                if (selectedSaleDetailItem != null)
                {
                    salesDetailRow = CreateSalesDetailRowByModelInBoxUnit(selectedSaleDetailItem);
                    // محاسبه موجودی واقعی با کسر کالاهایی که قبلاً در گرید فاکتور درج شده‌اند
                    var existQuantity = TryGetExistItemQuantity(selectedSaleDetailItem.Item.Key);
                    selectedSaleDetailItem.AvailableQuantity = selectedSaleDetailItem.AvailableQuantity - existQuantity;
                    var availableQuantityInBoxUnit = GetAvailableQuantityInBoxUnit(selectedSaleDetailItem.AvailableQuantity, piceQuantity);
                    // Here NewQuantity counts boxes while requiredQuantity counts the same request
                    // in pieces.
                    if (availableQuantityInBoxUnit >= NewQuantity)
                    {
                        salesDetailRow.Quantity = NewQuantity;
                        // Assign matching batch before adding to grid.
                        await BatchSelectionDialog.TryAttachBatchPicksAsync(
                            _services, SelectedInventory.Id, salesDetailRow, salesDetailRow.Quantity);
                        SalesDetailRows.Add(salesDetailRow);
                        removedSalesDetail = null;
                        CalculateRowTotalPrice(salesDetailRow);
                        CalculateInvoiceTotalValue();
                        DistributionInvoiceDiscountOnSalesDetailRows();
                        CalculateRowNetValue(salesDetailRow);
                        CalculateInvoiceNetValue();
                        SelectedSalesDetail = salesDetailRow;
                        await FillSerialNumberAsync();
                        await AutoDraftAsync();
                        return true;
                    }
                    // Unlike the piece branch, a partly available own item stays in groupItems, so
                    // its loose pieces left after the box deduction can still serve the piece
                    // pass. The loop below sees it with zero whole boxes and adds no box row for
                    // it.
                    if (availableQuantityInBoxUnit > decimal.Zero)
                    {
                        salesDetailRow.Quantity = availableQuantityInBoxUnit;
                        temporarySalesDetails.Add(salesDetailRow);
                        var maxQuantityInPice = availableQuantityInBoxUnit * piceQuantity;
                        requiredQuantity = requiredQuantity - maxQuantityInPice;
                        selectedSaleDetailItem.AvailableQuantity -= maxQuantityInPice;
                        NewQuantity -= availableQuantityInBoxUnit;
                    }
                    else if (selectedSaleDetailItem.AvailableQuantity <= decimal.Zero)
                    {
                        groupItems.Remove(selectedSaleDetailItem);
                    }
                }

                foreach (var item in groupItems)
                {
                    // محاسبه موجودی واقعی با کسر کالاهایی که قبلاً در گرید فاکتور درج شده‌اند
                    var existQuantity = item == selectedSaleDetailItem ? decimal.Zero : TryGetExistItemQuantity(item.Item.Key);
                    item.AvailableQuantity = item.AvailableQuantity - existQuantity;

                    var detailRow = CreateSalesDetailRowByModelInBoxUnit(item);
                    var availableQuantityInBoxUnit = GetAvailableQuantityInBoxUnit(item.AvailableQuantity, piceQuantity);
                    // Once an item covers the remaining boxes, requiredQuantity is zeroed and the
                    // piece pass is skipped.
                    if (availableQuantityInBoxUnit >= NewQuantity)
                    {
                        detailRow.Quantity = NewQuantity;
                        temporarySalesDetails.Add(detailRow);
                        requiredQuantity = default;
                        break;
                    }
                    if (availableQuantityInBoxUnit > decimal.Zero)
                    {
                        detailRow.Quantity = availableQuantityInBoxUnit;
                        temporarySalesDetails.Add(detailRow);
                        var maxQuantityInPice = availableQuantityInBoxUnit * piceQuantity;
                        requiredQuantity = requiredQuantity - maxQuantityInPice;
                        item.AvailableQuantity -= maxQuantityInPice;
                        NewQuantity -= availableQuantityInBoxUnit;
                    }
                }

                // Remaining pieces are spread as single-piece rows over the stock left after the
                // box pass.
                if (requiredQuantity > decimal.Zero)
                {
                    var sumItemsAvailQuantity = groupItems.Sum(i => i.AvailableQuantity);
                    if (requiredQuantity > sumItemsAvailQuantity)
                    {
                        // Restoring the row also drops the latest entry with its Id from
                        // _removedInvoiceDetails, so the row is not both back in the grid and
                        // still in that list.
                        _removedInvoiceDetails.Remove(_removedInvoiceDetails.LastOrDefault(r => r.Id == oldSelectedSalesDetail.Id));
                        await AddSalesDetailRowAsync(oldSelectedSalesDetail);
                        _services.DisplayMessage(string.Format(Core.Resources.Messages.ItemGroupItemsNotAvailable, currentItemName));
                        return false;
                    }
                    foreach (var item in groupItems)
                    {
                        var detailRow = CreateSalesDetailRowByModel(item);
                        if (item.AvailableQuantity >= requiredQuantity)
                        {
                            detailRow.Quantity = requiredQuantity;
                            temporarySalesDetails.Add(detailRow);
                            requiredQuantity = default;
                            break;
                        }
                        if (item.AvailableQuantity > decimal.Zero)
                        {
                            detailRow.Quantity = item.AvailableQuantity;
                            temporarySalesDetails.Add(detailRow);
                            requiredQuantity = requiredQuantity - item.AvailableQuantity;
                        }
                    }
                }
            }
            // A shortfall after all passes restores the old row the same way and refuses the edit.
            if (requiredQuantity > decimal.Zero)
            {
                _removedInvoiceDetails.Remove(_removedInvoiceDetails.LastOrDefault(r => r.Id == oldSelectedSalesDetail.Id));
                await AddSalesDetailRowAsync(oldSelectedSalesDetail);
                _services.DisplayMessage(string.Format(Core.Resources.Messages.ItemGroupItemsNotAvailable, currentItemName));
                return false;
            }
            // Cleared before the new rows are added, so an exception while adding them does not
            // bring the old row back alongside them.
            removedSalesDetail = null;
            // Each row is merged into a matching grid row when one exists; otherwise it is
            // appended.
            foreach (var item in temporarySalesDetails)
            {
                if (IsDetailRowExist(item))
                {
                    await AddExistSalesDetailRowAsync(item);
                }
                else
                {
                    await AddSalesDetailRowAsync(item);
                }
            }

            OnSelectAndFoucsItemCmb();
            return true;
        }
        catch (Exception e)
        {
            _services.LogError($"SalesInvoice / SecondFormViewModel / GetAllItemsInGroupOnChangeQuantityAsync ", new { SelectedInventory, SelectedItem }, e);
            // The old row is re-added only if it was removed and is not already back in the grid.
            // This avoids a duplicate when the failure came after a restore.
            if (removedSalesDetail != null && !SalesDetailRows.Contains(removedSalesDetail))
            {
                _removedInvoiceDetails.Remove(_removedInvoiceDetails.LastOrDefault(r => r.Id == removedSalesDetail.Id));
                await AddSalesDetailRowAsync(removedSalesDetail);
            }
            return false;
        }
    }

    /// <summary>
    /// Returns whole boxes in a piece count, rounded down: 20 pieces at 12 per box give 1.
    /// piceQuantity must be nonzero, because decimal division by zero throws DivideByZeroException.
    /// </summary>
    private decimal GetAvailableQuantityInBoxUnit(decimal quantity, decimal piceQuantity)
    {
        return Math.Floor(quantity / piceQuantity);
    }

    public RelayCommand SplitDetailCommand { get; }

    /// <summary>
    /// Both split setters raise change notification on every assignment, even when the value is
    /// unchanged.
    /// </summary>
    public decimal SplitQuantity
    {
        get => _splitQuantity;
        set { _splitQuantity = value; OnPropertyChange(this, nameof(SplitQuantity)); }
    }

    public decimal SplitPrice
    {
        get => _splitPrice;
        set { _splitPrice = value; OnPropertyChange(this, nameof(SplitPrice)); }
    }

    /// <summary>
    /// Seeds split dialog defaults. Returns false and shows a message when nothing is selected.
    /// </summary>
    public bool PrepareSplit()
    {
        if (SelectedSalesDetail == null)
        {
            _services.DisplayMessage(Core.Resources.Messages.SelectRowToSplit);
            return false;
        }
        // Each call overwrites values left from an earlier split, so the dialog never opens with a
        // previous row's figures.
        SplitQuantity = 0m;
        SplitPrice = SelectedSalesDetail.Price;
        return true;
    }
}
