/*
 * Returns one department's output model to callers who hold the view-department permission. The
 * permission check runs before the repository is touched, so a caller without the permission gets
 * Forbidden even for an id that does not exist. A department that is found is mapped with ToModel
 * and wrapped as a success.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Departments;
using IxdaLor.ERP.Core.Models.Departments;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Department.Queries.GetDepartment;

public class GetDepartmentQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser) : IQueryHandler<GetDepartmentQuery, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;

    public async Task<Response<OutputModel>> Handle(GetDepartmentQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewDepartment))
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);

        Core.Domains.Departments.Department? department = await _unitOfWork.Departments.FindAsync(request.Id, true);
        // A null lookup result becomes a NotFound failure rather than an exception.
        if (department is null)
            return Response.Fail(ResponseState.NotFound, Messages.DepartmentNotFound);

        return Response.Success(department.ToModel());
    }
}
