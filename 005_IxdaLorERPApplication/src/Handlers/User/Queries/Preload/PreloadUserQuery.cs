/*
 * Gathers in one response the data a user form needs: groups and departments as key/value pairs,
 * all non-deleted users as models, and the current highest user number. Access requires ViewUser;
 * without it, Forbidden is returned before any repository call.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Extensions.Departments;
using IxdaLor.ERP.Core.Models.User;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.User.Queries.Preload;

public class PreloadUserQuery : IQuery<PreloadModel>;

public class PreloadUserQueryHandler : IQueryHandler<PreloadUserQuery, PreloadModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    public PreloadUserQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    public async Task<Response<PreloadModel>> Handle(PreloadUserQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewUser))
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);

        // The four reads run one after another on the same unit of work, and each is awaited
        // before the next starts.
        var groups = await _unitOfWork.Groups.GetAllAsync(AsGroup.KeyValuePair);
        var departments = await _unitOfWork.Departments.GetAllAsync(AsDepartment.KeyValuePair);
        var users = await _unitOfWork.Users.SearchAsync(AsUser.Model, AsUser.IgnoreDeleted);
        // MaxNumber is passed through exactly as the repository returns it; any next-number
        // calculation happens outside this handler.
        var maxNumber = await _unitOfWork.Users.GetMaxNumberAsync();

        return Response.Success(new PreloadModel
        {
            Groups = groups,
            Departments = departments,
            Users = users,
            MaxNumber = maxNumber
        });
    }
}
