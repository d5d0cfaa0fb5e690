/*
 * Checks a new help video request: screen key, title and file name must be non-blank and within
 * 100, 200 and 260 characters, and no help video may already exist for the same domain, screen key
 * and file name.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.HelpVideo.Commands.Create;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validators.HelpVideo;

public class CreateHelpVideoCommandValidator : AbstractValidator<CreateHelpVideoCommand>
{
    private readonly IUnitOfWork _unitOfWork;

    public CreateHelpVideoCommandValidator(IUnitOfWork unitOfWork)
    {
        _unitOfWork = unitOfWork;

        RuleFor(x => x.Input.ScreenKey)
            .NotEmpty().WithMessage("الشاشة مطلوبة")
            .MaximumLength(100).WithMessage("مفتاح الشاشة يجب ألا يتجاوز 100 حرف");

        RuleFor(x => x.Input.Title)
            .NotEmpty().WithMessage("عنوان الفيديو مطلوب")
            .MaximumLength(200).WithMessage("عنوان الفيديو يجب ألا يتجاوز 200 حرف");

        RuleFor(x => x.Input.FileName)
            .NotEmpty().WithMessage("اسم ملف الفيديو مطلوب")
            .MaximumLength(260).WithMessage("اسم الملف يجب ألا يتجاوز 260 حرف");

        // The whole command is passed so Domain joins the lookup; the guard only skips a null or
        // empty key or name, so whitespace-only values still reach the query.
        RuleFor(x => x)
            .MustAsync(async (req, ct) =>
                !await _unitOfWork.HelpVideos.IsExistAsync(
                    req.Input.Domain, req.Input.ScreenKey, req.Input.FileName, ct))
            .WithMessage("هذا الملف مُسجَّل مسبقاً لهذه الشاشة")
            .When(x => !string.IsNullOrEmpty(x.Input.ScreenKey) && !string.IsNullOrEmpty(x.Input.FileName));
    }
}
