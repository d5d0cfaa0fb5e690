/*
 * MediatR request with no data, answered with a PreloadModel; the empty constructor adds nothing.
 */
using MediatR;

using IxdaLor.ERP.Core.Models.ManufacturingProcesses;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.ManufacturingProcesses;

public class PreloadManufacturingRequest : IRequest<Response<PreloadModel>>
{
    public PreloadManufacturingRequest()
    {
    }
}
