/*
 * Query asking for one department by Guid, answered with its output model.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Departments;

namespace IxdaLor.ERP.Application.Handlers.Department.Queries.GetDepartment;

public record GetDepartmentQuery(Guid Id) : IQuery<OutputModel>;
