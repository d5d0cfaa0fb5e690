/*
 * Checks only that a delete-item command carries a non-empty Id; it does not check that the item
 * exists.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Item.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.Item
{
    /// <summary>
    /// Validator for DeleteItemCommand
    /// </summary>
    public class DeleteItemCommandValidator : AbstractValidator<DeleteItemCommand>
    {
        public DeleteItemCommandValidator()
        {
            RuleFor(x => x.Id).NotEmpty().WithMessage("معرف الصنف مطلوب");
        }
    }
}
