/*
 * Creates an internal sale. Before delegating, the handler fills an empty UserId and an empty
 * SourceDepartmentId from the current user, editing the caller's input model in place. It then
 * hands the input to a new InternalSaleBusiness built from the injected ApplicationParameters. The
 * result is a pair of Guids, returned exactly as CreateAsync produces it.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.InternalSales;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Models.InternalSales;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.InternalSale.Commands.Create
{
    /// <summary>
    /// Create an InternalSale with optional InventoryAdjustmentItems.
    /// </summary>
    public record CreateInternalSaleCommand(InputModel Input) : ICommand<KeyValuePair<Guid, Guid>>;

    public class CreateInternalSaleCommandHandler : ICommandHandler<CreateInternalSaleCommand, KeyValuePair<Guid, Guid>>
    {
        private readonly ApplicationParameters _parameters;

        public CreateInternalSaleCommandHandler(ApplicationParameters parameters)
        {
            _parameters = parameters;
        }

        public Task<Response<KeyValuePair<Guid, Guid>>> Handle(CreateInternalSaleCommand request, CancellationToken cancellationToken)
        {
            // Only Guid.Empty is replaced; a UserId supplied by the caller is kept even if it
            // differs from the current user.
            if (request.Input.UserId == Guid.Empty)
                request.Input.UserId = _parameters.CurrentUser.Id;

            // Handle Branch ID for single/multi branch scenarios
            if (request.Input.SourceDepartmentId == Guid.Empty)
            {
                // When CurrentBranchId is null, the coalescing writes Guid.Empty back, so the sale
                // reaches CreateAsync with an empty source department.
                request.Input.SourceDepartmentId = _parameters.CurrentUser.CurrentBranchId ?? Guid.Empty;
            }

            // The business task is returned without await, so the response comes straight from
            // CreateAsync.
            return new InternalSaleBusiness(_parameters).CreateAsync(request.Input);
        }
    }
}
