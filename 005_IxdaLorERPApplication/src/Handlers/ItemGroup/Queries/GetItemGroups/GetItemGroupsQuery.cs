/*
 * Declares a parameterless query whose result is a list of item group output models.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.ItemGroups;

namespace IxdaLor.ERP.Application.Handlers.ItemGroup.Queries.GetItemGroups;

public record GetItemGroupsQuery() : IQuery<List<OutputModel>>;
