/*
 * Creates a fiscal year from a code and a date range once the caller has the right permission and
 * the code is not already taken. The handler adds the new aggregate and records its created DTO as
 * sequence 1 for that aggregate. It then sets the aggregate's own sequence to match, completes the
 * unit of work last, and returns the new id and code.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Dtos.Send.FiscalYears.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.FiscalYears;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;

namespace IxdaLor.ERP.Application.Handlers.FiscalYears.Commands.Create;

public record CreateFiscalYearCommand(string Code, DateTime StartDate, DateTime EndDate) : ICommand<KeyValuePair>;

public class CreateFiscalYearCommandHandler : ICommandHandler<CreateFiscalYearCommand, KeyValuePair>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    public CreateFiscalYearCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    public async System.Threading.Tasks.Task<Response<KeyValuePair>> Handle(CreateFiscalYearCommand request, System.Threading.CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.AddClosethefincialyear))
            return (Response<KeyValuePair>)Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);

        // A duplicate code is rejected with Conflict before any entity is built.
        if (await _unitOfWork.FiscalYears.CodeExistsAsync(request.Code))
            return (Response<KeyValuePair>)Response.Fail(ResponseState.Conflict, $"FiscalYear code '{request.Code}' already exists.");

        var fy = new FiscalYear(request.Code, request.StartDate, request.EndDate, _currentUser.Id);

        await _unitOfWork.FiscalYears.AddAsync(fy);
        await fy.ToCreatedDto().PersistAsync(aggregateId: fy.Id, sequence: 1, _currentUser, _unitOfWork);

        // Keeps the aggregate's sequence equal to the one just persisted, so the NextSequence call
        // made when closing continues after 1.
        fy.SetSequence(1);
        await _unitOfWork.CompleteAsync();

        return Response.SuccessCreate(new KeyValuePair { Key = fy.Id, Value = fy.Code });
    }
}
