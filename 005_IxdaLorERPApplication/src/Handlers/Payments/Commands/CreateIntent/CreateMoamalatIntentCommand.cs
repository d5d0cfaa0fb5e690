using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Payments;

namespace IxdaLor.ERP.Application.Handlers.Payments.Commands.CreateIntent
{
    // أمر بدء عملية دفع عبر بوابة معاملات.
    public record CreateMoamalatIntentCommand(InputModel Input) : ICommand<MoamalatIntentModel>;
}
