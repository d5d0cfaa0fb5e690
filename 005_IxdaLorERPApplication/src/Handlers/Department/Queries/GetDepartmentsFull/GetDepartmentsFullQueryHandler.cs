/*
 * Returns every department's full output model, ordered by number, for callers with the
 * view-department permission. Others get Forbidden before any data is read.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Departments;
using IxdaLor.ERP.Core.Models.Departments;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Department.Queries.GetDepartmentsFull;

public class GetDepartmentsFullQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser) : IQueryHandler<GetDepartmentsFullQuery, List<OutputModel>>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;

    public async Task<Response<List<OutputModel>>> Handle(GetDepartmentsFullQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewDepartment))
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);

        List<OutputModel> outputModels = await _unitOfWork.Departments.GetAllAsync(AsDepartment.Model);

        return Response.Success(
            outputModels.OrderBy(d => d.Number, StringComparer.Ordinal
        ).ToList());
    }
}
