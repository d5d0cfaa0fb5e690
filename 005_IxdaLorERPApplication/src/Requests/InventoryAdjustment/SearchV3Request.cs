using MediatR;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Requests.InventoryAdjustment;

public class SearchV3Request : IRequest<Response<PaginationModel<CustomAdjustmentModelV3>>>
{
    public string? SearchItem { get; set; }

    /// <summary>
    /// Null leaves the search unrestricted by locker.
    /// </summary>
    public Guid? LockerId { get; set; }
    public Guid InventoryId { get; set; }
    public int Number { get; set; }
    public bool ShowFinishedQuntity { get; set; }

    public bool ShowEditItem { get; set; }
    public bool ShowNotEditItem { get; set; }

    /// <summary>
    /// Paging starts at page 1 with 25 rows unless the caller sets otherwise.
    /// </summary>
    public int CurrentPage { get; set; } = 1;
    public int PageSize { get; set; } = 25;
}
