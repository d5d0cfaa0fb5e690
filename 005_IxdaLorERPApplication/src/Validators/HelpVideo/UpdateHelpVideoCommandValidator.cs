/*
 * Validates a help-video update command: Id, screen key, title and file name are required, with
 * length caps of 100, 200 and 260 characters, and the repository must not already hold the same
 * file for that screen.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.HelpVideo.Commands.Update;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.HelpVideo
{
    public class UpdateHelpVideoCommandValidator : AbstractValidator<UpdateHelpVideoCommand>
    {
        private readonly IUnitOfWork _unitOfWork;

        public UpdateHelpVideoCommandValidator(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;

            RuleFor(x => x.Id)
                .NotEmpty().WithMessage("معرف فيديو الشرح مطلوب");

            RuleFor(x => x.Input.ScreenKey)
                .NotEmpty().WithMessage("الشاشة مطلوبة")
                .MaximumLength(100).WithMessage("مفتاح الشاشة يجب ألا يتجاوز 100 حرف");

            RuleFor(x => x.Input.Title)
                .NotEmpty().WithMessage("عنوان الفيديو مطلوب")
                .MaximumLength(200).WithMessage("عنوان الفيديو يجب ألا يتجاوز 200 حرف");

            RuleFor(x => x.Input.FileName)
                .NotEmpty().WithMessage("اسم ملف الفيديو مطلوب")
                .MaximumLength(260).WithMessage("اسم الملف يجب ألا يتجاوز 260 حرف");

            // Passes Id, Domain, ScreenKey and FileName with the cancellation token; Domain itself
            // is not validated here, and the check runs only when screen key and file name are
            // both non-empty.
            RuleFor(x => x)
                .MustAsync(async (req, ct) => !await _unitOfWork.HelpVideos.IsExistAsync(req.Id, req.Input.Domain, req.Input.ScreenKey, req.Input.FileName, ct))
                .WithMessage("هذا الملف مُسجَّل مسبقاً لهذه الشاشة")
                .When(x => !string.IsNullOrEmpty(x.Input.ScreenKey) && !string.IsNullOrEmpty(x.Input.FileName));
        }
    }
}
