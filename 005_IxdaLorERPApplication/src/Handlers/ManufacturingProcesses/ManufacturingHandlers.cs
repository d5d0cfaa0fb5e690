/*
 * Six MediatR handlers, one each for create, update, delete, get-one, filtered list and preload of
 * manufacturing processes. Each one awaits a single call on the injected IManufacturingBusiness
 * and returns that Response without changing it. None of them reads the cancellation token or
 * checks the user here.
 */
using MediatR;
using IxdaLor.ERP.Application.IBusiness.ManufacturingProcesses;
using IxdaLor.ERP.Application.Requests.ManufacturingProcesses;
using IxdaLor.ERP.Core.Models.ManufacturingProcesses;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.ManufacturingProcesses;

public class CreateManufacturingRequestHandler(IManufacturingBusiness business)
    : IRequestHandler<CreateManufacturingRequest, Response<KeyValuePair>>
{
    /// <summary>
    /// Only request.Model is forwarded, and the resulting key pair comes from the business layer.
    /// </summary>
    public async Task<Response<KeyValuePair>> Handle(
        CreateManufacturingRequest request,
        CancellationToken cancellationToken) => await business.CreateAsync(request.Model);
}

public class UpdateManufacturingRequestHandler(IManufacturingBusiness business)
    : IRequestHandler<UpdateManufacturingRequest, Response<KeyValuePair>>
{
    /// <summary>
    /// The Id is passed separately from the Model, so the record to update is chosen by the
    /// request's Id.
    /// </summary>
    public async Task<Response<KeyValuePair>> Handle(
        UpdateManufacturingRequest request,
        CancellationToken cancellationToken) => await business.UpdateAsync(request.Id, request.Model);
}

public class DeleteManufacturingRequestHandler(IManufacturingBusiness business)
    : IRequestHandler<DeleteManufacturingRequest, Response<bool>>
{
    /// <summary>
    /// Returns the business layer's Response of bool for the given Id, with no extra handling of
    /// unknown Ids here.
    /// </summary>
    public async Task<Response<bool>> Handle(
        DeleteManufacturingRequest request,
        CancellationToken cancellationToken) => await business.DeleteAsync(request.Id);
}

public class GetManufacturingRequestHandler(IManufacturingBusiness business)
    : IRequestHandler<GetManufacturingRequest, Response<OutputModel>>
{
    public async Task<Response<OutputModel>> Handle(
        GetManufacturingRequest request,
        CancellationToken cancellationToken) => await business.GetByIdAsync(request.Id);
}

public class GetManufacturingsRequestHandler(IManufacturingBusiness business)
    : IRequestHandler<GetManufacturingsRequest, Response<IEnumerable<OutputModel>>>
{
    /// <summary>
    /// The request's Filter is forwarded as is, so any paging or criteria handling lives in
    /// IndexAsync.
    /// </summary>
    public async Task<Response<IEnumerable<OutputModel>>> Handle(
        GetManufacturingsRequest request,
        CancellationToken cancellationToken) => await business.IndexAsync(request.Filter);
}

public class PreloadManufacturingRequestHandler(IManufacturingBusiness business)
    : IRequestHandler<PreloadManufacturingRequest, Response<PreloadModel>>
{
    /// <summary>
    /// LoadAsync takes no arguments, so no field of the preload request is used.
    /// </summary>
    public async Task<Response<PreloadModel>> Handle(
        PreloadManufacturingRequest request,
        CancellationToken cancellationToken) => await business.LoadAsync();
}
