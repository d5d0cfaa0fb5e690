/*
 * MediatR request pairing a target Guid with a new InputModel; like the create request, it is
 * answered with a KeyValuePair rather than an OutputModel.
 */
using MediatR;

using IxdaLor.ERP.Core.Models.ManufacturingProcesses;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.ManufacturingProcesses;

public class UpdateManufacturingRequest : IRequest<Response<KeyValuePair>>
{
    public Guid Id { get; set; }
    public InputModel Model { get; set; }

    public UpdateManufacturingRequest(Guid id, InputModel model)
    {
        Id = id;
        Model = model;
    }
}
