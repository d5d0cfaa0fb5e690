/*
 * Query carrying a FilterModel, answered with a collection of grid rows.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.HelpVideos;

namespace IxdaLor.ERP.Application.Handlers.HelpVideo.Queries.Filter;

public record FilterHelpVideoQuery(FilterModel Filter) : IQuery<ICollection<GridRow>>;
