/*
 * Answers a request for a single help video identified by its Guid. It hands the Id to a new
 * HelpVideoBusiness built from the injected ApplicationParameters and returns the FindAsync
 * response as is.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Core.Models.HelpVideos;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.HelpVideo.Queries.GetHelpVideo
{
    /// <summary>
    /// Get a Help Video by ID.
    /// </summary>
    public record GetHelpVideoQuery(Guid Id) : IQuery<OutputModel>;

    public class GetHelpVideoQueryHandler : IQueryHandler<GetHelpVideoQuery, OutputModel>
    {
        private readonly ApplicationParameters _parameters;

        public GetHelpVideoQueryHandler(ApplicationParameters parameters)
        {
            _parameters = parameters;
        }

        public Task<Response<OutputModel>> Handle(GetHelpVideoQuery request, CancellationToken cancellationToken)
        {
            // There is no check on the Id here, so a Guid.Empty request reaches FindAsync
            // unchanged.
            return new HelpVideoBusiness(_parameters).FindAsync(request.Id);
        }
    }
}
