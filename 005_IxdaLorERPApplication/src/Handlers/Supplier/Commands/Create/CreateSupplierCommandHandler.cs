/*
 * Creates a supplier together with its ledger account. After checking the AddSupplier permission,
 * it resolves the street place and the parent account tree numbered 20101, then derives the next
 * child account number. It builds the Account and the Supplier, adds the supplier, and publishes a
 * Created event for the account and then one for the supplier, each at sequence 1. Everything is
 * saved by a single CompleteAsync. A failed check returns a failure response cast to
 * Response<OutputModel> rather than throwing.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Suppliers.V2;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Place;
using IxdaLor.ERP.Core.Models.Supplier;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Supplier.Commands.Create;

public class CreateSupplierCommandHandler : ICommandHandler<CreateSupplierCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public CreateSupplierCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }
    public async Task<Response<OutputModel>> Handle
        (CreateSupplierCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.AddSupplier))
        {
            return (Response<OutputModel>)Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        }

        var place = await _unitOfWork.Places.FindByTypeAsync(request.Input.StreetId, PlaceType.Street);

        if (place == null)
        {
            return (Response<OutputModel>)Response.Fail(ResponseState.NotFound, Messages.StreetNotFound);
        }

        var accountTree = await _unitOfWork.AccountsTrees.GetByNumberAsync("20101");

        if (accountTree == null)
        {
            return (Response<OutputModel>)Response.Fail(ResponseState.NotFound, Messages.AccountsTreeNotFound);
        }


        // The value returned here, plus one, becomes the suffix of the new child account number.
        var count = await _unitOfWork.AccountsTrees.GetChildAccountNumbersAsync(accountTree.Id);

        count++;

        // The suffix is padded to five digits, so 99999 is the last one that fits. A value of
        // 100000 is refused with Unacceptable.
        if (count > 99999)
        {
            return (Response<OutputModel>)Response.Fail(ResponseState.Unacceptable, Messages.AccountsTreeIsFull);
        }

        // Example: tree number 20101 and a returned value of 3 give a count of 4, so the suffix is
        // 00004 and the account number is 2010100004.
        var accountNumber = accountTree.Number + count.ToString().PadLeft(5, '0');

        var baseCurrency = await _unitOfWork.Currencies.GetBaseCurrencyAsync();
        var account = new Account(
            request.Input.Name,
            accountNumber,
            AccountType.SupplierCompany,
            request.Input.IsActive,
            accountTree,
            default(Guid),
            baseCurrency);

        var supplier = new Core.Entities.Supplier(account,
            place,
            request.Input.EnglishName,
            request.Input.OwnarName,
            request.Input.Number,
            request.Input.PhoneNumber,
            request.Input.SecondPhoneNumber,
            request.Input.Classification,
            request.Input.Email,
            request.Input.StartDate,
            request.Input.Note,
            _currentUser.Id);

        await _unitOfWork.Suppliers.AddAsync(supplier);

        await _eventPublisher.PublishAsync(
            account.ToCreatedDto(),
            account.Id,
            sequence: 1,
            cancellationToken);

        // The sequence is set after publishing and matches the sequence 1 that was sent with the
        // account's Created event.
        account.SetSequence(1);

        // This branch check runs after the supplier has been added and the account event
        // published. On failure the handler returns before reaching CompleteAsync.
        if (!_currentUser.CurrentBranchId.HasValue)
        {
            return (Response<OutputModel>)Response.Fail(ResponseState.Unacceptable, "لا فرع تشغيل محدَّد لإنشاء المورّد");
        }

        // The department is set before ToCreatedDto is called, so the supplier's Created DTO is
        // built after it is assigned.
        supplier.SetDepartmentId(_currentUser.CurrentBranchId.Value);

        await _eventPublisher.PublishAsync(
            supplier.ToCreatedDto(),
            supplier.Id,
            sequence: 1,
            cancellationToken);

        supplier.SetSequence(1);

        await _unitOfWork.CompleteAsync();

        return Response.SuccessCreate(supplier.ToModel());

    }
}
