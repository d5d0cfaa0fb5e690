using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Place.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.Place
{
    /// <summary>
    /// مثيل فالديتر لأمر حذف مكان
    /// Validator instance for deleting a place command
    /// </summary>
    public class DeletePlaceCommandValidator : AbstractValidator<DeletePlaceCommand>
    {
        /// <summary>
        /// منشئ مثيل فالديتر لأمر حذف مكان
        /// Constructor for DeletePlaceCommandValidator
        /// </summary>
        public DeletePlaceCommandValidator()
        {
            // NotEmpty treats the type's default value as missing, so a zero or empty id fails
            // here.
            RuleFor(x => x.Id)
                .NotEmpty()
                .WithMessage("معرف المكان مطلوب");

        }
    }
}
