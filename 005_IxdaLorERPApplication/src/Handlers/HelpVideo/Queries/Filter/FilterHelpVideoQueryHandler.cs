/*
 * Lists help videos for a grid by passing the filter to IndexAsync on a new HelpVideoBusiness
 * built from the injected parameters. Its Response task is returned unchanged, without awaiting.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Core.Models.HelpVideos;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.HelpVideo.Queries.Filter;

public class FilterHelpVideoQueryHandler : IQueryHandler<FilterHelpVideoQuery, ICollection<GridRow>>
{
    private readonly ApplicationParameters _parameters;
    public FilterHelpVideoQueryHandler(ApplicationParameters parameters)
        => _parameters = parameters;

    public Task<Response<ICollection<GridRow>>> Handle(FilterHelpVideoQuery request, CancellationToken cancellationToken)
        => new HelpVideoBusiness(_parameters).IndexAsync(request.Filter);
}
