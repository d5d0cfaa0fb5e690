/*
 * Declares a request with no parameters that asks for a sequence of treasury output models,
 * carrying no filter or paging input.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Treasury;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Treasury.Queries.GetTreasuries;

public record GetTreasuriesQuery : IQuery<IEnumerable<OutputModel>>;
