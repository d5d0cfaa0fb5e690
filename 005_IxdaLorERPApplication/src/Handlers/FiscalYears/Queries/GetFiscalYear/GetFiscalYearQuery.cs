/*
 * Returns one fiscal year by id as an OutputModel, after checking that the current user holds the
 * ViewClosethefincialyear permission. The handler reads the record through the unit of work,
 * copies eight of its fields into the output and changes nothing.
 */
using MediatR;

using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.FiscalYears;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.FiscalYears.Queries.GetFiscalYear;

public record GetFiscalYearQuery(Guid Id) : IQuery<OutputModel>;

public class GetFiscalYearQueryHandler : IQueryHandler<GetFiscalYearQuery, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    public GetFiscalYearQueryHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    public async Task<Response<OutputModel>> Handle(GetFiscalYearQuery request, CancellationToken cancellationToken)
    {
        // The permission is checked before any lookup, so a user without it gets Forbidden even
        // for an id that does not exist.
        if (!_currentUser.HasPermission(EnumPermission.ViewClosethefincialyear))
            return Response.Fail<OutputModel>(ResponseState.Forbidden, Core.Resources.Messages.DontHavePermission);

        var data = await _unitOfWork.FiscalYears.FindAsync(request.Id);
        // A missing id yields NotFound with a fixed English message rather than a resource string.
        if (data is null)
            return Response.Fail<OutputModel>(ResponseState.NotFound, "FiscalYear not found.");

        return Response.Success(new OutputModel
        {
            Id = data.Id,
            Code = data.Code,
            StartDate = data.StartDate,
            EndDate = data.EndDate,
            Status = data.Status,
            ClosedAt = data.ClosedAt,
            ClosedBy = data.ClosedBy,
            CreatedAt = data.CreatedAt
        });
    }
}
