/*
 * Request for a single group by its Guid, answered with that group's OutputModel.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Core.Models.Group;

namespace IxdaLor.ERP.Application.Handlers.Group.Queries.GetGroup;

public record GetGroupQuery(Guid Id) : IQuery<OutputModel>;
