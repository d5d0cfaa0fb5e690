/*
 * Loads bank preload data for users with ViewBank: the repository result is copied into a list and
 * set as the Banks of a new preload model, while a missing permission returns Unauthorized before
 * any query.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Banks;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Bank.Queries.Preload;

public class PreloadBankQueryHandler(
  IUnitOfWork          _unitOfWork,
  ICurrentUser        _currentUser)
  : IQueryHandler<PreloadBankQuery, PreloadModel>
{
    public async Task<Response<PreloadModel>> Handle(
      PreloadBankQuery request,
      CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewBank))
            return Response.Fail(ResponseState.Unauthorized);

        var result = await _unitOfWork.Banks.GetPreloadAsync(cancellationToken);

        return Response.Success(new PreloadModel {  Banks = result.ToList() });
    }
}
