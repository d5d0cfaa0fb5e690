/*
 * Deletes a purchase invoice by reversing its stock and ledger effects, checks imported item rows
 * against stored items, and persists invoice events in sequence. DeleteAsync runs permission,
 * ownership and state checks. For a certified invoice it then removes each line's inventory detail
 * and purchase movement, and posts reversing account entries through the two FixAccountBalance
 * helpers. Finally it rewrites the invoice with zeroed amounts, persists a deleted event and
 * commits through UnitOfWork.CompleteAsync. CreateRanageAsync fills each import model in place
 * from a barcode or item-id lookup. PublishCreationEventsAsync writes either one created event or
 * a header, detail batches and a completed event, taking sequence numbers from the invoice.
 */
using IxdaLor.ERP.Application;
using IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Services;
using IxdaLor.ERP.Application.Validations.PurchaseInvoices;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountDetailModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Messages = IxdaLor.ERP.Core.Resources.Messages;
using IxdaLor.ERP.Core.Extensions;


namespace IxdaLor.ERP.Application.Business.PurchaseInvoices
{
    public partial class PurchaseInvoiceBusiness : Business
    {
        /// <summary>
        /// Each check returns its own failure response at the first problem. The stock removals,
        /// ledger entries, invoice rewrite and deleted event are committed together by
        /// CompleteAsync at the end.
        /// </summary>
        public async Task<Response> DeleteAsync(Guid id)
        {
            // A non-null result from the permission check is returned to the caller unchanged.
            var precondition = await EnsurePreconditionsAsync(Core.EnumPermission.DeletePurchaseInvoice);
            if (precondition != null)
                return precondition.Value;

            var purchaseInvoice = await UnitOfWork.PurchaseInvoice.FindAsync(id, true);

            if (purchaseInvoice is null)
                return Response.Fail(ResponseState.NotFound, Messages.PurchaseInvoiceNotFound);
            // The invoice's department must pass the write guard's ownership check, and the
            // guard's own failure response is returned otherwise.
            if (!WriteGuard.CheckOwnership(purchaseInvoice.DepartmentId, out var guardFailure))
                return guardFailure!;

            // Invoices flagged as internal branch invoices cannot be deleted through this path.
            if (purchaseInvoice.IsInternalBranchInvoice)
                return Response.Fail(ResponseState.Forbidden, Messages.CannotModifyInternalBranchInvoice);

            // A second delete request for the same invoice stops here with Conflict, so the
            // reversal below is not applied twice.
            if (purchaseInvoice.IsDeleted)
                return Response.Fail(ResponseState.Conflict, "تم حذف الفاتورة من قبل مستخدم اخر");

            // An invoice whose total expenses are above zero is refused.
            if (purchaseInvoice.TotelExpenses > 0)
                return Response.Fail(ResponseState.NotFound, Messages.CannotRemoveInvoiceHaveExpenses);

            // The inventory, payment account, currency and user must all exist. The last three are
            // passed back into Modify below, and the user is also recorded on every reversing
            // ledger entry.
            var inventory = await UnitOfWork.Inventory.FindAsync(purchaseInvoice.InventoryId, false);
            if (inventory == null)
                return Response.Fail(ResponseState.NotFound, Messages.InventoryNotFound);

            var paymentAccount = await UnitOfWork.Accounts.FindAsync(purchaseInvoice.PaymentAccountId, false);
            if (paymentAccount == null)
                return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);

            var targetAccount = purchaseInvoice.TargetAccount;

            var currencies = await UnitOfWork.Currencies.FindAsync(purchaseInvoice.CurrencyId, false);
            if (currencies == null)
                return Response.Fail(ResponseState.NotFound, Messages.CurrencyNotFound);

            var user = await UnitOfWork.Users.FindAsync(purchaseInvoice.UserId, false);
            if (user == null)
                return Response.Fail(ResponseState.NotFound, Messages.CurrentUserNotFound);

