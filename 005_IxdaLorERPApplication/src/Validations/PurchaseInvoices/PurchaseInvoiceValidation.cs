/*
 * Validates purchase invoices for create and edit, and also item rows that arrive through an
 * import model. The invoice paths run in a fixed order: permission, then field rules in
 * ValidatePropertyAsync, then totals and lines in ValidateBusinessRules, and for edits a number
 * uniqueness lookup. The first failing step sets Response and returns false. The import path makes
 * no permission check and clears earlier validator errors. It then checks the item fields and up
 * to two measure units before asking the item repository about clashing names, numbers and
 * barcodes.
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


namespace IxdaLor.ERP.Application.Validations.PurchaseInvoices
{
    public class PurchaseInvoiceValidation : BaseValidation
    {
        private readonly IUnitOfWork _unitOfWork;
        public PurchaseInvoiceValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }
        /// <summary>
        /// Edit path: the number lookup runs last, only after the field and business rules have
        /// passed, with the id passed alongside the number.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id, Core.Models.PurchaseInvoices.EditModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model)) { return await Task.FromResult(false); }
            if (!ValidateBusinessRules(model.PurchaseInvoicedetails, model.TotalPurchaseLiby,model.TotalPrice,model.Type,model.PaidValue)) { return await Task.FromResult(false); }
            if (await _unitOfWork.PurchaseInvoice.IsExistAsync(id, model.Number))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.PurchaseInvoiceExists);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
        /// <summary>
        /// Create path runs the same permission, field and business checks as edit but makes no
        /// number lookup.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Core.Models.PurchaseInvoices.InputModel model, EnumPermission permission)
        {
            if (!await base.IsCorrectAsync(permission))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (!ValidateBusinessRules(model.PurchaseInvoicedetails, model.TotalPurchaseLiby, model.TotalPrice, model.Type, model.PaidValue)) { return await Task.FromResult(false); }
            return await Task.FromResult(true);
        }
        /// <summary>
        /// Collects every field error before reading the count, so one response can name several
        /// fields. The number must be above zero and each selection must be made, while paid value
        /// and total reduction accept zero.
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
            await Validator.TrueDate(model.SupplierInvoiceDate, nameof(model.SupplierInvoiceDate), Titles.SupplierInvoiceDate);

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Core.Shared.Response.Fail(Validator, ResponseState.Unacceptable);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Rules are checked in order, each returning on the first hit: at least one detail line, a
        /// paid value not above totalPurchaseLiby, and a fully paid invoice not typed Delayed.
        /// After those come no line with a negative Net and a total price whose text stays within
        /// 15 characters. Response is set directly here, not through Validator.
        /// </summary>
        private bool ValidateBusinessRules(List<Core.Models.PurchaseInvoicedetails.InputModel> details,decimal totalPurchaseLiby,decimal totalPrice,PaymentType type,decimal paidValue)
        {
            if (details.Count<1)
            {                
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.TheInvoiceWasEmpty);
                return false;
            }
            if (paidValue>totalPurchaseLiby)
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.TotelPaidValueMustBelessThanItemTotelNet);
                return false;
            }
            // Paid value must be above zero for this rule to fire: paying 500 of 500 on a Delayed
            // invoice fails, while 0 of 0 on a Delayed invoice passes.
            if (paidValue > 0 &&paidValue == totalPurchaseLiby &&type==PaymentType.Delayed)
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.PaidvalueEqualTotelPriceAndClassificationDeleaed);
                return false;
            }
            if (details.Any(p=>p.Net<0))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.AllOfItemValueMustBeEqulOrMoreThanZero);
                return false;
            }
            // Length is measured on the rounded value's text, including any decimal separator and
            // minus sign. For example, 1234567890.1234 rounds to 1234567890.123, which is 14
            // characters and passes, while 12345678901234.5 is 16 characters and fails.
            if (decimal.Round(totalPrice,3).ToString().Length>15)
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.TotalPurshaseShouldLessThan15);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Import check for one item: field rules, then item name uniqueness, then item number
        /// uniqueness, then the barcodes of every measure unit, stopping at the first clash. Unlike
        /// the invoice paths, it takes no permission.
        /// </summary>
        public async Task<bool> IsCorrectAsync(ImportInputModel model)
        {
            if(!await ValidatePropertyAsync(model))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.Item.IsExistAsync(model.Name))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.ItemNameExist);
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.Item.IsExistAsync(model.ItemNumber))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.ItemNumberExist);
                return await Task.FromResult(false);
            }

            foreach (var measureUnit in model.ItemMeagerUnit)
            {
              // The repository is queried for every unit, but a blank or whitespace barcode never
              // fails, because both conditions must hold.
              if(await _unitOfWork.Item.IsBarcodeExistAsync(measureUnit.Barcode)
                      &&!string.IsNullOrWhiteSpace( measureUnit.Barcode))
                {
                    Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.BarcodeExist);
                    return await Task.FromResult(false);
                }
            }
            return await Task.FromResult(true);
        }
        private async Task<bool> ValidatePropertyAsync(ImportInputModel model)
        {
            // Clearing first means errors left on this validator by earlier checks do not fail
            // this item.
            Validator.Errors.Clear();

            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.ItemName);
            await Validator.ZeroOrMore(model.BoxesBalaita, nameof(model.BoxesBalaita), Titles.BoxesBalaita);
            await Validator.ZeroOrMore(model.Boxescontainer20, nameof(model.Boxescontainer20), Titles.Boxescontainer20);
            await Validator.ZeroOrMore(model.Boxescontainer40, nameof(model.Boxescontainer40), Titles.Boxescontainer40);
            await Validator.ZeroOrMore(model.MinimumQuantity, nameof(model.MinimumQuantity), Titles.MinimumQuantity);
            await Validator.ZeroOrMore(model.Weightbox, nameof(model.Weightbox), Titles.WeightBox);
            await Validator.MoreThanZero(model.ItemNumber, nameof(model.ItemNumber), Titles.ItemNumber);

            await Validator.IsRequired(model.CategoryName, nameof(model.CategoryName), Titles.CategoryName);

            // The first unit is the first one with Quantity 1, so its MoreThanZero quantity check
            // always passes; when no unit has Quantity 1, no first-unit checks run.
            Core.Models.ItemComponent.ItemMeasureUnit.ImportInputModel? firstMeasureUnit = model.ItemMeagerUnit.Where(i => i.Quantity == 1).FirstOrDefault();
            if (firstMeasureUnit != null)
            {
                await Validator.MoreThanZero(firstMeasureUnit.Quantity, "FirstQuantity", Titles.FirstQuantity);
                await Validator.IsRequired(firstMeasureUnit.MeasureUnitName, nameof(firstMeasureUnit.MeasureUnitName), Titles.FirstMeasureUnitName);
                await Validator.MoreThanZero(firstMeasureUnit.Price, "FirstPrise", Titles.FirstPrise);

            }

            // The second unit is the first one that is not the first unit; when no unit had
            // Quantity 1, this is simply the list's first element, which must then have a quantity
            // above one. Units past the second get no field checks here, though their barcodes are
            // still looked up.
            Core.Models.ItemComponent.ItemMeasureUnit.ImportInputModel? secondMeasureUnit = model.ItemMeagerUnit.Where(i => i != firstMeasureUnit).FirstOrDefault();
            if (secondMeasureUnit != null)
            {
                // Quantity and price errors use fixed keys such as SecondQuntity, while the name
                // errors of both units share the MeasureUnitName key produced by nameof.
                await Validator.MoreThanOne(secondMeasureUnit.Quantity, "SecondQuntity", Titles.SecondQuntity);
                await Validator.IsRequired(secondMeasureUnit.MeasureUnitName, nameof(secondMeasureUnit.MeasureUnitName), Titles.SecondMeasureUnit);
                await Validator.MoreThanZero(secondMeasureUnit.Price, "SecondPrice", Titles.SecondPrice);

            }

            // Any recorded error becomes an Unacceptable response built from the validator, and
            // none of the repository lookups run.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = IxdaLor.ERP.Core.Shared.Response.Fail(Validator, IxdaLor.ERP.Core.Shared.ResponseState.Unacceptable);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }
    }
}
