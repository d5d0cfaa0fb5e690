/*
 * Supplies lookup data for recording purchase expenses: the preload model of payment accounts,
 * currencies and department inventories, plus lists of purchase expenses and payment methods. It
 * validates with PurchaseInvoiceValidation, and every method, reads included, requires the
 * AddExpense permission. A refused check returns _validation.Response, and no data is read.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Validations.PurchaseInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Extensions.Expenses;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.PurchaseExpenses;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Business.PurchaseExpenses
{

    public class PurchaseExpenseBusiness : Business
    {
        /// <summary>
        /// The validation for purchase expenses.
        /// </summary>
        private readonly PurchaseInvoiceValidation _validation;

        /// <summary>
        /// The current user.
        /// </summary>
        private readonly ICurrentUser _user;

        /// <summary>
        /// Initialize a new instance of the <see cref="PurchaseExpenseBusiness"/>
        /// </summary>
        /// <param name="parameters">The application parameters.</param>
        public PurchaseExpenseBusiness(ApplicationParameters parameters) : base(parameters)
        {
            _validation = new(parameters);
            // The current user is kept so that PreloadAsync can scope inventories to the user's
            // department.
            _user = parameters.CurrentUser;
        }

        #region OTHER

        /// <summary>
        /// Collects payment and treasury accounts, every currency, and the inventories of the
        /// current user's department into one model.
        /// </summary>
        public async Task<Response<PreloadExpensesModel>> PreloadAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddExpense, false))
            {
                return _validation.Response;
            }

            IEnumerable<Core.Models.AccountingModels.AccountModels.CustomModel> paymentAccounts = await UnitOfWork.Accounts.GetAccountsAsync(
                 null, AsAccount.CustomModel, AsAccount.GetPaymentAndTreasuryAccounts);
            List<Core.Models.Currencies.OutputModel> currenciesModel = await UnitOfWork.Currencies.GetAllAsync(AsCurrencies.Model);

            // DepartmentId is read through .Value, so the current user must have a department id
            // set for this call to proceed.
            var inventories = await UnitOfWork.Inventory.GetAllByDepartmentIdAsync(_user.DepartmentId.Value);

            PreloadExpensesModel model = new() { Currencies = currenciesModel, PaymentMethods = paymentAccounts, Inventorys = inventories.ToList() };
            return Response<PreloadExpensesModel>.Success(model);
        }
        public async Task<Response<IEnumerable<KeyValuePair>>> GetExpensesAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddExpense, false))
            {
                return _validation.Response;
            }

            // Expenses are filtered by AsExpense.GetPurchaseExpense and projected to key-value
            // pairs.
            return Response<IEnumerable<KeyValuePair>>.Success(await UnitOfWork.Expenses.SearchAsync(AsExpense.KeyValuePair, AsExpense.GetPurchaseExpense));

        }

        public async Task<Response<IEnumerable<KeyValuePair>>> GetPaymentMethodsAsync()
        {
            if (!await _validation.IsCorrectAsync(EnumPermission.AddExpense, false))
            {
                return _validation.Response;
            }

            // Applies the same account filter as PreloadAsync but projects the accounts to
            // key-value pairs instead of custom models.
            return Response<IEnumerable<KeyValuePair>>.Success(await UnitOfWork.Accounts.GetAccountsAsync(
                null, AsAccount.KeyVal, AsAccount.GetPaymentAndTreasuryAccounts));


        }

        #endregion
    }
}