            var itemMovements = new List<Core.Entities.ItemComponent.ItemMovements.ItemMovement>();
            decimal PaidValue = 0;
            List<PurchaseInvoicedetail> details = [];
            // The details are copied into a list, and the loop below walks that copy.
            details = purchaseInvoice.PurchaseInvoicedetails.ToList();
            if (purchaseInvoice.IsCertified)
            {

                // Each line's first inventory detail must still hold the whole purchased quantity
                // in base units. For example, a unit of 12 bought 5 times needs 60 available, so
                // 50 available means stock was already used and the delete fails with Unavailable
                // naming the item.
                foreach (var item in details)
                {
                    var purchaseInvoiceDetail = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == item.Id)
                        .Select(v => v.InventoryDetails.FirstOrDefault()).FirstOrDefault();

                    PurchaseInvoicedetail? targetPurchaseInvoicedetail = purchaseInvoice.PurchaseInvoicedetails.Where(p => p.Id == item.Id).FirstOrDefault();

                    var saledValue = targetPurchaseInvoicedetail.ItemMeasureUnit.Quantity * targetPurchaseInvoicedetail.Quantity;
                    if (purchaseInvoiceDetail.AvailableQuantity < saledValue)
                        return Response.Fail(ResponseState.Unavailable, string.Format(Messages.saledfromItem, purchaseInvoiceDetail.Item.Name));

                    // Accumulates available quantity times PurchaseOutReduction across all lines.
                    PaidValue += purchaseInvoiceDetail.AvailableQuantity * purchaseInvoiceDetail.PurchaseOutReduction;

                    // The inventory detail is removed, along with the line's purchase movement,
                    // which FindPurchaseMovement locates using the invoice number.
                    await UnitOfWork.InventoryDetails.RemoveAsync(purchaseInvoiceDetail);
                    Core.Entities.ItemComponent.ItemMovements.ItemMovement itemMovement = FindPurchaseMovement(targetPurchaseInvoicedetail, purchaseInvoice.Number);
                    await UnitOfWork.ItemMovements.RemoveAsync(itemMovement);
                }

            }
            // Four reversing entries are posted only for certified invoices, and any entry whose
            // amount works out to zero is skipped by the helpers.
            if (purchaseInvoice.IsCertified)
            {
                // paymentReductionNote is PaidValue minus itself, so the amount posted equals
                // TotelLiby minus the invoice's PaidValue. For example, 1000 - 400 = 600, which is
                // posted as a debit on the target account.
                var paymentPurchaseNote = (purchaseInvoice.TotelLiby - purchaseInvoice.PaidValue);
                var paymentReductionNote = (PaidValue - PaidValue);
                var newPurchaseInvoicePaymentPurchaseNote = (paymentPurchaseNote - paymentReductionNote);

                await FixAccountBalanceForCreditorAfterUpdate(user, purchaseInvoice, targetAccount, newPurchaseInvoicePaymentPurchaseNote, Messages.RecoveredPurchaseReminderAfterDelete, Messages.PurchaseReminderAfterDelete, OperationType.DeletePurchaseBill);


                // The invoice's total reduction is posted on the account fetched by number; a
                // positive value becomes a debit.
                var totelNetReductaionReduced = purchaseInvoice.TotelReduction;
                var reductionAccount = await UnitOfWork.Accounts.GetByNumberAsync("30100001");
                await FixAccountBalanceForCreditorAfterUpdate(user, purchaseInvoice, reductionAccount, totelNetReductaionReduced, Messages.RecoveredEarnedDiscountAfterDelete, Messages.EarnedDiscountAfterDelete, OperationType.DeletePurchaseBill);

                // The amount paid is posted on the invoice's payment account, as a debit when
                // positive.
                var totelNetPaymentReduced = purchaseInvoice.PaidValue;
                await FixAccountBalanceForCreditorAfterUpdate(user, purchaseInvoice, purchaseInvoice.PaymentAccount, totelNetPaymentReduced, Messages.RecoveredPaymentPurchaseNoteAfterDelete, Messages.PaymentPurchaseNoteAfterDelete, OperationType.DeletePurchaseBill);

                // (Totel + TotelReduction) × ExchangeRate goes through the debtor helper, so a
                // positive result is credited. For example, (900 + 100) × 1.5 = 1500 is credited,
                // and addedValue is always zero.
                var purchaseNote = await UnitOfWork.Accounts.GetByNumberAsync("40400001");
                var paidValue = (purchaseInvoice.Totel + purchaseInvoice.TotelReduction) * purchaseInvoice.ExchangeRate;
                var addedValue = decimal.Zero * purchaseInvoice.ExchangeRate;
                var calcValue = paidValue - addedValue;
                await FixAccountBalanceForDebtorAfterUpdate(purchaseInvoice, purchaseNote, calcValue, Messages.PurchaseInvoiceValueAfterDelete, Messages.PurchaseInvoiceValueAfterDelete, OperationType.DeletePurchaseBill, user);
            }

