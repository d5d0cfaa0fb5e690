/*
 * Sales-invoice lookups, plus private helpers for allocating batch stock, returning stock and
 * posting account ledger entries. Each public lookup first checks a permission through _validation
 * and returns that validator's Response on failure; otherwise it queries UnitOfWork and wraps the
 * result in Success. The returned-batch helpers share a dictionary keyed by item id:
 * TrackReturnedBatch fills it, MergeReturnedBatches adds its batches to queried candidates, and
 * ConsumeReturnedBatchesFirst draws stock from them before other batches. The two
 * FixAccountBalance methods turn a signed amount into one AccountDetail, which
 * AddWalletStampedDetailAsync stamps with a wallet and stores.
 */
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Application.Validations.SalesInvoices;
using IxdaLor.ERP.Application.Dtos.Send.Wallets.V1;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using static IxdaLor.ERP.Core.Shared.Common.ResponseTools;
using ExtendOutputModel = IxdaLor.ERP.Core.Models.SalesInvoice.ExtendOutputModel;

namespace IxdaLor.ERP.Application.Business.SalesInvoices
{
    public partial class SalesInvoiceBusiness : Business, ISalesInvoiceBusiness
    {
        /// <summary>
        /// Item-name search for the sales screen; the name and the three flags are passed unchanged
        /// to the inventory-details repository, which does all the matching.
        /// </summary>
        public async Task<Response<IEnumerable<SalesModel>>> AdvancedSearchItemMAsync
            (string name, Guid inventoryId, bool includeZeroQuantities, bool IncludeSpace, bool AnyWord,
           CancellationToken cancellationToken = default)
        {
            // The permission check comes before any query, so a caller without AddSalesInvoice
            // gets the validator's failure response and nothing is read.
            if (!await _validation.IsCorrectAsync(EnumPermission.AddSalesInvoice))
            {
                return _validation.Response;
            }

             var res = await UnitOfWork.InventoryDetails.GetItemsByNameAsync(name, inventoryId, includeZeroQuantities, IncludeSpace, AnyWord, cancellationToken);
            return Success(res);
        }



