using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Application.Validations.SalesInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.InventoryDetails;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Extensions.Accounts;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using Microsoft.Extensions.DependencyInjection;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Business.SalesInvoices
{
    /// <summary>
    /// Orchestrates the sales invoice lifecycle: creation, editing, deletion, and payment processing.
    /// Responsible for inventory reservation, commission accrual, account ledger updates,
    /// and balance maintenance across invoices, customers, and customer commissions.
    /// </summary>
    public partial class SalesInvoiceBusiness : Business, ISalesInvoiceBusiness
    {
        #region Edit helper — foreign document, currency, ship and port handling

        /// <summary>
        /// Applies the model's currency / ship / port changes to <paramref name="salesInvoice"/>
        /// using the invoice's setters.
        /// Returns a failing <see cref="Response"/> when a referenced entity is missing.
        /// </summary>
        private async Task<Response?> ApplyForeignAndShipAsync(SalesInvoice salesInvoice, IxdaLor.ERP.Core.Models.SalesInvoice.InputModel model)
        {
            if (model.ClearCurrency)
                salesInvoice.SetCurrency(null, null);
            else if (model.CurrencyId != null)
            {
                var currency = await UnitOfWork.Currencies.FindAsync(model.CurrencyId.Value);
                if (currency == null || currency.IsDeleted)
                    return Response.Fail(ResponseState.NotFound, Messages.CurrencyNotFound);
                if (model.ExchangeRate == null || model.ExchangeRate <= 0)
                    return Response.Fail(ResponseState.BadRequest, Messages.ExchangeRateRequired);
                salesInvoice.SetCurrency(currency, model.ExchangeRate);
            }

            if (model.ClearShip)
                salesInvoice.SetShipDocument(null, model.BankReference ?? salesInvoice.BankReference);
            else if (model.ShipId != null)
            {
                var ship = await UnitOfWork.Ships.FindAsync(model.ShipId.Value);
                if (ship == null || ship.IsDeleted)
                    return Response.Fail(ResponseState.NotFound, Messages.ShipNotFound);
                salesInvoice.SetShipDocument(ship, model.BankReference ?? salesInvoice.BankReference);
            }
            else if (model.BankReference != null)
                salesInvoice.SetBankReference(model.BankReference);

            if (model.ClearPort)
                salesInvoice.SetPort(null);
            else if (model.PortId != null)
            {
                var port = await UnitOfWork.Ports.FindAsync(model.PortId.Value);
                if (port == null || port.IsDeleted)
                    return Response.Fail(ResponseState.NotFound, Messages.PortNotFound);
                salesInvoice.SetPort(port);
            }

            return null;
        }
        #endregion

        #region Account picker helpers

        /// <summary>
        /// Searches customer accounts suitable for sales invoices.
        /// Returns key/value pairs for downstream UI consumption.
        /// </summary>
        public async Task<Response<IEnumerable<KeyValuePair>>> FilterAccountMAsync(string? accountSeacrchValue)
        {
            if (!await _validation.IsCorrectAsync(Core.EnumPermission.CancelSalesInvoice))
                return _validation.Response;

            var accountsList = await UnitOfWork.Accounts.GetAccountsAsync<KeyValuePair>(accountSeacrchValue,
                AsAccount.KeyVal, AsAccount.GetCustomerAccounts);
            return Response.Success(accountsList);
        }

        /// <summary>
        /// Returns the balance for an arbitrary account by <paramref name="key"/>.
        /// </summary>
        public async Task<Response<decimal>> GetAccountBalanceAsync(Guid key)
        {
            if (!await _validation.IsCorrectAsync(Core.EnumPermission.CancelSalesInvoice))
                return _validation.Response;

            return Response.Success(await UnitOfWork.Accounts.GetAccountBalanceAsync(key));
        }

        /// <summary>
        /// Looks up the phone number of the customer linked to <paramref name="accountId"/>.
        /// Returns <c>null</c> when the lookup fails.
        /// </summary>
        public async Task<Response<string?>> GetCustomerPhoneAsync(Guid accountId)
        {
            try
            {
                var phone = await UnitOfWork.Customers
                    .GetByAccountIdAsync(accountId, c => c.PhoneNumber);
                return Response.Success(phone);
            }
            catch
            {
                return Response.Success<string?>(null); // treat any error as no data available
            }
        }

        #endregion

        #region Inventory deduction helpers

        private sealed class ReturnedBatch
        {
            public ReturnedBatch(InventoryDetail batch)
            {
                Batch = batch;
            }
            public InventoryDetail Batch { get; }
            public decimal Quantity { get; private set; }
            public void Add(decimal quantity)
            {
                Quantity += quantity;
            }
            public void Take(decimal quantity)
            {
                Quantity -= quantity;
            }
        }
        #endregion

    }
}