            // Modify is called with the invoice's own identity, dates, classification and rates,
            // zeros in the amount positions and true as the last argument.
            purchaseInvoice.Modify(targetAccount, paymentAccount, currencies, user,
                purchaseInvoice.Number,
                 0,  0,
                purchaseInvoice.NewExchangeRate, 0
                , purchaseInvoice.Date, purchaseInvoice.SupplierInvoiceDate, purchaseInvoice.Status,
                purchaseInvoice.Type, purchaseInvoice.Classification, purchaseInvoice.SupplierInvoiceNumber,
              purchaseInvoice.ImagePath, purchaseInvoice.Note, 0,
                purchaseInvoice.ExchangeRate, 0,
                purchaseInvoice.IsCertified,
                true);


            await ItemMovementBalanceStamper.StampAsync(itemMovements, UnitOfWork.InventoryDetails);
            await UnitOfWork.ItemMovements.AddRangeAsync(itemMovements);

            // The deleted event takes the invoice's next sequence number, so it is ordered after
            // the events already persisted for this invoice.
            await purchaseInvoice.ToDeletedDto().PersistAsync(purchaseInvoice.Id, purchaseInvoice.NextSequence(), CurrentUser, UnitOfWork);


            await UnitOfWork.CompleteAsync();

            return Response.SuccessDelete();
        }

        /// <summary>
        /// Posts one ledger line for newValue on targetAccount and does nothing for zero. A
        /// positive value fills the debit column with debtorMessage, and a negative one fills the
        /// credit column with creditorMessage. For example, -250 gives credit 250.
        /// </summary>
        private async Task FixAccountBalanceForCreditorAfterUpdate(User user, PurchaseInvoice purchaseInvoice,
            Account targetAccount, decimal newValue, string debtorMessage, string creditorMessage, OperationType operationType)
        {
            var calculateBalanceValue = newValue;

            if (calculateBalanceValue == 0)
                return;

            // A positive amount is applied to the balance as a debit and a negative one as a
            // credit; only the absolute value goes into the balance calculation.
            var accountDetail = new CalculateBalanceModel
            {
                AccountId = targetAccount.Id,
                ProcessType = calculateBalanceValue > 0 ? AccountNature.Debtor : AccountNature.Creditor,
                Value = Math.Abs(calculateBalanceValue)
            };

            // The running balance is computed before the entry number is fetched, and both are
            // stored on the new AccountDetail.
            var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(accountDetail);
            var targetNewNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);

            // The branch comes from CurrentUser.CurrentBranchId, and casting a null value to Guid
            // throws. The entry carries the invoice number and date.
            var value = new AccountDetail(
                targetNewNumber,
                calculateBalanceValue > 0 ? Math.Abs(calculateBalanceValue) : 0,
                calculateBalanceValue < 0 ? Math.Abs(calculateBalanceValue) : 0,
                calculateBalanceValue > 0 ? debtorMessage : creditorMessage,
                operationType,
                 purchaseInvoice.Number,
                targetNewBalance,
                 targetAccount,
                 user,
                 ((Guid)CurrentUser.CurrentBranchId!),
                purchaseInvoice.Date
            );

            await AddWalletStampedDetailAsync(value);

        }

        /// <summary>
        /// Same steps as the creditor helper with the sides swapped, and user comes last in the
        /// parameter list. For example, 1500 gives credit 1500 with creditorMessage, and -1500
        /// gives debit 1500 with debtorMessage.
        /// </summary>
        private async Task FixAccountBalanceForDebtorAfterUpdate(PurchaseInvoice purchaseInvoice,
            Account targetAccount, decimal newValue, string debtorMessage, string creditorMessage, OperationType operationType, User user)
        {
            var calculateBalanceValue = newValue;

            // Mirrors the creditor helper with the sides swapped. A positive amount is applied as
            // a credit, and a negative one as a debit.
            if (calculateBalanceValue == 0)
                return;

            var accountDetail = new CalculateBalanceModel
            {
                AccountId = targetAccount.Id,
                ProcessType = calculateBalanceValue > 0 ? AccountNature.Creditor : AccountNature.Debtor,
                Value = Math.Abs(calculateBalanceValue)
            };

            var targetNewBalance = await UnitOfWork.AccountDetails.CalculateNewBalance(accountDetail);
            var targetNewNumber = await UnitOfWork.AccountDetails.GetMaxNumber(targetAccount.Id);

            // The debit column is filled only for a negative value and the credit column only for
            // a positive one.
            var value = new AccountDetail(
                targetNewNumber,
                calculateBalanceValue < 0 ? Math.Abs(calculateBalanceValue) : 0,
                calculateBalanceValue > 0 ? Math.Abs(calculateBalanceValue) : 0,
                calculateBalanceValue < 0 ? debtorMessage : creditorMessage,
                operationType,
                 purchaseInvoice.Number,
                targetNewBalance,
                 targetAccount,
               user,
                ((Guid)CurrentUser.CurrentBranchId!),
                purchaseInvoice.Date
            );
            // The finished entry is handed to AddWalletStampedDetailAsync, as in the creditor
            // helper.
            await AddWalletStampedDetailAsync(value);

        }


        /// <summary>
        /// Checks the add-purchase-invoice permission and returns the validator's response on
        /// failure. Otherwise it returns every input model in its original order, each updated in
        /// place with lookup results and flags.
        /// </summary>
        public async Task<Response<List<Core.Models.ItemComponent.Item.ImportItemModelInPurchas>>> CreateRanageAsync(List<Core.Models.ItemComponent.Item.ImportItemModelInPurchas> models)
        {
            var validationResult = await _validation.IsCorrectAsync(Core.EnumPermission.AddPurchaseInvoice);
            if (!validationResult)
                return (Response<List<Core.Models.ItemComponent.Item.ImportItemModelInPurchas>>)_validation.Response;

            var outImportItemModelFromPurchase = new List<Core.Models.ItemComponent.Item.ImportItemModelInPurchas>();

            // The awaited Task.Run processes the models one after another, awaiting each lookup
            // before moving to the next.
            await Task.Run(async () =>
            {
                foreach (var modele in models)
                {
                    // The base barcode is taken from the unit whose Quantity is 1. A model without
                    // such a unit makes this access throw.
                    var smallBarcode = modele.ImportInputModel.ItemMeagerUnit.Where(i => i.Quantity == 1).FirstOrDefault()!.Barcode;

                    // The model is added to the output before any check, so skipped rows are
                    // returned too, with IsExsist set to false.
                    outImportItemModelFromPurchase.Add(modele);

                    // A lookup is skipped only when there is no barcode and also no item id;
                    // either one alone is enough to search.
                    if (smallBarcode == null && modele.ImportPurshaseInvoice.Id == Guid.Empty)
                    {
                        modele.ImportInputModel.IsExsist = false;
                        continue;
                    }
                    // Searches by the incoming item id or the base barcode and projects the result
                    // into the import model shape.
                    var result = await UnitOfWork.Item.GetItemByBarcodeOrItemIdAsync<Core.Models.ItemComponent.Item.MeasureUnitWQuntityImportModel>(modele.ImportPurshaseInvoice.Id, smallBarcode, Core.Extensions.AsItem.ImportModel);

                    if (result == null)
                    {
                        modele.ImportInputModel.IsExsist = false;
                        continue;
                    }

                    // The found item's key, number and name are copied onto both parts of the
                    // model, and its stored units replace the incoming ones. The incoming units
                    // are kept in incomingUnits for the comparison below.
                    modele.ImportInputModel.IsExsist = true;
                    modele.ImportInputModel.Id = result.Item.Key;
                    modele.ImportPurshaseInvoice.Id = result.Item.Key;
                    modele.ImportPurshaseInvoice.ItemNumber = result.ItemNumber;
                    modele.ImportPurshaseInvoice.Name = result.Item.Value;
                    modele.ImportPurshaseInvoice.Barcode = smallBarcode!;

                    var incomingUnits = modele.ImportInputModel.ItemMeagerUnit;
                    modele.ImportInputModel.ItemMeagerUnit = result.ItemMeasureUnit.ToimportInputModels();
                    // With more than one incoming unit, the larger unit's size is compared only when
                    // both sides agree on the base barcode. A different pack size sets
                    // IsDeffrentMeasureUnit so the caller can flag it.
                    if (incomingUnits.Count() > 1)
                    {
                        var checkSmallPiceInBackEnd=result.ItemMeasureUnit.Where(i => i.PiceQuantity == 1).FirstOrDefault()!.Barcode;
                        var checkSmallPiceInFrontEndSand = incomingUnits.Where(i => i.Quantity == 1).FirstOrDefault()!.Barcode;
                        if (checkSmallPiceInBackEnd == checkSmallPiceInFrontEndSand)
                        {
                            // For example, a stored big unit of 24 against an incoming big unit of
                            // 12 sets IsDeffrentMeasureUnit to true.
                            var BigPiceSend = result.ItemMeasureUnit.Where(i => i.PiceQuantity > 1).FirstOrDefault()!.PiceQuantity;
                            var BigPiece = incomingUnits.Where(i => i.Quantity > 1).FirstOrDefault()!.Quantity;
                            if (BigPiceSend != BigPiece)
                            {
                                modele.ImportInputModel.IsDeffrentMeasureUnit = true;
                                continue;
                            }
                        }
                    }

                }
                await Task.CompletedTask;

            });
            return Response.SuccessCreate(outImportItemModelFromPurchase);
        }

        /// <summary>
        /// Needs DepartmentId to be set once the details exceed BatchPublishThreshold. With a
        /// threshold of N and 2N+1 details, Chunk yields batches of N, N and 1 with indices 0, 1
        /// and 2, followed by the completed event.
        /// </summary>
        private async Task PublishCreationEventsAsync(PurchaseInvoice purchaseInvoice)
        {
            var invoiceCreatedEvent = purchaseInvoice.ToCreatedDto();
            var allDetails = invoiceCreatedEvent.Details;

            // Small bills keep the single CREATED event.
            if (allDetails.Count <= BatchPublishThreshold)
            {
                // Both paths set the invoice's sequence to 1 after the first event, and later
                // events then take NextSequence from that starting point.
                await invoiceCreatedEvent.PersistAsync(purchaseInvoice.Id, sequence: 1, CurrentUser, UnitOfWork);
                purchaseInvoice.SetSequence(1);
                return;
            }

            // Header first at sequence 1, then one batch per chunk of details,
            // then a COMPLETED event.
            var departmentId = purchaseInvoice.DepartmentId!.Value;

            await purchaseInvoice.ToCreatedHeaderDto().PersistAsync(purchaseInvoice.Id, sequence: 1, CurrentUser, UnitOfWork);
            purchaseInvoice.SetSequence(1);

            var batchIndex = 0;
            // Chunk yields consecutive groups of at most BatchPublishThreshold details in their
            // original order, and the last group may be smaller.
            foreach (var batchDetails in allDetails.Chunk(BatchPublishThreshold))
            {
                await batchDetails.ToBatchAddedDto(purchaseInvoice.Id, departmentId, batchIndex++)
                    .PersistAsync(purchaseInvoice.Id, purchaseInvoice.NextSequence(), CurrentUser, UnitOfWork);
            }

            await purchaseInvoice.ToCompletedDto().PersistAsync(purchaseInvoice.Id, purchaseInvoice.NextSequence(), CurrentUser, UnitOfWork);
        }

        /// <summary>
        /// Forwards the invoice id and line model to AddDetailAsync unchanged and returns its
        /// response.
        /// </summary>
        public Task<Response<Guid>> AddDetailLineForCertifiedInvoiceAsync(Guid invoiceId, Core.Models.PurchaseInvoicedetails.InputModel model)
            => AddDetailAsync(invoiceId, model);
    }
}
