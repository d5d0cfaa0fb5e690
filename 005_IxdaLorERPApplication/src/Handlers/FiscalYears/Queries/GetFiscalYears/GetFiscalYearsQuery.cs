/*
 * Returns every fiscal year, with no filter or paging, as output models to callers who hold the
 * view permission for fiscal-year closing. Each entity is mapped field by field, including its
 * status and its closing user and time.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.FiscalYears;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;

namespace IxdaLor.ERP.Application.Handlers.FiscalYears.Queries.GetFiscalYears;

public record GetFiscalYearsQuery : IQuery<IEnumerable<OutputModel>>;

public class GetFiscalYearsQueryHandler : IQueryHandler<GetFiscalYearsQuery, IEnumerable<OutputModel>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    public GetFiscalYearsQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    public async System.Threading.Tasks.Task<Response<IEnumerable<OutputModel>>> Handle(GetFiscalYearsQuery request, System.Threading.CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewClosethefincialyear))
            return (Response<IEnumerable<OutputModel>>)Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);

        // All fiscal years are loaded, and an empty repository gives a successful empty sequence.
        var fiscalYears = await _unitOfWork.FiscalYears.GetAllAsync();

        // Enumerable.Select is deferred, so this mapping runs when the response's sequence is
        // enumerated, not here. ClosedAt and ClosedBy are copied as they stand, even for years
        // that are not closed.
        var outputs = System.Linq.Enumerable.Select(fiscalYears, fy => new OutputModel
        {
            Id = fy.Id,
            Code = fy.Code,
            StartDate = fy.StartDate,
            EndDate = fy.EndDate,
            Status = fy.Status,
            ClosedAt = fy.ClosedAt,
            ClosedBy = fy.ClosedBy,
            CreatedAt = fy.CreatedAt
        });

        return Response.Success(outputs);
    }
}
