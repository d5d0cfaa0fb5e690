/*
 * Renames an account by running a command through a handler that first checks the caller's edit
 * permission. It then loads the account and refuses one with no department as well as a name the
 * repository reports as existing for that id. After that it changes the name and publishes an
 * update event built from the old name, with a sequence taken from the account. The unit of work
 * saves only after publishing. Each failure comes back as a Response with a state rather than as a
 * thrown exception.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace IxdaLor.ERP.Application.Handlers.Accounts.Commands.Update;

public record UpdateAccountCommand(Guid Id, EditModel Input) : ICommand<OutputModel>;

public class UpdateAccountCommandHandler : ICommandHandler<UpdateAccountCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;
    private readonly ILogger<UpdateAccountCommandHandler> _logger;

    public UpdateAccountCommandHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        IEventPublisher eventPublisher,
        ILogger<UpdateAccountCommandHandler> logger)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
        _logger = logger;
    }

    public async Task<Response<OutputModel>> Handle(UpdateAccountCommand request, CancellationToken cancellationToken)
    {
        // التحقق من الصلاحيات
        if (!_currentUser.HasPermission(EnumPermission.EditAccount))
        {
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);
        }

        // تحميل الكيان
        var account = await _unitOfWork.Accounts.FindAsync(request.Id, false);
        // A missing account stops the handler before any check that reads its fields.
        if (account == null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.AccountNotFound);
        }

        // التحقق من أن الحساب خاص بقسم
        if (account.DepartmentId == null)
        {
            // A null DepartmentId marks a shared account, which this handler refuses with
            // Unauthorized rather than BadRequest.
            return Response.Fail(ResponseState.Unauthorized, Messages.CannotEditSharedAccount);
        }

        // التحقق من الاسم المكرر
        if (await _unitOfWork.Accounts.IsExist(request.Id, request.Input.Name))
        {
            // The current id goes to IsExist along with the new name, so the repository can tell
            // which account is being edited.
            return Response.Fail(ResponseState.BadRequest, Messages.AccountNameExist);
        }

        // حفظ البيانات القديمة
        string oldName = account.Name;

        // تعديل البيانات
        account.Modify(request.Input.Name, _currentUser.Id);

        // نشر الحدث
        await _eventPublisher.PublishAsync(
            account.ToUpdatedDto(oldName),
            aggregateId: account.Id,
            sequence: account.NextSequence(),
            cancellationToken: cancellationToken);

        // حفظ التغييرات
        try
        {
            // PublishAsync has already run by this point, so if this save fails the handler
            // returns a failure after the event was handed to the publisher.
            await _unitOfWork.CompleteAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // A concurrency conflict and a general update error both give Conflict with the
            // not-found message.
            return Response.Fail(ResponseState.Conflict, Messages.AccountNotFound);
        }
        catch (DbUpdateException)
        {
            return Response.Fail(ResponseState.Conflict, Messages.AccountNotFound);
        }

        // Debtor and Creditor are set to zero here and are not worked out from the account's
        // entries.
        return Response.SuccessEdit(new OutputModel
        {
            Id = account.Id,
            Name = account.Name,
            Number = account.Number,
            Type = account.Type,
            Debtor = decimal.Zero,
            Creditor = decimal.Zero
        });
    }
}
