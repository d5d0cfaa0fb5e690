/*
 * MediatR request wrapping a FilterModel and answered with a sequence of OutputModel;
 * GetManufacturingRequest is the single-record form keyed by Guid.
 */
using MediatR;

using IxdaLor.ERP.Core.Models.ManufacturingProcesses;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.ManufacturingProcesses;

public class GetManufacturingsRequest : IRequest<Response<IEnumerable<OutputModel>>>
{
    public FilterModel Filter { get; set; }

    public GetManufacturingsRequest(FilterModel filter)
    {
        Filter = filter;
    }
}
