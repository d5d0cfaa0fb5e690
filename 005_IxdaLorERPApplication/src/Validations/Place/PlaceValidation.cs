/*
 * Validates place records for creation and for removal, on top of the permission check inherited
 * from BaseValidation. The create path checks permission first. It then checks the fields that a
 * place of the given PlaceType needs, and finally asks the places repository whether an equal
 * place already exists. The removal path checks permission, then refuses the id when the
 * repository's HasItemAsync reports true for it. Each failing step sets Response for the caller
 * and returns false, and later steps are skipped.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Enums.Place;
using IxdaLor.ERP.Core.Models.Place;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Application.Validations.Place
{
    public class PlaceValidation : BaseValidation
    {
        /// <summary>
        /// Places repository used for the duplicate lookup and the item lookup during removal.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        public PlaceValidation(ApplicationParameters parameters) : base(parameters.CurrentUser)
        {
            _unitOfWork = parameters.UnitOfWork;
        }

        /// <summary>
        /// Returns true only when permission, the field checks and the duplicate lookup all pass;
        /// IsExistAsync receives the whole model, so what counts as a duplicate is decided inside
        /// the repository.
        /// </summary>
        public async Task<bool> IsCorrectAsync(InputModel model, EnumPermission permission)
        {
            // A failed permission check returns false without this method setting Response.
            if (!await base.IsCorrectAsync(permission,false))
            {
                return await Task.FromResult(false);
            }
            if (!await ValidatePropertyAsync(model)) { return await Task.FromResult(false); }


            if (await _unitOfWork.Places.IsExistAsync(model))
            {
                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, Messages.PlaceExist);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }

        private async Task<bool> ValidatePropertyAsync(InputModel model)
        {
            // Each place type needs its own name, plus the parent it belongs to: a City needs a
            // selected country and a Location needs a selected city.
            if (model.PlaceType == PlaceType.Country)
            {
                await Validator.IsRequired(model.CountryName, nameof(model.CountryName), Titles.Contry);
            }
            else if (model.PlaceType == PlaceType.City)
            {
                // The selection error for CountryId is recorded under the CountryName key, not
                // CountryId.
                await Validator.IsSelected(model.CountryId, nameof(model.CountryName), Titles.Contry);
                await Validator.IsRequired(model.CityName, nameof(model.CityName), Titles.City);
            }
            else if (model.PlaceType == PlaceType.Location)
            {
                await Validator.IsSelected(model.CityId, nameof(model.CityName), Titles.City);
                await Validator.IsRequired(model.LocationyName, nameof(model.LocationyName), Titles.Location);
            }
            else
            {
                // Any type other than the three above, such as Street, needs the full chain:
                // country and city names, a selected location and a street name.
                await Validator.IsRequired(model.CountryName, nameof(model.CountryName), Titles.Contry);
                await Validator.IsRequired(model.CityName, nameof(model.CityName), Titles.City);
                await Validator.IsSelected(model.LocationId, nameof(model.LocationyName), Titles.Location);
                await Validator.IsRequired(model.StreetName, nameof(model.StreetName), Titles.Street);

            }

            // Any error recorded by the checks above fails the model with an Unacceptable response
            // that carries the validator's errors.
            if (Validator.Errors.Keys.Count > 0)
            {
                Response = Core.Shared.Response.Fail(Validator, ResponseState.Unacceptable);
                return await Task.FromResult(false);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Removal check that returns true only when HasItemAsync reports false for the id.
        /// </summary>
        public async Task<bool> IsCorrectAsync(EnumPermission permission, Guid id)
        {
            if (!await base.IsCorrectAsync(permission,false))
            {
                return await Task.FromResult(false);
            }
            if (await _unitOfWork.Places.HasItemAsync(id))
            {
                Core.Entities.Places.Place? place = await _unitOfWork.Places.FindAsync(id);

                // Picks the refusal message from the stored place's type; a type outside the four
                // listed throws InvalidOperationException instead of returning false.
                string message = place.PlaceType switch
                {
                    PlaceType.Country => Messages.CannotRemoveCountry,
                    PlaceType.City => Messages.CannotRemoveCity,
                    PlaceType.Location => Messages.CannotRemoveLocation,
                    PlaceType.Street => Messages.CannotRemoveStreet,
                    _ => throw new InvalidOperationException()
                };

                Response = Core.Shared.Response.Fail(ResponseState.BadRequest, message);
                return await Task.FromResult(false);
            }
            return await Task.FromResult(true);
        }
    }
}
