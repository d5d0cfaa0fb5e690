/*
 * Rejects a help video delete request whose Id is missing, that is null or the default value of
 * its type.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.HelpVideo.Commands.Delete;

namespace IxdaLor.ERP.Application.Validators.HelpVideo;

public class DeleteHelpVideoCommandValidator : AbstractValidator<DeleteHelpVideoCommand>
{
    public DeleteHelpVideoCommandValidator()
    {
        RuleFor(x => x.Id)
            .NotEmpty().WithMessage("معرف فيديو الشرح مطلوب");
    }
}
