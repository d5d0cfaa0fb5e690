/*
 * Validates an item update command: synchronous rules cover the id, name, category, minimum
 * quantity and each measure-unit row, and a final asynchronous rule asks the unit of work's item
 * repository about the name, reporting a failure when it answers true.
 */
using System.Linq;
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.Item.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.Item
{
    public class UpdateItemCommandValidator : AbstractValidator<UpdateItemCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public UpdateItemCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف الصنف مطلوب");

            RuleFor(x => x.Input.Name)
                .NotEmpty().WithMessage("اسم الصنف مطلوب")
                .MaximumLength(500).WithMessage("اسم الصنف يجب ألا يتجاوز 500 حرف");

            RuleFor(x => x.Input.CategoryId)
                .NotEmpty().WithMessage("الفئة مطلوبة");

            RuleFor(x => x.Input.ItemMeasureUnits)
                .NotEmpty().WithMessage("يجب تحديد وحدة قياس واحدة على الأقل");

            RuleFor(x => x.Input.MinimumQuantity)
                .GreaterThanOrEqualTo(0).WithMessage("الحد الأدنى للكمية يجب ألا يكون سالباً");

            // Each measure-unit row is checked on its own: its quantity must be above zero, while
            // a price of zero is accepted.
            RuleForEach(x => x.Input.ItemMeasureUnits)
                .ChildRules(measureUnit =>
                {
                    measureUnit.RuleFor(m => m.MeasureUnitId)
                        .NotEmpty().WithMessage("وحدة القياس مطلوبة");

                    measureUnit.RuleFor(m => m.Quantity)
                        .GreaterThan(0).WithMessage("كمية وحدة القياس يجب أن تكون أكبر من صفر");

                    measureUnit.RuleFor(m => m.Price)
                        .GreaterThanOrEqualTo(0).WithMessage("سعر وحدة القياس يجب ألا يكون سالباً");
                });

            // Rejects a repeated unit id: ids 3, 5, 3 give two distinct values against a count of
            // three, so the rule fails; a null list passes here and is left to the NotEmpty rule
            // above.
            RuleFor(x => x.Input.ItemMeasureUnits)
                .Must(list => list == null || list.Select(u => u.MeasureUnitId).Distinct().Count() == list.Count)
                .WithMessage("لا يمكن تكرار وحدة القياس داخل الصنف نفسه");

            // Takes the whole command so both the id and the name reach the repository; skipped
            // for a blank or whitespace name, so no lookup runs for it.
            RuleFor(x => x)
                .MustAsync(async (cmd, ct) => 
                {
                    return !await _unitOfWork.Item.IsExistAsync(cmd.Id, cmd.Input.Name);
                })
                .WithMessage("اسم الصنف موجود مسبقاً")
                .When(x => !string.IsNullOrWhiteSpace(x.Input.Name));
        }
    }
}
