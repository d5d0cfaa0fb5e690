/*
 * Creates an inventory movement from the input model by handing it to a business object built from
 * the shared application parameters. The handler adds no permission check of its own. It returns
 * the business task directly without awaiting it.
 */
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.InventoryMovements;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.InventoryMovements;

namespace IxdaLor.ERP.Application.Handlers.InventoryMovements.Commands.Create
{
    public record CreateInventoryMovementCommand(InputModel Input) :  ICommand;

    public class CreateInventoryMovementCommandHandler : ICommandHandler<CreateInventoryMovementCommand>
    {
        /// <summary>
        /// Carries the shared application context, such as the current user, into the business
        /// object.
        /// </summary>
        private readonly ApplicationParameters _paramters;
        public CreateInventoryMovementCommandHandler(ApplicationParameters parameters)
        {
            _paramters = parameters;
        }
        public Task<Response> Handle(CreateInventoryMovementCommand request, CancellationToken cancellationToken)
        {
            // A new business object is built per request, with null passed as its second
            // constructor argument.
            var bussniess = new InventoryMovementBusiness(_paramters, null);
            return bussniess.CreateAsync(request.Input);
        }
    }
}
