/*
 * MediatR request holding one Guid and answered with a single manufacturing OutputModel; the
 * constructor only copies the id.
 */
using MediatR;

using IxdaLor.ERP.Core.Models.ManufacturingProcesses;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.ManufacturingProcesses;

public class GetManufacturingRequest : IRequest<Response<OutputModel>>
{
    public Guid Id { get; set; }

    public GetManufacturingRequest(Guid id)
    {
        Id = id;
    }
}
