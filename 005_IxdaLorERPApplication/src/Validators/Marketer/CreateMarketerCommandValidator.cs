/*
 * Validates a marketer-creation command: name, number, street and marketing area are checked in
 * memory, then number, card number and passport number are each checked for uniqueness through the
 * Marketers repository.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Marketer.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Marketer;

public class CreateMarketerCommandValidator : AbstractValidator<CreateMarketerCommand>
{
    private readonly IUnitOfWork _unitOfWork;

    public CreateMarketerCommandValidator(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork;

        RuleFor(x => x.Input.Name)
            .NotEmpty().WithMessage("اسم المسوّق مطلوب")
            .MaximumLength(200).WithMessage("اسم المسوّق يجب ألا يتجاوز 200 حرف");

        RuleFor(x => x.Input.Number)
            .GreaterThan(0).WithMessage("رقم المسوّق يجب أن يكون أكبر من صفر");

        RuleFor(x => x.Input.StreetId)
            .NotEmpty().WithMessage("الشارع مطلوب");

        RuleFor(x => x.Input.MarketingAreaId)
            .NotEmpty().WithMessage("منطقة التسويق مطلوبة");

        // Skipped for non-positive numbers, which the GreaterThan rule already rejects, so no
        // repository query is made for them.
        RuleFor(x => x.Input.Number)
            .MustAsync(async (number, ct) =>
            {
                var exists = await _unitOfWork.Marketers.IsExist(Guid.Empty, number);
                return !exists;
            }).When(x => x.Input.Number > 0)
            .WithMessage("رقم المسوّق موجود مسبقاً");

        // Card number is optional: a null, empty or whitespace value skips the uniqueness query,
        // so this validator lets several marketers have no card number.
        RuleFor(x => x.Input.CardNumber)
            .MustAsync(async (card, ct) =>
            {
                var exists = await _unitOfWork.Marketers.IsExistByCardNumber(Guid.Empty, card);
                return !exists;
            }).When(x => !string.IsNullOrWhiteSpace(x.Input.CardNumber))
            .WithMessage("رقم البطاقة موجود مسبقاً");

        // Passport number follows the same optional rule, and like the other uniqueness checks
        // here passes Guid.Empty as the Id argument.
        RuleFor(x => x.Input.PassportNumber)
            .MustAsync(async (passport, ct) =>
            {
                var exists = await _unitOfWork.Marketers.IsExistByPassportNumber(Guid.Empty, passport);
                return !exists;
            }).When(x => !string.IsNullOrWhiteSpace(x.Input.PassportNumber))
            .WithMessage("رقم جواز السفر موجود مسبقاً");
    }
}
