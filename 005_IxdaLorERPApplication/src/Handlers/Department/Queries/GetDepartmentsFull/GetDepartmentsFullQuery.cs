/*
 * Parameterless query for all departments as full output models.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Departments;

namespace IxdaLor.ERP.Application.Handlers.Department.Queries.GetDepartmentsFull;

public record GetDepartmentsFullQuery : IQuery<List<OutputModel>>;
