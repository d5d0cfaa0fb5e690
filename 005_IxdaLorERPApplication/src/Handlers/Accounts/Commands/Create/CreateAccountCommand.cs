/*
 * Creates an accounting account under an accounts-tree node. The checks run in this order:
 * permission, a unique name among accounting accounts, that the tree node exists, that the node
 * allows user-added accounts, and the node's remaining capacity. Each failed check returns a
 * failed Response with its own state and message. The account number is the node's number followed
 * by a five-digit serial, and the base currency is attached. The account is then added, its
 * creation event is published with sequence 1, and the unit of work is committed.
 */
namespace IxdaLor.ERP.Application.Handlers.Accounts.Commands.Create;

using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;



public record CreateAccountCommand(InputModel Input) : ICommand<OutputModel>;

public class CreateAccountCommandHandler(
    IUnitOfWork unitOfWork,
    ICurrentUser currentUser,
    IEventPublisher eventPublisher,
    ILogger<CreateAccountCommandHandler> logger)
    : ICommandHandler<CreateAccountCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;
    private readonly IEventPublisher _eventPublisher = eventPublisher;
    private readonly ILogger<CreateAccountCommandHandler> _logger = logger;

    public async Task<Response<OutputModel>> Handle(CreateAccountCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.AddAccount))
        {
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        if (await _unitOfWork.Accounts.IsExist(request.Input.Name, AccountType.Accounting))
        {
            return Response.Fail(ResponseState.Conflict, Messages.AccountNameExist);
        }

        var accountsTree = await _unitOfWork.AccountsTrees.FindAsync(request.Input.AccountTreeId);
        if (accountsTree is null)
        {
            return Response.Fail(ResponseState.NotFound, Messages.AccountsTreeNotFound);
        }

        if (!accountsTree.CanUserAddAccount)
        {
            return Response.Fail(ResponseState.BadRequest, string.Format(Messages.CannotAddAccountUnderAccountTree, accountsTree.Name));
        }

        var childCount = await _unitOfWork.AccountsTrees.GetChildAccountNumbersAsync(accountsTree.Id);
        // The next serial is the node's current child count plus one; a node with 4 children gives
        // 5.
        int number = childCount + 1;

        // The serial is padded to five digits, so a node holds at most 99999 accounts.
        if (number > 99999)
        {
            return Response.Fail(ResponseState.BadRequest, Messages.AccountsTreeIsFull);
        }

        // Example: node number "12" with serial 5 gives "12" + "00005" = "1200005".
        var accountNumber = accountsTree.Number + number.ToString().PadLeft(5, '0');
        var currency = await _unitOfWork.Currencies.GetBaseCurrencyAsync();
        var account = new Account(request.Input.Name, accountNumber, AccountType.Accounting, true, accountsTree, _currentUser.Id, currency);

        await _unitOfWork.Accounts.AddAsync(account);

        // استخدام امتدادات التحويل المركزية - بدون تكرار
        await _eventPublisher.PublishAsync(
            account.ToCreatedDto(),
            account.Id,
            sequence: 1L,
            cancellationToken);

        // The stored sequence is set to the same value as the published event before the commit,
        // so a later NextSequence call continues from 1.
        account.SetSequence(1L);
        await _unitOfWork.CompleteAsync();

        // A new account has no entries yet, so debtor and creditor are reported as zero.
        var output = new OutputModel()
        {
            Id = account.Id,
            Name = account.Name,
            Number = account.Number,
            Type = account.Type,
            Debtor = decimal.Zero,
            Creditor = decimal.Zero
        };

        return Response.SuccessCreate(output);
    }
}
