using MediatR;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.InventoryAdjustment;
/// <summary>
/// Takes no input; the result is the ItemDamages preload model.
/// </summary>
public class PreloadRequest : IRequest<Response<PreloadModel>>;
