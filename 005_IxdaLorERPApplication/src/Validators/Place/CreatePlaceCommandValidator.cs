/*
 * Validates a create-place command in three stages. First, the place type must be a defined
 * PlaceType value. Next, a When block matching that type requires the parent id for its level and
 * a name of at most 100 characters. Last, the repository from the injected unit of work is asked
 * whether the input already exists, and the command fails if it does.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Place.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.Enums.Place;

namespace IxdaLor.ERP.Application.Validators.Place
{
    /// <summary>
    /// مثيل فالديتر لأمر إنشاء مكان جديد
    /// Validator instance for creating a new place command
    /// </summary>
    public class CreatePlaceCommandValidator : AbstractValidator<CreatePlaceCommand>
    {
        /// <summary>
        /// The unit of work is captured by the existence lambda below, so the repository is queried
        /// each time validation runs, not when the validator is built.
        /// </summary>
        public CreatePlaceCommandValidator(IUnitOfWork unitOfWork)
        {
            // An integer cast to PlaceType that names no member fails here, and it also matches
            // none of the When blocks below.
            RuleFor(x => x.Input.PlaceType)
                .IsInEnum()
                .WithMessage("نوع المكان غير صحيح");

            // Validation based on place type
            When(x => x.Input.PlaceType == PlaceType.Country, () =>
            {
                RuleFor(x => x.Input.CountryName)
                    .NotEmpty()
                    .WithMessage("اسم الدولة مطلوب")
                    .MaximumLength(100)
                    .WithMessage("اسم الدولة يجب ألا يتجاوز 100 حرف");
            });

            // Each level below Country requires the id of its parent level, so a City needs a
            // CountryId. NotEmpty fails when that id is null or its type's default value.
            When(x => x.Input.PlaceType == PlaceType.City, () =>
            {
                RuleFor(x => x.Input.CountryId)
                    .NotEmpty()
                    .WithMessage("معرف الدولة مطلوب");
                RuleFor(x => x.Input.CityName)
                    .NotEmpty()
                    .WithMessage("اسم المدينة مطلوب")
                    .MaximumLength(100)
                    .WithMessage("اسم المدينة يجب ألا يتجاوز 100 حرف");
            });

            When(x => x.Input.PlaceType == PlaceType.Location, () =>
            {
                RuleFor(x => x.Input.CityId)
                    .NotEmpty()
                    .WithMessage("معرف المدينة مطلوب");
                RuleFor(x => x.Input.LocationyName)
                    .NotEmpty()
                    .WithMessage("اسم المنطقة مطلوب")
                    .MaximumLength(100)
                    .WithMessage("اسم المنطقة يجب ألا يتجاوز 100 حرف");
            });

            When(x => x.Input.PlaceType == PlaceType.Street, () =>
            {
                RuleFor(x => x.Input.LocationId)
                    .NotEmpty()
                    .WithMessage("معرف المنطقة مطلوب");
                RuleFor(x => x.Input.StreetName)
                    .NotEmpty()
                    .WithMessage("اسم الشارع مطلوب")
                    .MaximumLength(100)
                    .WithMessage("اسم الشارع يجب ألا يتجاوز 100 حرف");
            });

            // This rule sits outside every When block, so it runs for all inputs, even one whose
            // type failed the enum check.
            RuleFor(x => x.Input)
                .MustAsync(async (Input, _) =>
                {
                    var exists = await unitOfWork.Places.IsExistAsync(Input);
                    return !exists;
                })
                .WithMessage("اسم المكان موجود مسبقاً");
        }
    }
}
