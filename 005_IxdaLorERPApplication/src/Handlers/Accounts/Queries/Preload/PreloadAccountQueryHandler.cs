/*
 * Answers the preload query with a PreloadModel filled with account trees, each reduced to an
 * id/name pair. The handler applies no permission check and no filter of its own. Whatever the
 * tree repository's GetAllAsync returns is projected and sent back as a success response.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Accounts.Queries.Preload
{
    public class PreloadAccountQueryHandler : IQueryHandler<PreloadAccountQuery, PreloadModel>
    {
        private readonly IUnitOfWork _unitOfWork;

        public PreloadAccountQueryHandler(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task<Response<PreloadModel>> Handle(PreloadAccountQuery request, CancellationToken cancellationToken)
        {
            var outputModel = new PreloadModel
            {
                AccountsTrees = await _unitOfWork.AccountsTrees.GetAllAsync(a => new KeyValuePair { Key = a.Id, Value = a.Name })
            };

            return Response.Success(outputModel);
        }
    }
}
