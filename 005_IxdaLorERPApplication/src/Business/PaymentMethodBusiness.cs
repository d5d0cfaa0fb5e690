/*
 * Manages payment methods, each linked to a bank and to its own ledger account. Every public
 * method first checks a permission through PaymentMethodValidation and returns the validator's
 * Response if the check fails. Creation opens a new Account under the accounts-tree node fetched
 * by a fixed number, stores the payment method, persists the account's created DTO with sequence
 * 1, and writes a user log. Edit and delete change the entities, persist an updated or disabled
 * DTO using the account's next sequence, log the action, and commit everything with one
 * CompleteAsync at the end. Soft-deleted banks and payment methods are reported as NotFound.
 */
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Models.PaymentMethods;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Helpers.Accounting;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Validations.PaymentMethod;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Core.Entities.UserLogs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;

namespace IxdaLor.ERP.Application.Business
{
    public class PaymentMethodBusiness : Business
    {
        /// <summary>
        /// Built from the application parameters; its Response carries the failure that each method
        /// returns when IsCorrectAsync is false.
        /// </summary>
        private readonly PaymentMethodValidation _validation;
        public PaymentMethodBusiness(ApplicationParameters parameters) : base(parameters)
        {
            _validation = new PaymentMethodValidation(parameters);
        }

        public async Task<Response<PreloadModel>> IndexAsync()
        {
            var permissions = EnumPermission.ViewPaymentMethod;
            if (!await _validation.IsCorrectAsync(permissions))
                return _validation.Response!;
            // Both lists exclude deleted rows, and the banks are returned as key/value pairs next
            // to the payment-method models.
            var paymentMethods = await UnitOfWork!.PaymentMethods.SearchAsync(new FilterModel(), AsPaymentMethod.IgnoreDeleted);
            var banks = await UnitOfWork!.Banks.SearchAsync(new Core.Models.Banks.FilterModel(), AsBank.IgnoreDeleted);
            return Response.Success(new PreloadModel()
            {
                PaymentMethods = paymentMethods.ToModels(),
                Banks = banks.ToKeyValuePairs(),
            });
        }

        public async Task<Response<OutputModel>> CreateAsync(Guid bankId, InputModel model)
        {
            var permissions = EnumPermission.AddPaymentMethod;
            if (!await _validation.IsCorrectAsync(model, permissions, bankId ))
                return _validation.Response!;
            
            // A bank that exists but is flagged IsDeleted is rejected in the same way as a missing
            // one.
            Bank? bank = await UnitOfWork!.Banks.FindAsync(bankId, true);
            if (bank == null || bank.IsDeleted)
            {
                return Response.Fail(ResponseState.NotFound, Messages.BankNotFound);
            }

            AccountData accountData = new AccountData
            {
                AccountsTreeNumber = "10202",
                Name = model.Name,
                AccountType = AccountType.PaymentMethod,
                IsActive = true,
            };

            // The tree node is looked up by the number placed in accountData, so both the parent
            // node and the new account number derive from that one value.
            AccountsTree? accountTree = await UnitOfWork.AccountsTrees.GetByNumberAsync(accountData.AccountsTreeNumber);
            // The new child suffix is the repository's count or number plus one. For example, a
            // result of 41 gives maxNumber 42. Anything above 99999 is refused because the suffix
            // is limited to five digits.
            int maxNumber = (await UnitOfWork.AccountsTrees.GetChildAccountNumbersAsync(accountTree.Id)) + 1;
            if (maxNumber > 99999)
            {
                return Response.Fail(ResponseState.BadRequest, Messages.AccountsTreeIsFull);
            }
            // The suffix is zero-padded to five digits and appended to the node number. For
            // example, node "10202" with maxNumber 42 gives "1020200042", and 99999 stays "99999".
            String number = $@"{accountTree.Number}{maxNumber.ToString().PadLeft(5, '0')}";

            Account? account = new Account(
                name: accountData.Name,
                number: number,
                type: accountData.AccountType,
                isActive: accountData.IsActive,
                accountsTree: accountTree,
                baseCurrency: await UnitOfWork.Currencies.GetBaseCurrencyAsync());
            if (account == null)
            {
                return Response.Fail(ResponseState.BadRequest, Messages.AccountsTreeIsFull + Titles.Bank);
            }

            // The payment method holds the new account, so edits and deletes below reach the name
            // and ledger state through paymentMethod.Account.
            PaymentMethod paymentMethod = new PaymentMethod(account, bank!, model.BankAccountNumber, model.DiscountPercentage);
            await UnitOfWork.PaymentMethods.AddAsync(paymentMethod);
            // The created DTO is persisted with sequence 1, and SetSequence(1L) then aligns the
            // account with it, so later NextSequence calls continue from 1.
            await account.ToCreatedDto().PersistAsync(account.Id, 1L, CurrentUser, UnitOfWork);
            account.SetSequence(1L);
            await UnitOfWork.UserLogs.AddAsync(
                new UserLog(CurrentUser.Id, LogProcessType.Add,
                $"{string.Format(Messages.InsertMessageName, "طريقة دفع", paymentMethod.Account.Name)}"));
            // The payment method, the account DTO and the log are all committed together here.
            await UnitOfWork.CompleteAsync();
            return Response.SuccessCreate(paymentMethod.ToModel());
        }

