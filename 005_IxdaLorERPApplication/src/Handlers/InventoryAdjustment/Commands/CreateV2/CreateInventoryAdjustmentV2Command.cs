/*
 * Creates an inventory adjustment and its item adjustments through the V2 path. The handler
 * differs from the others here: it gets a unit of work, the current user and the mediator injected
 * separately rather than a ready ApplicationParameters. It assembles the parameters itself, then
 * awaits the business call and returns its non-generic Response.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.InventoryAdjustments;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.InventoryAdjustment.Commands.CreateV2
{
    /// <summary>
    /// Create an InventoryAdjustment along with its Item Adjustments (V2).
    /// </summary>
    public record CreateInventoryAdjustmentV2Command(InputModelV2 Input) : ICommand, IBaseCommand;

    public class CreateInventoryAdjustmentV2CommandHandler : ICommandHandler<CreateInventoryAdjustmentV2Command>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IMediator _mediator;

        public CreateInventoryAdjustmentV2CommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IMediator mediator)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _mediator = mediator;
        }

        public async Task<Response> Handle(CreateInventoryAdjustmentV2Command request, CancellationToken cancellationToken)
        {
            // The last five constructor arguments are null, so any business code that reads those
            // slots sees null. The same IUnitOfWork instance goes into the parameters and into the
            // business constructor, so both work against one unit of work.
            InventoryAdjustmentBusiness business = new(new ApplicationParameters(_unitOfWork, _currentUser, _mediator, null, null, null, null, null), _unitOfWork);
            // Unlike the other handlers, this one awaits the business call, which is why Handle is
            // marked async.
            return await business.CreateV2Async(request.Input);
        }
    }
}
