/*
 * Command message carrying the input model used to create a new locker.
 */
namespace IxdaLor.ERP.Application.Handlers.Locker.Commands.Create;

using LockerInputModel = IxdaLor.ERP.Core.Models.Lockers.InputModel;
using LockerOutputModel = IxdaLor.ERP.Core.Models.Lockers.OutputModel;

public record CreateLockerCommand(LockerInputModel Input) : ICommand<LockerOutputModel>;
