/*
 * Validates purchase invoice data for create and edit requests in the first-products area, using
 * the purchase invoice repository to check that the number is unique. Each entry point checks
 * permission with the second argument false, then runs the field rules through a
 * ValidatePropertyAsync overload. It then checks whether the invoice number is already taken,
 * stopping at the first failure with Response set. Two ValidatePropertyAsync overloads hold the
 * same field rules: one takes this area's InputModel and one takes any IPurchaseInvoicesModel, and
 * only the first also checks the supplier invoice date. No detail-line or total rules are applied
 * in this class.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.PurchaseInvoicedetails;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Core.Models.PurchaseFirstProductos;


namespace IxdaLor.ERP.Application.Validations.PurchaseFirstProductos
{
    public class FirstProductosValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        public FirstProductosValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }
        /// <summary>
        /// Create path: a number already used by a purchase invoice fails with
        /// PurchaseInvoiceExists and a BadRequest state.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Core.Models.PurchaseFirstProductos.InputModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission, false))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.PurchaseInvoice.IsExistAsync( model.Number))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.PurchaseInvoiceExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
        /// <summary>
        /// Edit path taking the purchase invoices EditModel; the id is passed with the number to
        /// the repository's id-taking lookup, unlike the create path.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id, Core.Models.PurchaseInvoices.EditModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission,false))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model)) { return await Task.FromResult(false); }
            if (await _unitOfWork.PurchaseInvoice.IsExistAsync(id, model.Number))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.PurchaseInvoiceExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
        private async Task<bool> ValidatePropertyAsync(Core.Models.PurchaseFirstProductos.InputModel model)
        {
            // The number must be above zero, and the account, classification, currency, inventory
            // and payment method must each be selected. Paid value and total reduction may be zero
            // but not negative, and both dates must pass TrueDate. Every check runs before the
            // error count is read, so one response can list several fields.
            await Validator.MoreThanZero(model.Number, nameof(model.Number), Titles.PurchaseInvoiceNumber);
            await Validator.IsSelected(model.AccountId, nameof(model.AccountId), Titles.SupplierAccuont);
            await Validator.IsSelected(model.Classification, nameof(model.Classification), Titles.InvoiceClassification);
            await Validator.IsSelected(model.CurrencyId, nameof(model.CurrencyId), Titles.Currencies);
            await Validator.IsSelected(model.InventoryId, nameof(model.InventoryId), Titles.Inventory);
            await Validator.IsSelected(model.PaymentMethodId, nameof(model.PaymentMethodId), Titles.PaymentType);
            await Validator.ZeroOrMore(model.PaidValue, nameof(model.PaidValue), Titles.PaidValue);
            await Validator.ZeroOrMore(model.TotelReduction, nameof(model.TotelReduction), Titles.PurchaseInvoiceTotelReduction);
            await Validator.TrueDate(model.Date, nameof(model.Date), Titles.InvoiceDate);
            await Validator.TrueDate(model.SupplierInvoiceDate, nameof(model.SupplierInvoiceDate), Titles.SupplierInvoiceDate);

            // Any recorded error becomes an Unacceptable response carrying the validator, and the
            // number lookup is skipped.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Core.Shared.Response.Fail(Validator, ResponseState.Unacceptable);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }
        /// <summary>
        /// Same rules as the overload above without the supplier invoice date check, for models
        /// reached only through IPurchaseInvoicesModel.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(IPurchaseInvoicesModel model)
        {
            await Validator.MoreThanZero(model.Number, nameof(model.Number), Titles.PurchaseInvoiceNumber);
            await Validator.IsSelected(model.AccountId, nameof(model.AccountId), Titles.SupplierAccuont);
            await Validator.IsSelected(model.Classification, nameof(model.Classification), Titles.InvoiceClassification);
            await Validator.IsSelected(model.CurrencyId, nameof(model.CurrencyId), Titles.Currencies);
            await Validator.IsSelected(model.InventoryId, nameof(model.InventoryId), Titles.Inventory);
            await Validator.IsSelected(model.PaymentMethodId, nameof(model.PaymentMethodId), Titles.PaymentType);
            await Validator.ZeroOrMore(model.PaidValue, nameof(model.PaidValue), Titles.PaidValue);
            await Validator.ZeroOrMore(model.TotelReduction, nameof(model.TotelReduction), Titles.PurchaseInvoiceTotelReduction);
            await Validator.TrueDate(model.Date, nameof(model.Date), Titles.InvoiceDate);

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Core.Shared.Response.Fail(Validator, ResponseState.Unacceptable);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }
    }
}
