/*
 * Creates an inventory adjustment by handing the command's input to InventoryAdjustmentBusiness
 * and returning its Response unchanged. The handler holds only its injected unit of work, current
 * user and mediator. It builds a new business object on every call from these, so nothing is kept
 * between requests. It does not check permissions, catch errors or commit itself; all of that is
 * left to CreateAsync.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.InventoryAdjustments;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Commands.Create
{
    public class CreateInventoryAdjustmentCommandHandler : ICommandHandler<CreateInventoryAdjustmentCommand>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IMediator _mediator;

        public CreateInventoryAdjustmentCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _mediator = mediator;
        }

        public async Task<Response> Handle(CreateInventoryAdjustmentCommand request, CancellationToken cancellationToken)
        {
            // The unit of work goes in twice, inside ApplicationParameters and as its own
            // argument, so the business object and its parameters share one unit of work; the
            // third argument is null.
            InventoryAdjustmentBusiness inventoryAdjustmentBusiness = new(
                new ApplicationParameters(_unitOfWork, _currentUser, _mediator)
                ,_unitOfWork, null
            );

            // The cancellation token is not passed on, so CreateAsync runs to the end even if the
            // request is cancelled.
            return await inventoryAdjustmentBusiness.CreateAsync(request.Input);

        }
    }
}
