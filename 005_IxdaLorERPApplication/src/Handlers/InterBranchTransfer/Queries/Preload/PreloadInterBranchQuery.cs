/*
 * Supplies the preload data for the inter-branch transfer screen. The query carries no parameters.
 * Its handler builds a TransferVoucherBusiness from the injected ApplicationParameters and returns
 * the PreloadInterBranchTransferAsync response directly.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business.TransferVouchers;
using IxdaLor.ERP.Core.Models.TransferVouchers;
using IxdaLor.ERP.Core.Shared;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.InterBranchTransfer.Queries.Preload
{
    /// <summary>
    /// Get preload data for inter-branch transfers.
    /// </summary>
    public record PreloadInterBranchQuery() : IQuery<InterBranchPreLoadModel>;

    public class PreloadInterBranchQueryHandler : IQueryHandler<PreloadInterBranchQuery, InterBranchPreLoadModel>
    {
        private readonly ApplicationParameters _parameters;

        public PreloadInterBranchQueryHandler(ApplicationParameters parameters)
        {
            _parameters = parameters;
        }

        public Task<Response<InterBranchPreLoadModel>> Handle(PreloadInterBranchQuery request, CancellationToken cancellationToken)
        {
            // The business object is built without the interBranchAccountResolver argument, unlike
            // the create handler, which passes its injected resolver.
            return new TransferVoucherBusiness(_parameters).PreloadInterBranchTransferAsync();
        }
    }
}
