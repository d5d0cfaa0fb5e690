/*
 * MediatR request holding one Guid; the handler reports the result as a Response of bool.
 */
using MediatR;

using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.ManufacturingProcesses;

public class DeleteManufacturingRequest : IRequest<Response<bool>>
{
    public Guid Id { get; set; }

    public DeleteManufacturingRequest(Guid id)
    {
        Id = id;
    }
}
