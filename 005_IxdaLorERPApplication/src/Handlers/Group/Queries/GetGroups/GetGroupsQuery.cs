using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Group.Queries.GetGroups;

/// <summary>
/// استعلام لجلب قائمة جميع المجموعات
/// </summary>
public record GetGroupsQuery : IQuery<List<KeyValuePair>>;
