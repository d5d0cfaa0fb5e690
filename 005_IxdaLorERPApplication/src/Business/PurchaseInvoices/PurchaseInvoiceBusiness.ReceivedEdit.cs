/*
 * Applies an edit to the receiving (goods receipt) stage of a purchase invoice and returns the
 * mapped invoice with its expenses, document record and, when present, the updated memorandum and
 * voucher. When the invoice is confirmed, accounting artifacts are first created or updated
 * through the Auto* helpers before any receipt data is written. The receipt itself (expenses,
 * document record, purchase expense, inventory movement and related records) is then written
 * inside a database transaction on the shared context. The invoice's new ReceivingInvoiceId and
 * Status are only written in a batch update after that transaction commits, because the invoice is
 * read untracked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Core.Data;
using IxdaLor.ERP.Core.Interfaces.Business;
using IxdaLor.ERP.Core.Interfaces.Repositories;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Paging;
using IxdaLor.ERP.Core.Queries;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Commands.PurchaseInvoices;
using IxdaLor.ERP.Core.Commands.AccountComponent;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Vouchers;
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.Memorandums;
using IxdaLor.ERP.Core.Entities.ItemComponent.ItemMovements;
using IxdaLor.ERP.Core.Entities.Inventories;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core.Entities.ItemComponent;

namespace IxdaLor.ERP.Application.Business.PurchaseInvoices
{
    /// <summary>
    /// Business service for PurchaseInvoice (فاکتور های خرید)
    /// Inherits from Business base class for common functionality
    /// </summary>
    public partial class PurchaseInvoiceBusiness : Business
    {
        /// <summary>
        /// Returns a failed Response for validation or lookup problems and for any failing helper
        /// call; unexpected exceptions are rethrown after the shared response field is set to a
        /// failure message.
        /// </summary>
        public async Task<Response<OutputModel>> ReceivedEditAsync(Guid id, ReceivedEditModel model)
        {
            try
            {
                if (model is null)
                    return Response<OutputModel>.Fail("اطلاعات پذیرش نامعتبر است");

                // The invoice is loaded without tracking, so the changes made to it later are not
                // saved by the context and have to be written explicitly after commit.
                var existing = await _context.Set<PurchaseInvoice>()
                    .AsNoTracking()
                    .FirstOrDefaultAsync(p => p.Id == id.ToString());

                if (existing is null)
                    return Response<OutputModel>.Fail("فاکتور کفاله مورد نظر یافت نشد.");

                // An invoice already in Modification status is rejected before any accounting or
                // receipt work starts.
                if (existing.Status == PurchaseInvoiceStatus.Modification)
                    return Response<OutputModel>.Fail("عملیات حسابداری صورت نگرفته است.");

                if (existing.Status == PurchaseInvoiceStatus.Confirmed)
                {
                    // A confirmed invoice with no VoucherId has no accounting yet. Cheques,
                    // voucher and memorandum are then created in that order, and the first failure
                    // stops the chain.
                    var entityId = existing.VoucherId;
                    var needsCreationAndConfirm = string.IsNullOrWhiteSpace(entityId);

                    if (needsCreationAndConfirm)
                    {
                        var creationCheques = await AutoChequesCreationAsync(existing);
                        if (!creationCheques.Success)
                        {
                            var failed = Response<OutputModel>.Fail(creationCheques.Error!);
                            failed.Message = $"{creationCheques.Message}";
                            return failed;
                        }

                        var creationVoucher = await AutoVoucherCreationAsync(existing);
                        if (!creationVoucher.Success)
                        {
                            var failed = Response<OutputModel>.Fail(creationVoucher.Error!);
                            failed.Message = $"{creationVoucher.Message}";
                            return failed;
                        }

                        var creationMemo = await AutoMemorandumCreationAsync(existing);
                        if (!creationMemo.Success)
                        {
                            var failed = Response<OutputModel>.Fail(creationMemo.Error!);
                            failed.Message = $"{creationMemo.Message}";
                            return failed;
                        }
                    }
                }

                // Both flags are taken before ReceivingInvoiceId is overwritten below, so isNew
                // distinguishes a first receipt (no receiving id yet) from a re-edit of an earlier
                // one.
                var isConfirmed = existing.Status == PurchaseInvoiceStatus.Confirmed;
                var receivingInvoiceId = existing.ReceivingInvoiceId;
                var isNew = string.IsNullOrWhiteSpace(receivingInvoiceId);

                Memorandum? memorandum = null;
                Voucher? voucher = null;

                // Only a re-edit of a confirmed invoice updates existing accounting. The
                // memorandum is updated first because the voucher update takes the updated
                // memorandum as input; both results are kept for the output model.
                if (isConfirmed && !isNew)
                {
                    var updateMemo = await AutoMemorandumUpdateAsync(existing);
                    if (!updateMemo.Success)
                    {
                        var failed = Response<OutputModel>.Fail(updateMemo.Error!);
                        failed.Message = $"{updateMemo.Message}";
                        return failed;
                    }
                    else
                    {
                        memorandum = updateMemo.Data!;
                    }

                    var updateVoucher = await AutoVoucherUpdateAsync(updateMemo.Data!, existing);
                    if (!updateVoucher.Success)
                    {
                        var failed = Response<OutputModel>.Fail(updateVoucher.Error!);
                        failed.Message = $"{updateVoucher.Message}";
                        return failed;
                    }
                    else
                    {
                        voucher = updateVoucher.Data!;
                    }
                }

                // The invoice's own id becomes its receiving invoice id, so the expense, document
                // and movement records below are keyed to this invoice.
                receivingInvoiceId = id.ToString();
                existing.ReceivingInvoiceId = receivingInvoiceId;
                try
                {
                    await _context.BeginTransactionAsync();
                    var operationType = "ویرایش پذیرش";
                    if (isConfirmed)
                    {
                        // Confirmed invoices drop back to Modification status, and the automatic
                        // operation title replaces the default edit title used in the main
                        // operation description.
                        existing.Status = PurchaseInvoiceStatus.Modification;
                        operationType = GetAddedAutoOperation();
                    }
                    // When expenses are supplied, they are inserted against the receiving id, and
                    // the edit flag is set only when this is not the first receipt; a null result
                    // means none were supplied.
                    var exp = model.ItemReceiveExpenses is not null
                        ? await AutoInsertItemReceiveExpensesAsync(receivingInvoiceId, model.ItemReceiveExpenses, "reference", isEditReceived: !isNew)
                        : null;
                    if (exp is not null && !exp.Success)
                    {
                        var failed = Response<OutputModel>.Fail(exp.Error!);
                        failed.Message = $"{exp.Message}";
                        return failed;
                    }
                    // The warehouse is looked up before the purchase expense is built, and an
                    // unknown InventoryId ends the call with a failure.
                    var warehouse = await _context.Set<ERP.Core.Entities.Inventory>().FirstOrDefaultAsync(i => i.Id == model.InventoryId);
                    if (warehouse is null)
                        return Response<OutputModel>.Fail("انبار مورد نظر یافت نشد.");

                    // Only the first entry of PurchaseExpenses is used; its ExpenseId selects the
                    // expense definition whose IsCash flag is copied onto the model.
                    var purchaseExpenses = model.PurchaseExpenses?.First();
                    var expenseResult = await _context.Set<Core.Entities.Expenses.Expense>()
                        .SingleOrDefaultAsync(x => x.Id == purchaseExpenses!.ExpenseId);

                    if (expenseResult is null)
                        return Response<OutputModel>.Fail("بهای مورد نظر یافت نشد.");

                    var titleCinfirm = operationType;
                    if (model.MainOperation is not null)
                        model.MainOperation.Description = $"{titleCinfirm} {existing.Code}";

                    // When no recipient is given, it defaults to the supplier's first and last
                    // name.
                    if (model.Recipient is null)
                        model.Recipient = $"{existing!.SupplierFirstName} {existing!.SupplierLastName}";

                    model.IsCash = expenseResult.IsCash;

                    // The purchase expense gets an InventoryId only when the selected expense is
                    // cash; otherwise it is null. Its date is today's local date in yyyy-MM-dd
                    // form.
                    var purchaseModel = new PurchaseExpense()
                    {
                        Amount = model.Amount,
                        Date = DateTime.Now.ToString("yyyy-MM-dd"),
                        Description = model.Description,
                        ExpenseId = purchaseExpenses!.ExpenseId,
                        InventoryId = expenseResult.IsCash is true ? model.InventoryId : null,
                        MainOperation = model.MainOperation,
                        OperationsBankAccountId = model.OperationsBankAccountId,
                        Recipient = model.Recipient,
                        InventoryExitNumeric = model.InventoryExitNumeric,
                        IsBarter = model.IsBarter,
                        IsCash = model.IsCash,
                        PublicType = model.PublicType,
                        IsPublic = model.IsPublic,
                        OperationType = OperationTypes.Received
                    };

                    // The document record is inserted under the fiscalSettlement key, using the
                    // same first-receipt/edit flag as the expenses.
                    var doc = model.DocumentRecord is not null
                        ? await AutoInsertDocumentRecordAsync(receivingInvoiceId, model.DocumentRecord, "fiscalSettlement", isEditReceived: !isNew)
                        : null;
                    if (doc is not null && !doc.Success)
                    {
                        var failed = Response<OutputModel>.Fail(doc.Error!);
                        failed.Message = $"{doc.Message}";
                        return failed;
                    }

                    // The parent purchase expense is inserted with isReceived set only on
                    // re-edits. Its ItemReceiveExpenses later supply the receive fee used in the
                    // movement's buy-price total.
                    var parent = await _purchaseExpense.AutoInsertAsync(purchaseModel, isReceived: !isNew);
                    if (!parent.Success)
                    {
                        var failed = Response<OutputModel>.Fail(parent.Error!);
                        failed.Message = $"{parent.Message}";
                        return failed;
                    }

                    // Movement handling runs only when inventory operation data is sent. Any
                    // earlier movement referencing this invoice is removed along with its
                    // inventory details, so re-edits replace rather than add movements.
                    if (model.InventoryOperation is not null)
                    {
                        var movementExisting = await _context.Set<ItemMovement>()
                            .FirstOrDefaultAsync(x => x.ReferenceId == id.ToString());

                        if (movementExisting is not null)
                        {
                            var entitiesToRemove = await _context.Set<InventoryDetail>().AsNoTracking()
                                .Where(c => c.ItemMovementId == movementExisting!.Id)
                                .ToListAsync();

                            if (entitiesToRemove.Any())
                                _context.Set<InventoryDetail>().RemoveRange(entitiesToRemove);

                            _context.Set<ItemMovement>().Remove(movementExisting);
                        }

                        // This reload is tracked and reads the same invoice (the receiving id
                        // equals the invoice id). Its code and date become the movement's
                        // reference fields.
                        var reference = await _context.Set<PurchaseInvoice>().FirstOrDefaultAsync(x => x.Id == receivingInvoiceId);

                        if (reference is null)
                            return Response<OutputModel>.Fail("شماره فاکتور پذیرش مورد نظر یافت نشد.");

                        // The next movement code is the largest numeric part of all existing codes
                        // plus one. For example, codes "M-7" and "M-12" give digits 7 and 12, so
                        // the new code is "13". With no movements, the code is "1". A code with no
                        // digits makes int.Parse throw, which rolls the transaction back through
                        // the catch below.
                        var lastCodeList = await _context.Set<ItemMovement>().ToListAsync();
                        var lastCode = lastCodeList.Any()
                            ? lastCodeList.Max(i =>
                                int.Parse(new string(i.Code!.Where(char.IsDigit).ToArray()))).ToString()
                            : "0";

                        // A new movement is registered only for confirmed invoices. For other
                        // invoices, the previous movement is still removed but not replaced.
                        if (warehouse is not null && isConfirmed)
                        {

                            var registerMovement = new ItemMovement
                            {
                                InventoryId = model.InventoryId,
                                ReferenceId = receivingInvoiceId,
                                OperationType = OperationTypes.ReceivedForConfirmation,
                                InventorySectionType = InventorySectionTypes.InventoryOperation,
                                First = model.First,
                                Last = model.Last,
                                Description = $"ثبت اطلاعات رسید انبار عملیات بصورت خودکار برای تایید قطعیت فاکتور خرید.[{existing.Code}]",
                                Code = (int.Parse(lastCode) + 1).ToString(),
                                ModelCode = ((int)InventorySectionTypes.InventoryOperation + 32).ToString(),
                                DocRecordNumber = model.DocumentRecord?.TrackingCode,
                                DocRecordDate = model.DocumentRecord?.Date,
                                RecordPartsFee = model.DocumentRecord?.FiscalSettlement,
                                RecordServicesFee = model.DocumentRecord?.FiscalSettlementServices,
                                ReferenceCode = reference is not null ? reference.Code : null,
                                ReferenceDate = reference is not null ? reference.Date : null,
                                InventoryDetails = model.InventoryOperation?.InventoryDetails is not null
                                    ? model.InventoryOperation.InventoryDetails.Select(d => new InventoryDetail
                                    {
                                        ItemBatchNumber = model.BatchNumber ?? d.BatchNumber,
                                        ItemUnitSpecificNumber = d.ItemUnitSpecificNumber,
                                        ItemId = d.ItemId,
                                        ItemCode = d.ItemCode,
                                        Description = d.Description,
                                        MeasureUnit = d.MeasureUnit,
                                        MeasureUnitId = d.MeasureUnitId,
                                        Price = d.Price,
                                        Quantity = d.Quantity,
                                        RemainedQuantity = d.Quantity,
                                        PriceBuy = d.PriceBuy
                                    })
                                    .ToList()
                                    : new List<InventoryDetail>()
                            };

                            // TotalSum is the total quantity across details. The buy-price total
                            // combines the details with the document's parts and services fees and
                            // the first receive expense fee of the inserted purchase expense.
                            registerMovement.TotalSum = registerMovement.InventoryDetails.Sum(d => d.Quantity);
                            registerMovement.TotalPriceByBuy = CalculateTotalPriceByBuy(
                                registerMovement.OperationType.Value,
                                registerMovement.InventoryDetails,
                                registerMovement.RecordPartsFee,
                                registerMovement.RecordServicesFee,
                                parent.Data?.ItemReceiveExpenses?.FirstOrDefault()?.ReceiveExpenseFee
                            );

                            // Internal calculations run on the entity with the context before it
                            // is inserted.
                            await registerMovement.ApplyInternalCalculationsAsync(_context);

                            await _context.InsertAsync(registerMovement);

                            // Average unit cost is computed only on the first receipt.
                            if (isNew)
                            {
                                dynamic money = 0;
                                var sumQuantity = registerMovement.InventoryDetails.Sum(q => q.Quantity);
                                // The unloading fee is scaled by the quantity sum over TotalSum.
                                // While TotalSum still holds that same sum, the ratio is 1: a fee
                                // of 500 over quantities 3 and 7 gives 500 * 10 / 10 = 500.
                                // Without a fee, money stays 0.
                                if (model.BasicExpenseTotalUnloadingFee is not null)
                                    money = (model.BasicExpenseTotalUnloadingFee * sumQuantity) / registerMovement.TotalSum;

                                // exp is null when model.ItemReceiveExpenses was not supplied, and
                                // an empty list is passed instead.
                                var calc = await _itemMovement.CalculateItemMovementAverageCostAsync(registerMovement.InventoryDetails, null, warehouse!.MovementCalculateMethod, null, model.InventoryId, money, exp?.Data?.ItemReceiveExpenses?.ToList() ?? new());

                                registerMovement.UnitAverageCost = calc.Data!.UnitAverageCost;
                            }
                        }
                    }

                    // The output is mapped from the untracked invoice, which already carries the
                    // new receiving id and status. Null helper results map through as null
                    // sections.
                    var data = _mapper.Map<OutputModel>(existing);
                    data!.ItemReceiveExpenses = _mapper.Map<IEnumerable<ItemReceiveExpenseOutputModel>>(exp?.Data?.ItemReceiveExpenses);
                    data!.DocumentRecord = _mapper.Map<DocumentRecordOutputModel>(doc?.Data?.DocumentRecord);
                    data!.PurchaseExpenses = _mapper.Map<IEnumerable<PurchaseExpenseOutputModel>>(parent?.Data?.PurchaseExpenses);
                    // For a re-edited confirmed invoice, the Voucher section holds the updated
                    // memorandum, and its Membership holds the updated voucher.
                    if (isConfirmed && !isNew)
                    {
                        data!.Voucher = _mapper.Map<MemorandumOutputModel>(memorandum);
                        data!.Voucher!.Membership = _mapper.Map<MembershipOutputModel>(voucher);
                    }
                    // response is instance state shared with the rest of the partial class. It is
                    // set here, reset after commit, and set to a failure message in the catch
                    // blocks.
                    response = Response<OutputModel>.Ok(data)!;

                    // Related records are updated inside the same transaction, and their failure
                    // rolls back everything written since the transaction began.
                    var related = _serviceProvider.GetRequiredService<RelatedRecordsBusiness>();
                    var processResult = await related.UpdateAsync(model.ReceivedRelationData, existing);
                    if (!processResult.Success)
                    {
                        var failed = Response<OutputModel>.Fail(processResult.Error!);
                        failed.Message = processResult.Message;
                        await _context.RollbackTransactionAsync();
                        return failed;
                    }

                    await _context.CommitTransactionAsync();
                    // After commit, ReceivingInvoiceId and Status are written directly with a
                    // set-based update, because the invoice was read untracked and its changes
                    // were never saved by the context.
                    await _context.Set<PurchaseInvoice>().Where(x => x.Id == existing.Id).BatchUpdateAsync(x => new PurchaseInvoice
                    {
                        ReceivingInvoiceId = existing.ReceivingInvoiceId,
                        Status = existing.Status
                    });
                    response = Response<OutputModel>.Ok(data)!;
                    
                    return response;
                }
                catch (Exception ex)
                {
                    // Any exception inside the transaction rolls it back, records a failure in
                    // response and is rethrown unchanged, so callers see the exception rather than
                    // a returned failure.
                    await _context.RollbackTransactionAsync();
                    response = Response<OutputModel>.Fail("Error during item movement registration (Internal Server Error)");
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the accounting steps before the transaction, and those rethrown
                // from the inner block, also set the failure response and propagate.
                response = Response<OutputModel>.Fail("Error during item movement registration (Internal Server Error)");
                throw;
            }
        }
    }
}