        public async Task<Response<OutputModel>> EditAsync(Guid paymentMethodId, Guid bankId, InputModel model)
        {
            var permissions = EnumPermission.EditPaymentMethod;
            // Validation also receives the payment-method id, so that it can check the input
            // against the existing record.
            if (!await _validation.IsCorrectAsync(paymentMethodId, model, permissions, bankId))
                return _validation.Response!;

            PaymentMethod? paymentMethod = await UnitOfWork!.PaymentMethods.FindAsync(paymentMethodId, true);
            if (paymentMethod == null || paymentMethod.IsDeleted)
            {
                return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);
            }

            Bank? bank = await UnitOfWork!.Banks.FindAsync(bankId);
            if (bank == null || bank.IsDeleted)
            {
                return Response.Fail(ResponseState.NotFound, Messages.BankNotFound);
            }

            // The old name is captured before Modify, because both the update DTO and the log
            // message report the previous name.
            string oldName = paymentMethod.Account.Name;
            // The account is renamed and an updated DTO is persisted only when the name actually
            // changes. Bank, bank account number and discount are applied in every case.
            if (paymentMethod.Account.Name != model.Name)
            {
                paymentMethod.Account.Modify(model.Name);
                await paymentMethod.Account.ToUpdatedDto(oldName).PersistAsync(paymentMethod.Account.Id, paymentMethod.Account.NextSequence(), CurrentUser, UnitOfWork);
            }
            paymentMethod.Modify(bank, model.BankAccountNumber, model.DiscountPercentage);

            await UnitOfWork.UserLogs.AddAsync(
                new UserLog(CurrentUser.Id, LogProcessType.Edit,
                $"{string.Format(Messages.UpdateMessage, "طريقة دفع", oldName, paymentMethod.Account.Name)}"));
            await UnitOfWork.CompleteAsync();
            return Response.SuccessEdit(paymentMethod.ToModel());
        }

        public async Task<Response> DeleteAsync(Guid paymentMethodId)
        {
            var permissions = EnumPermission.DeletePaymentMethod;
            if (!await _validation.IsCorrectAsync(permissions ) )
                return _validation.Response!;

            PaymentMethod? paymentMethod = await UnitOfWork!.PaymentMethods.FindAsync(paymentMethodId, true);
            if (paymentMethod == null || paymentMethod.IsDeleted)
            {
                return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);
            }
            // Nothing is removed from the repository. The entity's Remove is called and its
            // account is disabled, and the disabled DTO records this under the account's next
            // sequence.
            paymentMethod.Remove();
            paymentMethod.Account.Disable();
            await paymentMethod.Account.ToDisabledDto().PersistAsync(paymentMethod.Account.Id, paymentMethod.Account.NextSequence(), CurrentUser, UnitOfWork);
            await UnitOfWork.UserLogs.AddAsync(
                new UserLog(CurrentUser.Id, LogProcessType.Delete,
                $"{string.Format(Messages.DeleteMessageName, "طريقة دفع", paymentMethod.Account.Name)}"));
            await UnitOfWork.CompleteAsync();
            return Response.SuccessDelete();
        }

        /// <summary>
        /// Read-only lookup that needs only the view permission; deleted payment methods are
        /// reported as NotFound.
        /// </summary>
        public async Task<Response<OutputModel>> FindAsync(Guid paymentMethodId)
        {
            var permissions = EnumPermission.ViewPaymentMethod;
            if (!await _validation.IsCorrectAsync(permissions))
                return _validation.Response!;
            var paymentMethod = await UnitOfWork!.PaymentMethods.FindAsync(paymentMethodId, true);
            if (paymentMethod == null || paymentMethod.IsDeleted)
            {
                return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);
            }
            return Response.Success(paymentMethod.ToModel());
        }
    }
}
