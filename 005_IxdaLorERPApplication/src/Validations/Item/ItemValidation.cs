/*
 * Checks item requests before they are saved. The create, clothing-create and edit overloads run
 * the inherited permission check, then field rules, then repository clash lookups, while the
 * import overload skips permissions and starts from a cleared Validator. Field rules cover the
 * name, box and weight figures, the item number, the category and the measure units: a base unit
 * with quantity 1 and, for two-level sizing, a second unit. Each step returns false as soon as it
 * fails, with Response set, so clash lookups run only on valid fields.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.Products;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;
using InputModel = IxdaLor.ERP.Core.Models.ItemComponent.Item.InputModel;

namespace IxdaLor.ERP.Application.Validations.Item
{
    public class ItemValidation : BaseValidation
    {
        /// <summary>
        /// Supplies the Item repository used for the name and item-number clash lookups.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        public ItemValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }
        /// <summary>
        /// Plain create: only the name is looked up for a clash. The item number is not looked up
        /// here, unlike in the edit and import overloads.
        /// </summary>
        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
                return await Task.FromResult(false);

            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);

            if (await _unitOfWork.Item.IsExistAsync(model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.ItemNameExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Clothing create: the same steps as the plain create, applied to ClotheInputModel's own
        /// fields.
        /// </summary>
        public async Task<bool> IsCorrectAsync(ClotheInputModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
                return await Task.FromResult(false);

            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);

            if (await _unitOfWork.Item.IsExistAsync(model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.ItemNameExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Edit: two clash lookups run in order, name first and then item number, and each also
        /// receives id. A name clash returns before the number is looked up, so only one clash
        /// message is reported.
        /// </summary>
        public async Task<bool> IsCorrectAsync(Guid id, EditModel model, EnumPermission permission)
        {
            if (!await IsCorrectAsync(permission, false))
                return await Task.FromResult(false);

            if (!await ValidateEditPropertyAsync(model))
                return await Task.FromResult(false);

            if (await _unitOfWork.Item.IsExistAsync(id, model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.ItemNameExist);
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.Item.IsExistAsync(id, model.ItemNumber))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.ItemNumberExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }
        /// <summary>
        /// Import rows take no permission argument and skip the permission step. Both name and item
        /// number are looked up, with name first.
        /// </summary>
        public async Task<bool> IsCorrectAsync(ImportInputModel model)
        {
            if (!await ValidatePropertyAsync(model))
                return await Task.FromResult(false);

            if (await _unitOfWork.Item.IsExistAsync(model.Name))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.ItemNameExist);
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.Item.IsExistAsync(model.ItemNumber))
            {
                Response = Response.Fail(ResponseState.BadRequest, Messages.ItemNumberExist);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Every rule is awaited before Errors is inspected, so one failing rule does not hide the
        /// others and a single response can list each bad field.
        /// </summary>
        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.ItemName);
            await Validator.ZeroOrMore(model.BoxesBalaita, nameof(model.BoxesBalaita), Titles.BoxesBalaita);
            await Validator.ZeroOrMore(model.Boxescontainer20, nameof(model.Boxescontainer20), Titles.Boxescontainer20);
            await Validator.ZeroOrMore(model.Boxescontainer40, nameof(model.Boxescontainer40), Titles.Boxescontainer40);
            await Validator.ZeroOrMore(model.MinimumQuantity, nameof(model.MinimumQuantity), Titles.MinimumQuantity);
            await Validator.ZeroOrMore(model.Weightbox, nameof(model.Weightbox), Titles.WeightBox);
            await Validator.MoreThanZero(model.ItemNumber, nameof(model.ItemNumber), Titles.ItemNumber);
            await Validator.MoreThanZero(model.NumberAlarmDays, nameof(model.NumberAlarmDays), Titles.NumberAlarmDays);

            await Validator.IsSelected(model.CategoryId, nameof(model.CategoryId), Titles.CategoryId);

            // The base unit is the first entry whose Quantity is exactly 1. If no entry has that
            // quantity, the base-unit rules are skipped and this block raises no error for its
            // absence.
            var firstMeasureUnit = model.ItemMeasureUnits.Where(i => i.Quantity == 1).FirstOrDefault();
            if (firstMeasureUnit != null)
            {
                await Validator.MoreThanZero(firstMeasureUnit.Quantity, "FirstQuantity", Titles.FirstQuantity);
                await Validator.IsSelected(firstMeasureUnit.MeasureUnitId, nameof(firstMeasureUnit.MeasureUnitId),
                    Titles.FirstMeasureUnitName);
            }

                // Nested sizing needs a second unit. Its quantity must exceed one, e.g. a box of
                // 12 against a base of 1. If the list holds no other entry, secondMeasureUnit is
                // null and the quantity rule fails.
                if (model.Sizelevel == SizeLevel.Towlevel)
            {
                // Takes the first entry that is not the base unit. With no base unit,
                // firstMeasureUnit is null, so a list holding only a box of 12 yields that box
                // here. With two entries of Quantity 1, the second one is taken, and its quantity
                // of 1 goes to MoreThanOne.
                var secondMeasureUnit = model.ItemMeasureUnits.Where(i =>i != firstMeasureUnit ).FirstOrDefault();
                await Validator.MoreThanOne(secondMeasureUnit?.Quantity ?? 0, "SecondQuntity", Titles.SecondQuntity);
                if (secondMeasureUnit != null)
                    await Validator.IsSelected(secondMeasureUnit.MeasureUnitId, nameof(firstMeasureUnit.MeasureUnitId),
                          Titles.SecondMeasureUnit);
            }

            // Any recorded key fails the request, and Response is built from the whole Validator.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(ClotheInputModel model)
        {
            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.ItemName);
            await Validator.ZeroOrMore(model.BoxesBalaita, nameof(model.BoxesBalaita), Titles.BoxesBalaita);
            await Validator.ZeroOrMore(model.Boxescontainer20, nameof(model.Boxescontainer20), Titles.Boxescontainer20);
            await Validator.ZeroOrMore(model.Boxescontainer40, nameof(model.Boxescontainer40), Titles.Boxescontainer40);
            await Validator.ZeroOrMore(model.MinimumQuantity, nameof(model.MinimumQuantity), Titles.MinimumQuantity);
            await Validator.ZeroOrMore(model.Weightbox, nameof(model.Weightbox), Titles.WeightBox);
            await Validator.MoreThanZero(model.ItemNumber, nameof(model.ItemNumber), Titles.ItemNumber);
            await Validator.MoreThanZero(model.NumberAlarmDays, nameof(model.NumberAlarmDays), Titles.NumberAlarmDays);

            await Validator.IsSelected(model.CategoryId, nameof(model.CategoryId), Titles.CategoryId);

            var firstMeasureUnit = model.ItemMeasureUnits.Where(i => i.Quantity == 1).FirstOrDefault();
            if (firstMeasureUnit != null)
            {
                await Validator.MoreThanZero(firstMeasureUnit.Quantity, "FirstQuantity", Titles.FirstQuantity);
                await Validator.IsSelected(firstMeasureUnit.MeasureUnitId, nameof(firstMeasureUnit.MeasureUnitId),
                    Titles.FirstMeasureUnitName);
            }

            // The same two-level rule as the plain create. For any other Sizelevel, entries beyond
            // the base unit in ItemMeasureUnits are not examined.
            if (model.Sizelevel == SizeLevel.Towlevel)
            {
                var secondMeasureUnit = model.ItemMeasureUnits.Where(i => i != firstMeasureUnit).FirstOrDefault();
                await Validator.MoreThanOne(secondMeasureUnit?.Quantity ?? 0, "SecondQuntity", Titles.SecondQuntity);
                if (secondMeasureUnit != null)
                    await Validator.IsSelected(secondMeasureUnit.MeasureUnitId, nameof(firstMeasureUnit.MeasureUnitId),
                          Titles.SecondMeasureUnit);
            }

            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(ImportInputModel model)
        {
            // Clearing first stops errors left on this instance by an earlier call from failing
            // this row. The other property checks in this class do not clear.
            Validator.Errors.Clear();
            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.ItemName);
            // Import rows name their category and units as text, so IsRequired is used where the
            // other paths check a selected id.
            await Validator.IsRequired(model.CategoryName, nameof(model.CategoryName), Titles.CategoryName);

            var firstMeasureUnit = model.ItemMeagerUnit.Where(i => i.Quantity == 1).FirstOrDefault();
            if (firstMeasureUnit != null)
            {
                await Validator.MoreThanZero(firstMeasureUnit.Quantity, "FirstQuantity", Titles.FirstQuantity);
                await Validator.IsRequired(firstMeasureUnit.MeasureUnitName, "MeasureUnitName",
                    Titles.FirstMeasureUnitName);
            }

            // Unlike the other paths, the second unit is checked whenever one exists, with no
            // size-level condition. A list holding only one entry with quantity 1 leaves
            // secondMeasureUnit null and skips these rules.
            var secondMeasureUnit = model.ItemMeagerUnit.Where(i => i != firstMeasureUnit).FirstOrDefault();
            if (secondMeasureUnit != null)
            {
                await Validator.MoreThanOne(secondMeasureUnit.Quantity, "SecondQuntity", Titles.SecondQuntity);
                await Validator.IsRequired(secondMeasureUnit.MeasureUnitName, "MeasureUnitName", Titles.SecondMeasureUnit);
            }


            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        private async Task<bool> ValidateEditPropertyAsync(EditModel model)
        {
            // Edit applies the create rules except NumberAlarmDays, which is not checked here.
            await Validator.IsRequired(model.Name, nameof(model.Name), Titles.ItemName);
            await Validator.ZeroOrMore(model.BoxesBalaita, nameof(model.BoxesBalaita), Titles.BoxesBalaita);
            await Validator.ZeroOrMore(model.Boxescontainer20, nameof(model.Boxescontainer20), Titles.Boxescontainer20);
            await Validator.ZeroOrMore(model.Boxescontainer40, nameof(model.Boxescontainer40), Titles.Boxescontainer40);
            await Validator.ZeroOrMore(model.MinimumQuantity, nameof(model.MinimumQuantity), Titles.MinimumQuantity);
            await Validator.ZeroOrMore(model.Weightbox, nameof(model.Weightbox), Titles.WeightBox);
            await Validator.MoreThanZero(model.ItemNumber, nameof(model.ItemNumber), Titles.ItemNumber);

            await Validator.IsSelected(model.CategoryId, nameof(model.CategoryId), Titles.CategoryId);

            var firstMeasureUnit = model.ItemMeasureUnits.Where(i => i.Quantity == 1).FirstOrDefault();
            if (firstMeasureUnit != null)
            {
                await Validator.MoreThanZero(firstMeasureUnit.Quantity, "FirstQuantity", Titles.FirstQuantity);
                await Validator.IsSelected(firstMeasureUnit.MeasureUnitId, nameof(firstMeasureUnit.MeasureUnitId),
                    Titles.FirstMeasureUnitName);
            }

            // The same two-level rule as the create paths: the second entry's quantity goes to
            // MoreThanOne, and its MeasureUnitId is checked only when that entry exists.
            if (model.Sizelevel == SizeLevel.Towlevel)
            {
                var secondMeasureUnit = model.ItemMeasureUnits.Where(i => i != firstMeasureUnit).FirstOrDefault();
                await Validator.MoreThanOne(secondMeasureUnit?.Quantity ?? 0, "SecondQuntity", Titles.SecondQuntity);

                if (secondMeasureUnit != null)
                    await Validator.IsSelected(secondMeasureUnit.MeasureUnitId, nameof(firstMeasureUnit.MeasureUnitId),
                          Titles.SecondMeasureUnit);

            }
            // Fails on any recorded key, with Response carrying all of the Validator's errors.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Response.Fail(Validator, ResponseState.BadRequest);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }
    }
}