        /// <summary>
        /// Runs the same permission check and the same repository call with the same arguments as
        /// AdvancedSearchItemMAsync.
        /// </summary>
        public async Task<Response<IEnumerable<SalesModel>>> AdvancedSearchItemMAsyncV2
            (string name, Guid inventoryId, bool includeZeroQuantities, bool IncludeSpace, bool AnyWord,
               CancellationToken cancellationToken = default)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddSalesInvoice))
            {
                return _validation.Response;
            }

            var res = await UnitOfWork.InventoryDetails.GetItemsByNameAsync(name, inventoryId, includeZeroQuantities, IncludeSpace, AnyWord, cancellationToken);
            return Success(res);
        }

    

        /// <summary>
        /// Search by origin number within one inventory, guarded by the same AddSalesInvoice check.
        /// </summary>
        public async Task<Response<IEnumerable<SalesModel>>> AdvancedSearchOrigenNumberAsync(string name, Guid inventoryId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddSalesInvoice))
            {
                return _validation.Response;
            }

            return Success(await UnitOfWork.InventoryDetails.AdvancedSearchOrigenNumberAsync(name, inventoryId));
        }


        /// <summary>
        /// Barcode lookup; AsItem.SalesModel tells the item repository to project matches into
        /// SalesModel for the given inventory.
        /// </summary>
        public async Task<Response<IEnumerable<SalesModel>>> GetItemByBarCodeAsync(string itemBarcode, Guid inventoryId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddSalesInvoice))
            {
                return _validation.Response;
            }

            var itemsBarCode = await UnitOfWork.Item.GetItemsByBarCodeAsync<SalesModel>(itemBarcode, inventoryId,
                AsItem.SalesModel);

            return Success(itemsBarCode);
        }


        /// <summary>
        /// Splits an item's available stock in one inventory into whole boxes and leftover pieces,
        /// using the item's box size.
        /// </summary>
        public async Task<Response<ItemQuantityModel>> GetItemAvailableQuantityAsync(Guid inventoryId, Guid itemId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddSalesInvoice))
            {
                return _validation.Response;
            }

            var result = await UnitOfWork.InventoryDetails.GetItemAvailableQuantityAsync(inventoryId, itemId);

            // The box size is the number of pieces per box; zero or less means the item has no box
            // unit.
            var GetBoxQuantity = await UnitOfWork.ItemMeasureUnit.GetBoxSizeQuantityAsync(itemId);

            // Example: 27 available with a box size of 12 gives BoxQuantity 2 and PiceQuantity 3;
            // with no box size, PiceQuantity is all 27 and BoxQuantity is 0.
            var ava = new ItemQuantityModel()
            {
                AvailableQuantity = result,
                PiceQuantity = GetBoxQuantity > 0 ? result % GetBoxQuantity : result,
                BoxQuantity = (int)(GetBoxQuantity > 0 ? result / GetBoxQuantity : 0)
            };

            return Success(ava);
        }


        /// <summary>
        /// Lists the other items in the group of the given item; item.Key is the item id and
        /// item.Value is its display name, used only in error messages.
        /// </summary>
        public async Task<Response<List<GroupItemSalesModel>>> GetOtherItemsInGroupAsync(Guid inventoryId,
            KeyValuePair item)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddSalesInvoice))
            {
                return _validation.Response;
            }

            var groupId = await UnitOfWork.ItemGroupItems.GetItemGroupIdAsync(item.Key);
            // An empty group id means the item belongs to no group, which is reported as a bad
            // request naming the item.
            if (groupId == Guid.Empty)
            {
                return Fail(state: ResponseState.BadRequest,
                    message: string.Format(Messages.ProductNotHaveGroup, item.Value));
            }

            // The item itself is excluded by passing its id, so an empty list means the group has
            // no other items in this inventory.
            var othersInGroup = await UnitOfWork.ItemGroupItems.GetOtherItemsInGroupAsync(groupId, inventoryId, item.Key);
            if (othersInGroup.Count == 0)
            {
                return Fail(state: ResponseState.BadRequest,
                    message: string.Format(Messages.ItemGroupItemsNotAvailable, item.Value));
            }

            foreach (var i in othersInGroup)
            {
                // The box size is the piece count of the first measure unit holding more than one
                // piece; it is 0 when no such unit exists.
                var boxSize = i.MeasureUnites
                    .Where(mu => mu.PiceQuantity > 1)
                    .Select(mu => mu.PiceQuantity)
                    .FirstOrDefault();

                // Example: 25 available with a box size of 10 gives 2 boxes and 5 loose pieces;
                // with box size 0, all 25 count as pieces and BoxQuantity is 0.
                i.PiceQuantity = boxSize > 0 ? i.AvailableQuantity % boxSize : i.AvailableQuantity;
                i.BoxQuantity = boxSize > 0 ? i.AvailableQuantity / boxSize : 0;
            }

            return Success(othersInGroup);
        }


        /// <summary>
        /// Same as GetOtherItemsInGroupAsync, but the list includes the given item itself.
        /// </summary>
        public async Task<Response<List<GroupItemSalesModel>>> GetAllItemsInGroupAsync(Guid inventoryId,
            KeyValuePair item)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddSalesInvoice))
            {
                return _validation.Response;
            }

            Guid groupId = await UnitOfWork.ItemGroupItems.GetItemGroupIdAsync(item.Key);

            if (groupId == Guid.Empty)
            {
                return Fail(state: ResponseState.BadRequest,
                    message: string.Format(Messages.ProductNotHaveGroup, item.Value));
            }

            // The group query is limited to the given inventory, so an empty result fails with the
            // not-available message even though the group exists.
            var othersInGroup = await UnitOfWork.ItemGroupItems.GetAllItemsInGroupAsync(groupId, inventoryId);

            if (othersInGroup.Count == 0)
            {
                return Fail(state: ResponseState.BadRequest,
                    message: string.Format(Messages.ItemGroupItemsNotAvailable, item.Value));
            }

            // The box and piece split works as in GetOtherItemsInGroupAsync, for example 25
            // available in boxes of 10 gives 2 boxes and 5 pieces.
            foreach (var i in othersInGroup)
            {
                var boxSize = i.MeasureUnites
                    .Where(mu => mu.PiceQuantity > 1)
                    .Select(mu => mu.PiceQuantity)
                    .FirstOrDefault();

                i.PiceQuantity = boxSize > 0 ? i.AvailableQuantity % boxSize : i.AvailableQuantity;
                i.BoxQuantity = boxSize > 0 ? i.AvailableQuantity / boxSize : 0;
            }

            return Success(othersInGroup);
        }


        /// <summary>
        /// Loads one invoice in its extended output shape; a missing invoice is returned as a bad
        /// request rather than an empty success.
        /// </summary>
        public async Task<Response<ExtendOutputModel>> GetSalesInvoiceAsync(Guid salesInvoiceId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddSalesInvoice))
            {
                return _validation.Response;
            }

            var res = await UnitOfWork.SalesInvoices
                .GetSalesInvoiceAsync(salesInvoiceId);

            if (res is null)
            {
                return Fail(state: ResponseState.BadRequest,
                    message: Messages.SaleInvoiceNotFound);
            }

            return Success(res);
        }

        /// <summary>
        /// Returns the items of one fast menu already projected as SalesModel for the sales screen.
        /// </summary>
        public async Task<Response<List<SalesModel>>> GetItemsByFastMenuIdAsync(Guid id)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddSalesInvoice))
            {
                return _validation.Response;
            }

            var res = await UnitOfWork.FastMenuItem.GetItemsAsSalesModelByFastMenuId(id);

            return Success(res);
        }

        /// <summary>
        /// Unlike the lookups above, this one requires EditSalesInvoice, not AddSalesInvoice.
        /// </summary>
        public async Task<Response<IEnumerable<SaleDetailExportModel>>> GetSalesDetailsAsync(Guid invoiceId)
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.EditSalesInvoice))
            {
                return _validation.Response;
            }

            return Success(await UnitOfWork.SalesDetails.GetByInvoiceIdAsync(invoiceId));
        }

        /// <summary>
        /// Records that a quantity of an item went back into a batch, so later allocations for the
        /// same item can draw from that batch first.
        /// </summary>
        private static void TrackReturnedBatch(
            Dictionary<Guid, List<ReturnedBatch>> returned,
            Guid itemId,
            InventoryDetail batch,
            decimal quantity)
        {
            // A null batch or a zero or negative quantity is ignored, so no empty entries are
            // created.
            if (batch is null || quantity <= 0m)
                return;

            if (!returned.TryGetValue(itemId, out var list))
                returned[itemId] = list = new();

            // Batches are matched with ==, so returning into the same batch twice adds to one
            // entry instead of creating a second one.
            var existing = list.FirstOrDefault(b => b.Batch == batch);
            if (existing is null)
                list.Add(existing = new ReturnedBatch(batch));

            existing.Add(quantity);
        }

        /// <summary>
        /// Builds the candidate batch list for an item: the queried batches in their own order,
        /// then any tracked returned batches not already among them.
        /// </summary>
        private static IEnumerable<InventoryDetail> MergeReturnedBatches(
            IEnumerable<InventoryDetail> queried,
            Dictionary<Guid, List<ReturnedBatch>> returned,
            Guid itemId)
        {
            // The query is copied into a new list, so the caller's sequence is left as it is and
            // is enumerated only once.
            var files = queried.ToList();

            if (returned.TryGetValue(itemId, out var list))
                files.AddRange(list.Select(b => b.Batch).Where(b => !files.Contains(b)));

            return files;
        }

        /// <summary>
        /// Satisfies as much of requiredQuantity as possible from batches tracked as returned for
        /// the item, and returns what is still needed.
        /// </summary>
        private static decimal ConsumeReturnedBatchesFirst(
            Dictionary<Guid, List<ReturnedBatch>> returned,
            Guid itemId,
            decimal requiredQuantity,
            List<SalesDetailLocation> locations)
        {
            // With no tracked batches for the item, the full required quantity is returned for the
            // caller to take from other batches.
            if (!returned.TryGetValue(itemId, out var list))
                return requiredQuantity;

            decimal remaining = requiredQuantity;

            foreach (var returnedBatch in list)
            {
                if (remaining <= 0m)
                    break;

                // Each take is capped by the tracked returned amount, the batch's current stock
                // and the amount still needed. Example: need 10, tracked 4, available 6 gives a
                // take of 4, leaving 6.
                var quantity = Math.Min(Math.Min(returnedBatch.Quantity, returnedBatch.Batch.AvailableQuantity), remaining);
                if (quantity <= 0m)
                    continue;

                // Stock is reduced and the tracked amount is lowered together, so a later call for
                // the same item cannot take the same returned quantity again.
                returnedBatch.Batch.DecrementQuantity(quantity);
                returnedBatch.Take(quantity);
                // Location numbers continue from the list's current count, so they follow any
                // locations already added.
                locations.Add(new SalesDetailLocation(returnedBatch.Batch, quantity, locations.Count + 1));
                remaining -= quantity;
            }

            return remaining;
        }



        /// <summary>
        /// Puts back into inventory the part of each sale location not yet recovered. Example:
        /// Quantity 5 and RecoveredQuantity 2 returns 3 to that batch.
        /// </summary>
        private void RecoverSalesDetails(List<SalesInvoiceDetail> salesInvoiceDetails)
        {
            foreach (var salesInvoiceDetail in salesInvoiceDetails)
            {
                var query = salesInvoiceDetail.SalesDetailLocations.Where(dl => dl.Quantity > dl.RecoveredQuantity);
                foreach (var detailLocation in query)
                {
                    var availableQunatity = detailLocation.Quantity - detailLocation.RecoveredQuantity;
                    detailLocation.InventoryDetail.InecrementQuantity(availableQunatity);
                }
            }
        }

        /// <summary>
        /// Removes each detail's locations through the repository, one awaited call per detail;
        /// ToList passes a snapshot of the location collection.
        /// </summary>
        private async Task RemoveSalesDetailLocations(List<SalesInvoiceDetail> removedSalesDetails)
        {
            foreach (var item in removedSalesDetails)
            {
                await UnitOfWork.SalesDetails.RemoveSalesDetailLocations(item.SalesDetailLocations.ToList());
            }
        }


        /// <summary>
        /// Single-detail form of RecoverSalesDetails; ToList forces the Select to run, since
        /// without it RecoverAllQuantity would never be called and no stock would be returned.
        /// </summary>
        private SalesInvoiceDetail RecoverSalesDetail(SalesInvoiceDetail salesInvoiceDetail)
        {
            var query = salesInvoiceDetail.SalesDetailLocations.Where(dl => dl.Quantity > dl.RecoveredQuantity)
                .Select(dl => RecoverAllQuantity(dl)).ToList();
            return salesInvoiceDetail;
        }


        /// <summary>
        /// Returns the outstanding quantity of one location to its batch and hands back the same
        /// location, so it can be used inside a Select.
        /// </summary>
        private SalesDetailLocation RecoverAllQuantity(SalesDetailLocation detailLocation)
        {
            var availableQunatity = detailLocation.Quantity - detailLocation.RecoveredQuantity;
            detailLocation.InventoryDetail.InecrementQuantity(availableQunatity);
            return detailLocation;
        }


        /// <summary>
        /// Posts a signed amount to an account: a positive value becomes a debit described by
        /// debtorMessage, a negative one a credit described by creditorMessage. Example: -150 gives
        /// creditor 150, debtor 0 and ProcessType Creditor.
        /// </summary>
        private async Task FixAccountBalanceForCreditorAfterUpdate(
            int invoiceNumber,
            Account targetAccount,
            decimal newValue,
            string debtorMessage,
            string creditorMessage,
            OperationType operationType,
            User user,
            DateTime operationDate)
        {
            var calculateBalanceValue = newValue;

            // A zero amount posts nothing, so no ledger entry with zero on both sides is created.
            if (calculateBalanceValue == 0)
            {
                return;
            }

            var model = new CalculateBalanceModel()
            {
                AccountId = targetAccount.Id,
                ProcessType = calculateBalanceValue > 0 ? AccountNature.Debtor : AccountNature.Creditor,
                Value = Math.Abs(calculateBalanceValue),
            };
            // The new balance and the next entry number are read before the entry is added, so
            // they reflect the ledger as it stands now.
            var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(model);
            var targetNewNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);

            var debtor = calculateBalanceValue > 0 ? Math.Abs(calculateBalanceValue) : 0;
            var creditor = calculateBalanceValue < 0 ? Math.Abs(calculateBalanceValue) : 0;

            var description = calculateBalanceValue > 0 ? debtorMessage : creditorMessage;

            var detail = new AccountDetail(
                number: targetNewNumber,
                debtor: debtor,
                creditor: creditor,
                description,
                operationType: operationType,
                operationNumber: invoiceNumber,
                targetNewBalance,
                account: targetAccount,
                user,
                departmentId: CurrentUser.CurrentBranchId.Value,
                operationDate: operationDate);

            await AddWalletStampedDetailAsync(detail);
        }

        /// <summary>
        /// Mirror of FixAccountBalanceForCreditorAfterUpdate: a positive value becomes a credit
        /// described by creditorMessage and a negative one a debit. Example: 200 gives creditor 200
        /// and ProcessType Creditor.
        /// </summary>
        private async Task FixAccountBalanceForDebtorAfterUpdate(
            int invoiceNumber,
            Account targetAccount,
            decimal newValue,
            string debtorMessage,
            string creditorMessage,
            OperationType operationType,
            User user,
            DateTime operationDate)
        {
            var calculateBalanceValue = newValue;

            if (calculateBalanceValue == 0)
            {
                return;
            }

            var model = new CalculateBalanceModel()
            {
                AccountId = targetAccount.Id,
                ProcessType = calculateBalanceValue > 0 ? AccountNature.Creditor : AccountNature.Debtor,
                Value = Math.Abs(calculateBalanceValue),
            };
            var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(model);
            var targetNewNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);

            // The sides are swapped compared with the creditor version, matching the inverted
            // ProcessType set above.
            var debtor = calculateBalanceValue < 0 ? Math.Abs(calculateBalanceValue) : 0;
            var creditor = calculateBalanceValue > 0 ? Math.Abs(calculateBalanceValue) : 0;

            var description = calculateBalanceValue < 0 ? debtorMessage : creditorMessage;

            var detail = new AccountDetail(
                number: targetNewNumber,
                debtor: debtor,
                creditor: creditor,
                description,
                operationType: operationType,
                operationNumber: invoiceNumber,
                targetNewBalance,
                account: targetAccount,
                user,
                departmentId: CurrentUser.CurrentBranchId.Value,
                operationDate: operationDate);

            await AddWalletStampedDetailAsync(detail);
        }

        /// <summary>
        /// Every ledger entry from the two methods above goes through here: it gets the account's
        /// wallet, created if needed, and a department before it is stored.
        /// </summary>
        private async Task AddWalletStampedDetailAsync(AccountDetail detail)
        {
            var wallet = await UnitOfWork.WalletResolver.EnsureDenarWalletAsync(detail.Account);
            // The wallet id is set before AddAsync, so the stored entry already carries it.
            detail.SetWalletId(wallet.Id);

            if (!detail.DepartmentId.HasValue)
            {
                detail.SetDepartmentId(CurrentUser.CurrentBranchId.Value);
            }

            await UnitOfWork.AccountDetails.AddAsync(detail);

            if (UnitOfWork.IsEventSourcingEnabled)
            {
                // Publishing happens only after the entry is added, and only when event sourcing
                // is switched on for this unit of work.
                await WalletTransactionPublisher.PublishTransactionAsync(detail, wallet, CurrentUser, UnitOfWork);
            }
        }
    }
}
