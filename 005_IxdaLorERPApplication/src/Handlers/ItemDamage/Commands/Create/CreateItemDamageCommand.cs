/*
 * Records an item damage by handing the input to ItemDamageBusiness, which produces a decimal
 * result. The handler builds a new business object for each request from the injected parameters.
 * It returns the CreateAsync task directly, without awaiting it and without checking any
 * permission itself.
 */
using System.Threading.Tasks;
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.ItemDamages;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ItemDamage.Commands.Create
{
    public record CreateItemDamageCommand(IxdaLor.ERP.Core.Models.ItemDamages.InputModel Input) : ICommand<decimal>;

    public class CreateItemDamageCommandHandler : ICommandHandler<CreateItemDamageCommand, decimal>
    {
        private readonly ApplicationParameters _parameters;
        #region Contructor...
        public CreateItemDamageCommandHandler(ApplicationParameters parameters)
        {
            _parameters = parameters;
        }
        #endregion
        public Task<Response<decimal>> Handle(CreateItemDamageCommand request, CancellationToken cancellationToken)
            => new ItemDamageBusiness(_parameters).CreateAsync(request.Input);
    }
}
