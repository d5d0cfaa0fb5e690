/*
 * Looks up customer and marketer accounts and stock items, adds the chosen item to the invoice's
 * detail rows, and saves an uncertified invoice as certified. Item lookup runs in one of several
 * ways: by name, by a debounced advanced search, by barcode, or by a weighed-item barcode. Each
 * lookup sets SelectedItem. OnSelectedItemChange then picks its measure unit and loads its
 * available quantity, and InsertSalesDetailRowAsync checks stock before adding or merging a row.
 * The methods share SelectedItem, SelectedItemUnit, ItemRows, SalesDetailRows and
 * _searchItemAvailableQuantity, so each step relies on the previous one having filled these.
 * Advanced searches also share a cancellation source and a completion task, so a newer search
 * supersedes an older one.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.Properties;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.SalesInvoices;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.BatchSelection;


namespace IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;

public partial class SecondFormViewModel
    : NotifyPropertyChanged, IMultiPaymentSource
{
    #region Methods


    /// <summary>
    /// Runs the checks in a fixed order and stops at the first one that fails, showing its message.
    /// It then asks the service to certify the invoice with _salesInvoceId and, on success, updates
    /// the number, payment account and Certified flag, optionally prints, and raises the completion
    /// and close events.
    /// </summary>
    private async Task EditSaveUnCertifiedAsync(Guid idempotentId, Guid paymentMethodId)
    {
        // Only a call carrying the current IdempotentId goes on; a call with any other id returns
        // without showing a message.
        if (idempotentId != IdempotentId)
        {
            return;
        }
        if (SelectedTargetAccount is null)
        {
            _services.DisplayMessage(Messages.SelectTargetAccount);
            return;
        }

        if (SalesDetailRows.Count == 0)
        {
            _services.DisplayMessage(Messages.CannotSaveEmptySalesInvoice);
            return;
        }

        // This check and the NetValue check below show the same message, so a negative net value
        // is reported as a reduction problem.
        if (TotalReduction > TotalValue)
        {
            _services.DisplayMessage(Messages.TotalReductionShouldLessThanTotal);
            return;
        }

        if (NetValue < 0)
        {
            _services.DisplayMessage(Messages.TotalReductionShouldLessThanTotal);
            return;
        }

        if (PaidValue < 0)
        {
            _services.DisplayMessage(Messages.PaidValueShouldBeZeroOrMore);
            return;
        }

        // Example: with NetValue 100, a PaidValue of 120 is rejected, while 100 or 0 is accepted.
        if (PaidValue > NetValue)
        {
            _services.DisplayMessage(Messages.PaidValueShouldLessThanNetValue);
            return;
        }

        // The model is built before the try block so that the catch block can log it.
        var model = BuildInputModel(paymentMethodId);

        try
        {
            // Commands stay disabled while the save runs; the finally block re-enables them after
            // success, an invalid response or an exception.
            CanExcute = false;

            using var app = await _services.InitializeAsync();
            var resp = await app.SalesInvoices.SetCertifiedAsync(model, _salesInvoceId);

            if (!resp.IsValid)
            {
                _services.DisplayMessage(resp);
                return;
            }

            // The response model is a key/value pair: its Key becomes the invoice Number and its
            // Value the PaymentAccountName.
            Number = resp.Model.Key;
            PaymentAccountName = resp.Model.Value;
            Certified = true;

            if (IsPrint)
            {
                // The report is built with this view model as its source, and the instance is not
                // kept.
                new SalesInvoiceReport(this, ShipDocumentKind.Invoice);
            }

            _services.DisplayMessage(resp.Message);

            OnCreateInvoiceComplete();

            // OnCreateInvoiceComplete runs first, then this success event, and CloseFrom is raised
            // last, only when something is subscribed.
            OnEditeInvoiceSucceded.Invoke(this, new EventArgs());
            if (CloseFrom != null)
            {
                CloseFrom.Invoke(this, null);
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged with the input model and not rethrown, so the caller sees a
            // normal completion.
            _services.LogError("SalesInvoice / SecondFormViewModel / EditSaveUnCertifiedAsync", model, ex);
        }
        finally
        {
            CanExcute = true;
        }
    }


    /// <summary>
    /// Replaces the contents of TargetAccounts with the accounts matching SearchTargetAccount; on
    /// an invalid response the message is shown and the list keeps its previous contents.
    /// </summary>
    private async Task OnSearchTargetAccountChange()
    {
        try
        {
            using var app = await _services.InitializeAsync();
            var resp = await app.SalesInvoices.SearchAccountsAsync(SearchTargetAccount);

            if (!resp.IsValid)
            {
                _services.DisplayMessage(resp);
                return;
            }

            TargetAccounts.Replace(resp.Model);
        }
        catch (Exception ex)
        {
            _services.LogError("SalesInvoice / FormViewModel / OnSearchTargetAccountChange ", SearchTargetAccount, ex);
        }
    }

    /// <summary>
    /// Works the same way as the target account search, but for marketer accounts, filling
    /// MarketerAccounts from SearchMarketerAccount.
    /// </summary>
    private async Task OnSearchMarketerAccountChange()
    {
        try
        {
            using var app = await _services.InitializeAsync();
            var resp = await app.SalesInvoices.SearchMarketerAccountsAsync(SearchMarketerAccount);

            if (!resp.IsValid)
            {
                _services.DisplayMessage(resp);
                return;
            }

            MarketerAccounts.Replace(resp.Model);
        }
        catch (Exception ex)
        {
            _services.LogError("SalesInvoice / FormViewModel / OnSearchMarketerAccountChange ", SearchMarketerAccount, ex);
        }
    }

    /// <returns>
    /// false ==> should return and stop insertition after that method
    /// true ==> should complete insertion after this method
    /// </returns>
    public async Task<bool> GetItemByBarCodeAsync()
    {
        try
        {
            // IsSearching is reset in the finally block on every exit. SelectedItem is cleared
            // first so a failed or empty lookup leaves no earlier selection behind.
            IsSearching = true;
            SelectedItem = null;

            using var app = await _services.InitializeAsync();
            // The whole SearchItemName text is treated as a barcode, scoped to the selected
            // inventory.
            var resp = await app.SalesInvoices.GetItemByBarCodeAsync(SearchItemName, SelectedInventory.Id);

            if (!resp.IsValid)
            {
                _services.DisplayMessage(resp);
                // Returns true even though nothing was found. Because SelectedItem is null, a
                // following InsertSalesDetailRowAsync with Directinsertion set stops at its first
                // check.
                return true;
            }

            if (resp.Model.Count() == 1)
            {
                SelectedItem = resp.Model.FirstOrDefault();
            }
            else if (resp.Model.Count() > 1)
            {
                // With several matches, it picks the one whose item text equals the search text
                // after trimming, ignoring case. For example, a search for " abc " matches an item
                // valued "ABC".
                var filterByBarCode = resp.Model.FirstOrDefault(m =>
                    string.Equals(m.Item.Value?.Trim(), SearchItemName?.Trim(), StringComparison.OrdinalIgnoreCase));

                if (filterByBarCode is not null)
                {
                    SelectedItem = filterByBarCode;
                }
                else
                {
                    SelectedItem = null;
                    // ItemRows is filled here so that SetSelectedItem can later resolve the item
                    // chosen in the picker by its key.
                    ItemRows.Replace(resp.Model);
                    OpenItemsSameBarcodeView.Invoke(this, ItemsSameBarcodeExtention.ConverSalesModelToKeyValuePair(resp.Model));
                    // The selection is cleared before the picker opens, so only an item chosen in
                    // the same-barcode picker can be inserted by the caller.
                    return true;
                }
            }

            // Reached after a single match or a matching text; loads the units and the available
            // quantity for the found item.
            if (SelectedItem is not null)
            {
                await OnSelectedItemChange();
                return true;
            }

            // Returns false only when the response is valid but has no matches at all.
            return false;
        }
        catch (Exception ex)
        {
            _services.LogError("SalesInvoice / FormViewModel / GetItemByBarCodeAsync ", SearchItemName, ex);
            // An exception is logged and reported as true, just like an invalid response.
            return true;
        }
        finally
        {
            IsSearching = false;
        }
    }

    /// <returns>
    /// false ==> should return and stop insertition after that method
    /// true ==> should complete insertion after this method
    /// </returns>
    private async Task<bool> HandelWeightItemAsync()
    {
        // Splits SearchItemName into a validity flag, the item barcode, the weighed quantity and
        // an error message.
        var (isValidEan, barcode, quantity, error) = Helpers.BarcodeReader.ReadWeightItemBarcode(SearchItemName);
        if (!isValidEan)
        {
            _services.DisplayMessage(error);
            // On an invalid code, the error is shown and focus returns to the item box, and true
            // is returned so the caller does nothing further with this input.
            OnSelectAndFoucsItemCmb();
            return true;
        }

        try
        {
            using var app = await _services.InitializeAsync();
            // The lookup uses the barcode taken from the scanned code, not the full scanned text.
            var resp = await app.SalesInvoices.GetItemByBarCodeAsync(barcode, SelectedInventory.Id);
            if (!resp.IsValid)
            {
                _services.DisplayMessage(resp);
                return true;
            }
            // Only a single match selects an item; otherwise SelectedItem is cleared and the
            // method returns false.
            if (resp.Model.Count() == 1)
            {
                SelectedItem = resp.Model.FirstOrDefault();
            }
            else
            {
                SelectedItem = null;
            }
            if (SelectedItem is null)
            {
                return false;
            }

            // The row uses the item's unit with PiceQuantity 1 and the decoded quantity.
            var salesDetailRow = CreateWeightSalesDetailRowBySelectedItem(quantity);

            // Mirror InsertSalesDetailRowAsync: before adding a standalone weighed line,
            // merge qty into an existing detail row for the same Item key + MeasureUnit.
            if (IsDetailRowExist(salesDetailRow))
            {
                var detailRow = FindExistingDetailRow(salesDetailRow);
                var existMeasureUnit = detailRow.MeasureUnites.Where(mu => mu.Id == detailRow.MeasureUnit.Key)
                    .Select(mu => mu.PiceQuantity).FirstOrDefault();

                // The weight is added to the existing row, and values are recalculated in this
                // order: row total, invoice total, spread of the invoice discount, row net,
                // invoice net. The merge path attaches no batch picks and does not auto-draft.
                detailRow.Quantity += quantity;
                CalculateRowTotalPrice(detailRow);
                CalculateInvoiceTotalValue();
                DistributionInvoiceDiscountOnSalesDetailRows();
                CalculateRowNetValue(detailRow);
                CalculateInvoiceNetValue();
                SelectedSalesDetail = detailRow;
                await ClearItemRowsAsync();

                return true;
            }

            // A new row may get batch picks from the selected inventory for its full quantity
            // before it joins the grid.
            await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, salesDetailRow, salesDetailRow.Quantity);

            SalesDetailRows.Add(salesDetailRow);
            // Only invoice-level totals are recalculated here, because the row was built with its
            // own totals already set.
            CalculateInvoiceTotalValue();
            DistributionInvoiceDiscountOnSalesDetailRows();
            CalculateInvoiceNetValue();

            // Selects the added row by reference so the grid highlights it.
            SelectedSalesDetail = SalesDetailRows.Where(sd => sd == salesDetailRow).FirstOrDefault();

            await ClearItemRowsAsync();
            DisplayNotifyRow();
            CheckCanChangeInventory();

            // An auto-draft runs only when a new weighed row is added, not when it is merged into
            // an existing row.
            await AutoDraftAsync();

            return true;
        }
        catch (Exception ex)
        {
            // Logs ItemBarcode rather than the scanned text, and returns true so the caller stops.
            _services.LogError("SalesInvoice / SecondFormViewModel / HandelWeightItemAsync ", ItemBarcode, ex);
            return true;
        }
    }

    public async Task SetSelectedItem(Core.Shared.KeyValuePair item)
    {
        // Resolves the picker's key against ItemRows, which GetItemByBarCodeAsync filled. If the
        // key is not there, SelectedItem becomes null and OnSelectedItemChange returns at once.
        SelectedItem = ItemRows.Where(i => i.Item.Key == item.Key).FirstOrDefault();
        await OnSelectedItemChange();
    }

    private async Task OnSearchNameOrBarcodeChange()
    {
        try
        {
            using var app = await _services.InitializeAsync();
            // Unlike the barcode lookups, this search still works when no inventory is selected,
            // passing Guid.Empty instead.
            var resp = await app.SalesInvoices.SearchItemAsync(SearchItemName, SelectedInventory?.Id ?? Guid.Empty);

            if (!resp.IsValid)
            {
                _services.DisplayMessage(resp);
                return;
            }

            ItemRows.Replace(resp.Model);

            // The suggestion list is shown only when the search returned at least one item.
            if (ItemRows.Count > 0)
            {
                IsListBoxVisible = true;
            }
            else
            {
                IsListBoxVisible = false;
            }
        }
        catch (Exception ex)
        {
            _services.LogError("SalesInvoice / FormViewModel / OnSearchNameOrBarcodeChange ", SearchItemName, ex);
        }
    }

    // Cancel a running search 
    public async Task AdvancedSearchItemAsync()
    {
        // Each call cancels and disposes the previous call's token source, so only the latest
        // search can reach the database or update the UI.
        _searchCancellationTokenSource?.Cancel();
        _searchCancellationTokenSource?.Dispose();
        _searchCancellationTokenSource = new CancellationTokenSource();
        var cancellationToken = _searchCancellationTokenSource.Token;
        // A superseded search's completion is set to false here. Its own later TrySetResult(true)
        // then has no effect, so waiters on it see false.
        _currentSearchCompletion?.TrySetResult(false);
        var myCompletion = new TaskCompletionSource<bool>();
        _currentSearchCompletion = myCompletion;
        try
        {
            // 1) Debounce: wait before touching UI / hitting DB
            await Task.Delay(350, cancellationToken);
            // Example: three keystrokes within 350 ms start three calls. The first two are
            // cancelled during the delay and only the last one runs the query.
            cancellationToken.ThrowIfCancellationRequested();

            // The item list is cleared only after the debounce survives, so quick typing does not
            // make the list flicker.
            IsSearching = true;
            ItemRows.Clear();
            ItemsCount = 0;

            // 2) Query DB with the token
            using var app = await _services.InitializeAsync();
            // The token is passed to the query so that a newer call can abort it while it is still
            // running.
            var resp = await app.SalesInvoices.AdvancedSearchItemMAsync(
            SearchItemName, SelectedInventory.Id, IncludeZeroQuantities, IncludeSpace, AnyWord, cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();

            if (!resp.IsValid)
            {
                _services.DisplayMessage(resp);
                return;
            }

            ItemRows.Replace(resp.Model);
            ItemsCount = ItemRows.Count;

            if (ItemRows.Count > 0)
            {
                // The first result is preselected so that pressing enter can insert it without any
                // choice from the list.
                SelectedItem = resp.Model.FirstOrDefault();
                CanDisplayItems = true;
            }
            else
            {
                CanDisplayItems = false;
            }
        }
        catch (OperationCanceledException)
        {
            // search took too long (or new search started) → just abandon this one
            return;
        }
        catch (Exception ex)
        {
            // If this is our "cancelled/timeout" situation, don't treat as barcode.
            if (ex is OperationCanceledException || ex is TaskCanceledException)
            {
                return;
            }

            // When the advanced search throws anything other than a cancellation, the text is
            // retried as a barcode. A barcode with no match clears the list.
            if (!await GetItemByBarCodeAsync())
            {
                ItemRows.Clear();
                ItemsCount = 0;
                return;
            }
            // With Directinsertion set, the barcode match is inserted at once and the search state
            // is cleared. Otherwise the selection is left for the user to confirm.
            if (Directinsertion)
            {
                await InsertSalesDetailRowAsync();
                ItemRows.Clear();
                ItemsCount = 0;
                LastItem = null;
            }
        }

        finally
        {
            // This block also runs on the cancellation return. A cancelled search leaves
            // IsSearching as it is, because the newer search now controls it.
            if (!cancellationToken.IsCancellationRequested)
            {
                IsSearching = false;
            }
            myCompletion.TrySetResult(true); // always completes
        }
    }
    public Task WaitForCurrentSearchAsync()
    {
        // Returns the latest search's completion. It completes true when that search finishes,
        // false if a newer call supersedes it first, and at once if no search was ever started.
        return _currentSearchCompletion?.Task ?? Task.CompletedTask;
    }

    public async Task OnSelectedItemChange()
    {
        await Task.CompletedTask;

        if (SelectedItem is null)
        {
            return;
        }

        // Copies the item's units into a new collection bound to the unit selector.
        ItemMeasureUnits = new ObservableCollection<ItemUnitsModel>(SelectedItem.MeasureUnites);

        // The default measure unite will be greater than one
        SelectedItemUnit = ItemMeasureUnits.Where(m => m.PiceQuantity > 1).FirstOrDefault();

        // If not measureunite grater than one so what is the default
        SelectedItemUnit ??= ItemMeasureUnits.FirstOrDefault();

        // The available quantity must be loaded before OnSelectedItemChanged is raised, because
        // the insert checks later rely on it.
        await GetItemAvailableQuantityBeforeAddAsync();

        OnSelectedItemChanged();
    }


    public async Task InsertSalesDetailRowAsync()
    {
        // Returns silently when no unit is selected, or when there is no item while
        // Directinsertion is on.
        if ((SelectedItem is null && Directinsertion) || SelectedItemUnit is null)
        {
            return;
        }
        if (InsertQuantity <= 0)
        {
            _services.DisplayMessage(Messages.QuantityShouldBeMoreThanZero);
            OnSelectedItemChanged();
            return;
        }

        // A zero price is allowed only after the user confirms it.
        if (NewPrice == 0 && !_services.Confirm(Messages.SalesPriceEqulaZero))
        {
            return;
        }

        try
        {
            // Refreshes _searchItemAvailableQuantity, which every stock check below compares
            // against.
            await GetItemAvailableQuantityBeforeAddAsync();

            // With no stock left, the user is offered other items from the same group instead.
            if (_searchItemAvailableQuantity == 0)
            {
                await GetOtherItemsInGroupBeforeAddAsync();
                CheckCanChangeInventory();
                return;
            }

            if (SelectedItemUnit is null)
            {
                return;
            }

            // The requested amount in pieces is PiceQuantity times InsertQuantity. Example: 2
            // boxes of 12 is 24, which is more than 20 available, so all items in the group are
            // offered.
            var existMeasureUnit = SelectedItemUnit.PiceQuantity;
            if ((existMeasureUnit * InsertQuantity) > _searchItemAvailableQuantity)
            {
                await GetAllItemsInGroupBeforeAddAsync();
                CheckCanChangeInventory();
                return;
            }

            var salesDetailRow = CreateSalesDetailRowWithSameSelectedItemUnit();
            // Quantity of this item already on the invoice, which is subtracted from the stock
            // before the final check.
            var existItemQuantity = TryGetExistItemQuantity(salesDetailRow.Item.Key);

            if (existItemQuantity >= _searchItemAvailableQuantity)
            {
                await GetOtherItemsInGroupBeforeAddAsync();
                return;
            }
            else
            {
                // Example: with 30 available and 12 already on the invoice, 18 pieces remain for
                // this insert.
                var availableQuantityForSearchItem = _searchItemAvailableQuantity - existItemQuantity;

                if (existMeasureUnit > 1)
                {
                    // For box units, the remaining pieces are converted by
                    // GetAvailableQuantityInBoxUnit, and the result is compared with the number of
                    // boxes requested.
                    if (GetAvailableQuantityInBoxUnit(availableQuantityForSearchItem, existMeasureUnit) >= InsertQuantity)
                    {
                        salesDetailRow.Quantity = InsertQuantity;
                    }
                    else
                    {
                        await GetAllItemsInGroupBeforeAddAsync();
                        CheckCanChangeInventory();
                        return;
                    }
                }
                else
                {
                    // For single-piece units, the remaining pieces are compared directly. For
                    // example, 18 remaining allows an insert of 5.
                    if (availableQuantityForSearchItem >= InsertQuantity)
                    {
                        salesDetailRow.Quantity = InsertQuantity;
                    }
                    else
                    {
                        await GetAllItemsInGroupBeforeAddAsync();
                        CheckCanChangeInventory();
                        return;
                    }
                }

            }


            // A row with the same item and unit is merged into the existing row; otherwise the new
            // row gets batch picks and is added, and the notify row is shown.
            if (IsDetailRowExist(salesDetailRow))
            {
                await AddExistSalesDetailRowAsync(salesDetailRow);
            }
            else
            {
                await BatchSelectionDialog.TryAttachBatchPicksAsync(_services, SelectedInventory.Id, salesDetailRow, salesDetailRow.Quantity);

                await AddSalesDetailRowAsync(salesDetailRow);

                DisplayNotifyRow();
            }

            // Clears the search results, the unit and the quantity, then returns focus to the item
            // box for the next entry.
            await ClearItemRowsAsync();
            ClearItemMeasureUnitAndQuantity();
            CheckCanChangeInventory();

            OnSelectAndFoucsItemCmb();

            await Task.CompletedTask;


        }
        catch (Exception ex)
        {
            _services.LogError("SalesInvoice / SecondFormViewModel / InsertSalesDetailRowAsync ", SelectedItem, ex);
        }

        // LastItem is reset after a completed insert or a logged exception, but not on any of the
        // early returns above.
        LastItem = null;
        await Task.CompletedTask;
    }

    private SalesInvoiceDetail.InputDetailGridRow CreateWeightSalesDetailRowBySelectedItem(decimal quantity)
    {
        // Weighed rows always use the item's unit with PiceQuantity 1. The price is adjusted for
        // the target account, and totals are price times weight. Example: price 20 and weight 1.5
        // give 30.
        var measureUnit = SelectedItem.MeasureUnites.Where(m => m.PiceQuantity == 1).FirstOrDefault();
        var convertedPrice = CommissionHelper.CalculateSalePrice(SelectedTargetAccount, NewPrice, measureUnit);

        return new SalesInvoiceDetail.InputDetailGridRow()
        {
            Item = SelectedItem.Item,
            MeasureUnit = new Core.Shared.KeyValuePair() { Key = measureUnit.Id, Value = measureUnit.Name },
            Quantity = quantity,
            Price = convertedPrice,
            TotalPrice = convertedPrice * quantity,
            Reduction = 0,
            InvoicePercentageReduction = 0,
            NetValue = convertedPrice * quantity,
            MeasureUnites = SelectedItem.MeasureUnites,
            IsAlertInSale = SelectedItem.IsAlertInSale
        };
    }

    private SalesInvoiceDetail.InputDetailGridRow CreateSalesDetailRowByModel(GroupItemSalesModel model)
    {
        // Builds a one-piece row for a group item chosen instead of the searched item, priced from
        // NewPrice for the target account.
        var measureUnit = model.MeasureUnites.Where(m => m.PiceQuantity == 1).FirstOrDefault();
        var convertedPrice = CommissionHelper.CalculateSalePrice(SelectedTargetAccount, NewPrice, measureUnit);
               
        return new SalesInvoiceDetail.InputDetailGridRow()
        {
            Item = model.Item,
            MeasureUnit = new Core.Shared.KeyValuePair() { Key = measureUnit.Id, Value = measureUnit.Name },
            Quantity = 1,
            Price = convertedPrice,
            TotalPrice = convertedPrice,
            Reduction = 0,
            InvoicePercentageReduction = 0,
            NetValue = convertedPrice,
            MeasureUnites = model.MeasureUnites,
            IsAlertInSale = model.IsAlertInSale
        };
    }

    private SalesInvoiceDetail.InputDetailGridRow CreateSalesDetailRowByModelInBoxUnit(GroupItemSalesModel model)
    {
        // Like the single-piece builder, but it takes the first unit whose PiceQuantity is not 1,
        // so the row holds one box.
        var measureUnit = model.MeasureUnites.Where(m => m.PiceQuantity != 1).FirstOrDefault();
        var convertedPrice = CommissionHelper.CalculateSalePrice(SelectedTargetAccount, NewPrice, measureUnit);

        return new SalesInvoiceDetail.InputDetailGridRow()
        {
            Item = model.Item,
            MeasureUnit = new Core.Shared.KeyValuePair() { Key = measureUnit.Id, Value = measureUnit.Name },
            Quantity = 1,
            Price = convertedPrice,
            TotalPrice = convertedPrice,
            Reduction = 0,
            InvoicePercentageReduction = 0,
            NetValue = convertedPrice,
            MeasureUnites = model.MeasureUnites,
            IsAlertInSale = model.IsAlertInSale
        };
    }

    private InputDetailGridRow CreateSalesDetailRowWithSameSelectedItemUnit()
    {
        // Uses the unit the user selected and records its PiceQuantity as QuantityMeasureUnit. The
        // quantity of 1 is replaced by InsertQuantity before InsertSalesDetailRowAsync adds the
        // row.
        var measureUnit = SelectedItemUnit;
        var convertedPrice = CommissionHelper.CalculateSalePrice(SelectedTargetAccount, NewPrice, measureUnit);

        return new SalesInvoiceDetail.InputDetailGridRow()
        {
            Item = SelectedItem.Item,
            MeasureUnit = new Core.Shared.KeyValuePair() { Key = measureUnit.Id, Value = measureUnit.Name },
            Quantity = 1,
            Price = NewPrice,
            TotalPrice = NewPrice,
            Reduction = 0,
            InvoicePercentageReduction = 0,
            NetValue = NewPrice,
            MeasureUnites = SelectedItem.MeasureUnites,
            IsAlertInSale = SelectedItem.IsAlertInSale,
            QuantityMeasureUnit = SelectedItemUnit.PiceQuantity
        };
    }

    private async Task OnSelectedSalesDetailChange()
    {
        // Refreshes the available quantity whenever the selected detail row changes.
        await GetItemAvailableQuantityAsync();
    }

    public void SetVisibiltyEditQuantity()
    {
        // Finds the row's current unit by its key among the row's own units; the box-quantity
        // editor is shown only when that unit holds more than one piece.
        var measureUnit = SelectedSalesDetail.MeasureUnites.FirstOrDefault(d => d.Id == SelectedSalesDetail.MeasureUnit.Key);

        if (measureUnit.PiceQuantity > 1)
        {
            IsMeasureUnitEditQuantityVisbilty = true;
        }
        else
        {
            IsMeasureUnitEditQuantityVisbilty = false;
        }
    }
    #endregion


}
