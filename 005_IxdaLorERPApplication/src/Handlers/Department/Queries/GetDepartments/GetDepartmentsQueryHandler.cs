/*
 * Lists every department as key-value pairs sorted by value, for callers with the view-department
 * permission. Callers without it get Forbidden before any data is read.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Departments;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Department.Queries.GetDepartments;

public class GetDepartmentsQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser) : IQueryHandler<GetDepartmentsQuery, List<KeyValuePair>>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;

    public async Task<Response<List<KeyValuePair>>> Handle(GetDepartmentsQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewDepartment))
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);

        // The AsDepartment.NumberedKeyValuePair projection is handed to the repository's
        // GetAllAsync, so each department already arrives shaped as a pair.
        List<KeyValuePair> keyValuePairs = await _unitOfWork.Departments.GetAllAsync(AsDepartment.NumberedKeyValuePair);

        // Sorting happens in memory after the fetch, using the default comparer for the Value
        // type. Ties keep the repository's order because OrderBy is stable.
        return Response.Success(keyValuePairs.OrderBy(kv => kv.Value).ToList());
    }
}
