/*
 * Requires a help video lookup to carry an Id, failing when it is null or the default value of its
 * type.
 */
using FluentValidation;
using IxdaLor.ERP.Application.Handlers.HelpVideo.Queries.GetHelpVideo;

namespace IxdaLor.ERP.Application.Validators.HelpVideo;

public class GetHelpVideoQueryValidator : AbstractValidator<GetHelpVideoQuery>
{
    public GetHelpVideoQueryValidator()
    {
        RuleFor(x => x.Id)
            .NotEmpty().WithMessage("معرف فيديو الشرح مطلوب");
    }
}
