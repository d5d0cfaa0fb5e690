/*
 * Parameterless query for all departments as a list of key-value pairs.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Department.Queries.GetDepartments;

public record GetDepartmentsQuery : IQuery<List<KeyValuePair>>;
