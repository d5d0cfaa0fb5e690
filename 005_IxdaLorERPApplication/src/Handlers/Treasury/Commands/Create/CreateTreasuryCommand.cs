/*
 * Creates a treasury together with the ledger account that backs it. The handler checks permission
 * and the operating branch, then derives the next account number under the parent account tree and
 * builds the account and the treasury. It publishes a created event with sequence 1 for each, and
 * only then saves everything in a single CompleteAsync call on the unit of work.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Treasuries.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Extensions.Treasury;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Treasury;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Treasury.Commands.Create;

public record CreateTreasuryCommand(InputModel Input) : ICommand<OutputModel>;

public class CreateTreasuryCommandHandler : ICommandHandler<CreateTreasuryCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public CreateTreasuryCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<OutputModel>> Handle(CreateTreasuryCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.AddTreasury)) return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        // A request without a current branch is rejected up front with a fixed message; this check
        // is what makes the null-forgiving access to CurrentBranchId further down hold.
        if (!_currentUser.CurrentBranchId.HasValue) return Response.Fail(ResponseState.Unacceptable, "لا فرع تشغيل محدَّد لإنشاء الخزينة");

        var accountTree = await _unitOfWork.AccountsTrees.GetByNumberAsync("10201");
        if (accountTree == null) return Response.Fail(ResponseState.NotFound, Messages.AccountsTreeNotFound);

        // The repository value plus one becomes the new child suffix under the parent tree.
        var lastChild = await _unitOfWork.AccountsTrees.GetChildAccountNumbersAsync(accountTree.Id) + 1;
        // Suffixes are padded to five digits, so 99999 is the largest that fits; anything beyond
        // it is refused as a full tree.
        if (lastChild > 99999) return Response.Fail(ResponseState.Unacceptable, Messages.AccountsTreeIsFull);
        // Example: if the repository returns 41, lastChild is 42, and padding gives "00042".
        // Appended to a parent number of "10201", that yields "1020100042".
        var accountNumber = accountTree.Number + lastChild.ToString().PadLeft(5, '0');

        var baseCurrency = await _unitOfWork.Currencies.GetBaseCurrencyAsync();
        var account = new Account(request.Input.Name, accountNumber, AccountType.Treasury, true, accountTree, default, baseCurrency);

        var treasury = new IxdaLor.ERP.Core.Entities.Treasuries.Treasury(account, _currentUser.Id);

        await _unitOfWork.Treasuries.AddAsync(treasury);
        // The account's first event carries sequence 1, and the entity is stamped with the same
        // value right after, so the stored sequence matches the published one.
        await _eventPublisher.PublishAsync(account.ToCreatedDto(), account.Id, 1, cancellationToken);
        account.SetSequence(1);
        // The department is set before the treasury's created event is built, so that DTO is
        // produced after the branch assignment.
        treasury.SetDepartmentId(_currentUser.CurrentBranchId!.Value);

        await _eventPublisher.PublishAsync(treasury.ToCreatedDto(), treasury.Id, 1, cancellationToken);
        treasury.SetSequence(1);

        // Nothing is persisted before this call; the added treasury, its account and the sequence
        // stamps are saved here together.
        await _unitOfWork.CompleteAsync();
        return Response.SuccessCreate(treasury.ToModel());
    }
}
