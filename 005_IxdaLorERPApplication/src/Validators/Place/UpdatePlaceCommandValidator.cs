/*
 * Checks an update-place command. The id must be non-empty and the place type must be a declared
 * enum value. The place type then decides which name property is required, and that name may have
 * at most 100 characters. Country, City, Location and Street each check only their own name field,
 * and the other name fields on the input are ignored. For any other place type value, no name rule
 * runs.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Place.Commands.Update;
using IxdaLor.ERP.Core.Models.Enums.Place;

namespace IxdaLor.ERP.Application.Validators.Place
{
    public class UpdatePlaceCommandValidator : AbstractValidator<UpdatePlaceCommand>
    {
        public UpdatePlaceCommandValidator()
        {
            // NotEmpty rejects null, an empty string, or the default value of the Id's type.
            RuleFor(x => x.Id).
                NotEmpty()
                .WithMessage("معرف المكان مطلوب");

            // IsInEnum rejects numbers cast to PlaceType that match no declared member.
            RuleFor(x => x.Input.PlaceType).
               IsInEnum()
               .WithMessage("نوع المكان غير صحيح");

            // The four When blocks compare the same property against different values, so at most
            // one name rule applies to a single command.
            When(x => x.Input.PlaceType == PlaceType.Country, () =>
            {
                // Both checks fail for different inputs. An empty name gets the required message
                // and passes the length check, while a 101-character name fails only
                // MaximumLength.
                RuleFor(x => x.Input.CountryName)
                .NotEmpty()
                .WithMessage("اسم الدولة مطلوب")
                .MaximumLength(100)
                .WithMessage("اسم الدولة يجب ألا يتجاوز 100 حرف");
            });

            When(x => x.Input.PlaceType == PlaceType.City, () =>
            {
                RuleFor(x => x.Input.CityName)
                .NotEmpty()
                .WithMessage("اسم المدينة مطلوب")
                .MaximumLength(100)
                .WithMessage("اسم المدينة يجب ألا يتجاوز 100 حرف ");
            });


            When(x => x.Input.PlaceType == PlaceType.Location, () =>
            {
                RuleFor(x => x.Input.LocationyName)
                .NotEmpty()
                .WithMessage("اسم المنطقة مطلوب")
                .MaximumLength(100)
                .WithMessage("اسم المنطقة يجب ألا يتجاوز 100 حرف");
            });


            When(x => x.Input.PlaceType == PlaceType.Street, () =>
            {
                RuleFor(x => x.Input.StreetName)
                .NotEmpty()
                .WithMessage("اسم الشارع مطلوب")
                .MaximumLength(100)
                .WithMessage("اسم الشارع يجب ألا يتجاوز 100 حرف");
            });
        }
    }
}
