/*
 * Creates a marketer together with the customer record and ledger account it sits on, after
 * checking the caller's AddMarketer permission, a current branch, the street, the marketing area
 * and the parent account tree. The account number is derived from the parent tree's number and its
 * child count. The account is passed to the customer and the customer to the marketer, so the
 * three are built in that order. Each new aggregate's first event is published with sequence 1
 * before the unit of work commits everything in one call.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Customers.V1;
using IxdaLor.ERP.Application.Dtos.Send.Marketers.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Entities.Marketers;
using IxdaLor.ERP.Core.Extensions.Marketers;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Marketer.Commands.Create
{
    /// <summary>
    /// Carries the submitted marketer fields; a successful run answers with the extended output
    /// model of the new marketer.
    /// </summary>
    public record CreateMarketerCommand(InputModel Input) : ICommand<ExtendOutputModel>;

    public class CreateMarketerCommandHandler : ICommandHandler<CreateMarketerCommand, ExtendOutputModel>
    {
        readonly IUnitOfWork _unitOfWork;
        readonly ICurrentUser _currentUser;
        readonly IEventPublisher _eventPublisher;
        public CreateMarketerCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _eventPublisher = eventPublisher;
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure returns at once: permission, branch,
        /// street, marketing area, then account tree and numbering room.
        /// </summary>
        public async Task<Response<ExtendOutputModel>> Handle(CreateMarketerCommand request, CancellationToken cancellationToken)
        {
            if(!_currentUser.HasPermission(EnumPermission.AddMarketer))
                 return Response.Fail<ExtendOutputModel>(ResponseState.Unauthorized);

            // Required because both department IDs are later set from CurrentBranchId.Value, which
            // would throw if no branch were selected.
            if (!_currentUser.CurrentBranchId.HasValue)
                return Response.Fail<ExtendOutputModel>(ResponseState.BadRequest, "لا فرع تشغيل محدَّد لإنشاء المسوّق");

            // The street lookup is restricted to places of type Street, while the marketing area
            // below is looked up without a type filter.
            var street = await _unitOfWork.Places.FindByTypeAsync(request.Input.StreetId, Core.Models.Enums.Place.PlaceType.Street);
            if (street is null)
                return Response.Fail<ExtendOutputModel>(ResponseState.NotFound, Messages.StreetNotFound);

            var marketingArea = await _unitOfWork.Places.FindAsync(request.Input.MarketingAreaId, false);
            if (marketingArea is null)
                return Response.Fail<ExtendOutputModel>(ResponseState.NotFound, Messages.MarketingAreaNotFound);

            // Every marketer account is created under the tree looked up by this fixed number; if
            // it is absent nothing is created.
            var accountTree = await _unitOfWork.AccountsTrees.GetByNumberAsync("10301");

            if (accountTree is null)
                return Response.Fail<ExtendOutputModel>(ResponseState.NotFound, Messages.AccountsTreeNotFound);

            // The returned count of existing child accounts drives the next number, so the new
            // child takes position count + 1.
            int accountCount = await _unitOfWork.AccountsTrees.GetChildAccountNumbersAsync(accountTree.Id);
            int newAccountCount = accountCount + 1;

            // The suffix is five digits wide, so position 100000 would not fit and is rejected.
            if (newAccountCount > 99999)
                return Response.Fail<ExtendOutputModel>(ResponseState.BadRequest, Messages.AccountsTreeIsFull);

            // Example: with 7 existing children the suffix is "00008", appended directly after the
            // parent tree's number.
            var accountNumber = accountTree.Number+newAccountCount.ToString().PadLeft(5,'0');

            var baseCurrancy=await _unitOfWork.Currencies.GetBaseCurrencyAsync();

            // The ledger account is typed Customer and takes its active flag and name from the
            // input.
            var account = new Account(
                name: request.Input.Name,
                number: accountNumber,
                type: AccountType.Customer,
                isActive: request.Input.IsActive,
                accountsTree: accountTree,
                baseCurrency:baseCurrancy);


            // The price level is fixed at 1 here rather than taken from the input.
            var customer = new Core.Entities.Customers.Customer(
                account: account,
                type: CustomerType.Marketer,
                allowedValue: request.Input.AllowedValue,
                maximumPaymentPeriod: request.Input.MaximumPaymentPeriod,
                number: request.Input.Number,
                phoneNumber: request.Input.PhoneNumber,
                isVIP: request.Input.IsVIP,
                isCompletedData: request.Input.IsCompletedData,
                email: request.Input.Email,
                note: request.Input.Note,
                startDate: request.Input.StartDate,
                createdBy: _currentUser.Id,
                secondPhoneNumber: request.Input.SecondPhoneNumber,
                priceLevel: 1);

            var marketer = new Core.Entities.Marketers.Marketer(
                customer: customer,
                street: street, 
                marketingArea: marketingArea,
                cardNumber: request.Input.CardNumber,
                passportNumber: request.Input.PassportNumber,
                classification: request.Input.Classification,
                _currentUser.Id
                );

            // Only the marketer is handed to AddAsync; the customer and account are reachable from
            // it through the constructor arguments.
            await _unitOfWork.Marketers.AddAsync(marketer);

            // Set department IDs
            customer.SetDepartmentId(_currentUser.CurrentBranchId.Value);
            marketer.SetDepartmentId(_currentUser.CurrentBranchId.Value);

            // Events go out in account, customer, marketer order, each as that aggregate's first
            // event with sequence 1; SetSequence then records 1 so later handlers can continue
            // from it with NextSequence.
            await _eventPublisher.PublishAsync(
                payload: account.ToCreatedDto(),
                aggregateId: account.Id,
                sequence: 1,
                cancellationToken: cancellationToken);

            account.SetSequence(1);

            await _eventPublisher.PublishAsync(
                payload: customer.ToCreatedDto(),
                aggregateId: customer.Id,
                sequence: 1,
                cancellationToken: cancellationToken);

            customer.SetSequence(1);

            await _eventPublisher.PublishAsync(
                payload: marketer.ToCreatedDto(),
                aggregateId: marketer.Id,
                sequence: 1,
                cancellationToken: cancellationToken);

            marketer.SetSequence(1);

            // Persists everything in one commit after all three events have been published.
            await _unitOfWork.CompleteAsync();

            return Response.SuccessCreate(marketer.ToExtendModel());
        }
    }
}
