/*
 * MediatR request wrapping a manufacturing InputModel; its Response carries a KeyValuePair, not a
 * full OutputModel.
 */
using MediatR;

using IxdaLor.ERP.Core.Models.ManufacturingProcesses;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.ManufacturingProcesses;

public class CreateManufacturingRequest : IRequest<Response<KeyValuePair>>
{
    public InputModel Model { get; set; }

    public CreateManufacturingRequest(InputModel model)
    {
        Model = model;
    }
}
