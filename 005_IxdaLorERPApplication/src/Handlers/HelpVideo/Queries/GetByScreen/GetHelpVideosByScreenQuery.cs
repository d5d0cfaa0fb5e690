/*
 * Answers a request for the help videos tied to one screen key. The handler keeps only the
 * ApplicationParameters it receives at construction. Each Handle call builds a new
 * HelpVideoBusiness from them and returns that object's response unchanged, so no business state
 * carries over between requests.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Core.Models.HelpVideos;
using IxdaLor.ERP.Core.Shared;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.HelpVideo.Queries.GetByScreen
{
    /// <summary>
    /// Get help videos filtered by screen key.
    /// </summary>
    public record GetHelpVideosByScreenQuery(string ScreenKey) : IQuery<ICollection<OutputModel>>;

    public class GetHelpVideosByScreenQueryHandler : IQueryHandler<GetHelpVideosByScreenQuery, ICollection<OutputModel>>
    {
        private readonly ApplicationParameters _parameters;

        public GetHelpVideosByScreenQueryHandler(ApplicationParameters parameters)
        {
            _parameters = parameters;
        }

        public Task<Response<ICollection<OutputModel>>> Handle(GetHelpVideosByScreenQuery request, CancellationToken cancellationToken)
        {
            // The business task is returned directly rather than awaited, so the caller gets that
            // task exactly as the business layer produced it.
            return new HelpVideoBusiness(_parameters).GetByScreenAsync(request.ScreenKey);
        }
    }
}
