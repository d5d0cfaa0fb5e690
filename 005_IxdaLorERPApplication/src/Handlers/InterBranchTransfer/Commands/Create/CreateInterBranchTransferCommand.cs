/*
 * Creates an inter-branch transfer voucher. Before delegating, the handler fills in two fields the
 * caller may leave empty, the acting user and the source department, from the current user. It
 * then passes the edited input to a TransferVoucherBusiness that also receives the injected
 * inter-branch account resolver.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.TransferVouchers;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.InterBranchTransfer.Commands.Create
{
    /// <summary>
    /// Create an inter-branch transfer voucher with asset lines and GL entries.
    /// </summary>
    public record CreateInterBranchTransferCommand(InterBranchTransferInputModel Input) : ICommand<Guid>;

    public class CreateInterBranchTransferCommandHandler : ICommandHandler<CreateInterBranchTransferCommand, Guid>
    {
        private readonly ApplicationParameters _parameters;
        /// <summary>
        /// Of the handlers here, this is the only one that gets this resolver injected and forwards
        /// it to the business layer.
        /// </summary>
        private readonly IInterBranchAccountResolver _resolver;

        public CreateInterBranchTransferCommandHandler(ApplicationParameters parameters, IInterBranchAccountResolver resolver)
        {
            _parameters = parameters;
            _resolver = resolver;
        }

        public Task<Response<Guid>> Handle(CreateInterBranchTransferCommand request, CancellationToken cancellationToken)
        {
            // This changes the caller's input model in place, so the filled-in UserId stays
            // visible on the request object after Handle returns.
            if (request.Input.UserId == Guid.Empty)
                request.Input.UserId = _parameters.CurrentUser.Id;

            // Handle Branch ID for single/multi branch scenarios
            if (request.Input.SourceDepartmentId == Guid.Empty)
            {
                // If the current user has no current branch, the null-coalescing puts Guid.Empty
                // back, so a null CurrentBranchId still leaves SourceDepartmentId empty when it
                // reaches the business call.
                request.Input.SourceDepartmentId = _parameters.CurrentUser.CurrentBranchId ?? Guid.Empty;
            }

            // The resolver is passed by parameter name, so other constructor arguments of
            // TransferVoucherBusiness can keep their defaults.
            return new TransferVoucherBusiness(_parameters, interBranchAccountResolver: _resolver).CreateInterBranchTransferAsync(request.Input);
        }
    }
}
