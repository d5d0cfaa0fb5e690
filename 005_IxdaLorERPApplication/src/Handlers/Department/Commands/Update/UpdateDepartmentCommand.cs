/*
 * Command carrying the target department's Guid and its new input, answered with a key-value pair.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Departments;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Department.Commands.Update;

public record UpdateDepartmentCommand(Guid Id, InputModel Input) : ICommand<KeyValuePair>;
