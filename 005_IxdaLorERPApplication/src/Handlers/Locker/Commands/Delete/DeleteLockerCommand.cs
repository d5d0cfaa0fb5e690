/*
 * Command message naming the locker to delete by its Guid id.
 */
namespace IxdaLor.ERP.Application.Handlers.Locker.Commands.Delete;

public record DeleteLockerCommand(Guid Id) : ICommand;
