/*
 * Validates a create-item command's input with FluentValidation before an item is created. It
 * checks the name, category, minimum quantity and the list of measure units, then checks that the
 * name is unique through the repository. The synchronous rules need no outside data, while the
 * uniqueness rule queries storage through the unit of work.
 */
using System.Linq;
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Item.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Item
{
    /// <summary>
    /// Validator for CreateItemCommand
    /// </summary>
    public class CreateItemCommandValidator : AbstractValidator<CreateItemCommand>
    {
        /// <summary>
        /// Only the asynchronous name-uniqueness rule uses this field.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        public CreateItemCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم الصنف مطلوب")
                .MaximumLength(500).WithMessage("اسم الصنف يجب ألا يتجاوز 500 حرف");

            RuleFor(x => x.Input.CategoryId)
                .NotEmpty().WithMessage("الفئة مطلوبة");

            RuleFor(x => x.Input.ItemMeasureUnits)
                .NotEmpty().WithMessage("يجب تحديد وحدة قياس واحدة على الأقل");

            RuleFor(x => x.Input.MinimumQuantity)
                .GreaterThanOrEqualTo(0).WithMessage("الحد الأدنى للكمية يجب ألا يكون سالباً");

            // Each measure unit is checked on its own: Quantity must be strictly positive, while
            // Price may be zero.
            RuleForEach(x => x.Input.ItemMeasureUnits).ChildRules(measureUnit =>
            {
                measureUnit.RuleFor(m => m.MeasureUnitId)
                    .NotEmpty().WithMessage("وحدة القياس مطلوبة");
                measureUnit.RuleFor(m => m.Quantity)
                    .GreaterThan(0).WithMessage("كمية وحدة القياس يجب أن تكون أكبر من صفر");
                measureUnit.RuleFor(m => m.Price)
                    .GreaterThanOrEqualTo(0).WithMessage("سعر وحدة القياس يجب ألا يكون سالباً");
            });

            // A null list passes here because the NotEmpty rule already reports it. The rule
            // compares the distinct MeasureUnitId count with the list count, so ids [A, B, A] give
            // 2 against 3 and fail.
            RuleFor(x => x.Input.ItemMeasureUnits).Must(list =>
                list == null || list.Select(u => u.MeasureUnitId).Distinct().Count() == list.Count
            ).WithMessage("لا يمكن تكرار وحدة القياس داخل الصنف نفسه");

            // Blank names skip this query, so they get only the NotEmpty message.
            RuleFor(x => x.Input.Name)
                .MustAsync(async (name, ct) => !await _unitOfWork.Item.IsExistAsync(name))
                .When(x => !string.IsNullOrWhiteSpace(x.Input.Name))
                .WithMessage("اسم الصنف موجود مسبقاً");
        }
    }
}
