/*
 * Creates a market together with its own customer and ledger account. After the permission, branch
 * and street checks, it derives the next account number under a parent accounts-tree node, nests
 * the Account in a Customer and the Customer in a Market, and adds the market. Each of the three
 * entities then gets a created event with sequence 1 before one final save.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Customers.V1;
using IxdaLor.ERP.Application.Dtos.Send.Markets.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Entities.Markets;
using IxdaLor.ERP.Core.Extensions.Markets;
using IxdaLor.ERP.Core.Models.Markets;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using AccountType = IxdaLor.ERP.Core.Models.Enums.BonodAccount.AccountType;
using CustomerType = IxdaLor.ERP.Core.Models.Enums.Customers.CustomerType;

namespace IxdaLor.ERP.Application.Handlers.Market.Commands.Create;
using Customer = IxdaLor.ERP.Core.Entities.Customers.Customer;
public  class CreateMarketCommandHandler(IUnitOfWork _unitOfWork,ICurrentUser _currentUser,IEventPublisher _eventPublisher) : ICommandHandler<CreateMarketCommand,ExtendOutputModel>
{
    public async Task<Response<ExtendOutputModel>> Handle(CreateMarketCommand request, CancellationToken cancellationToken)
    {

        if(!_currentUser.HasPermission(EnumPermission.AddShip))return Response.Fail<ExtendOutputModel>(ResponseState.Unacceptable);
        
        // The branch is required up front because the customer and the market are both tagged with
        // it below.
        if (_currentUser.CurrentBranchId is null) return Response.Fail<ExtendOutputModel>(ResponseState.BadRequest, "لا فرع تشغيل محدَّد");

        var street= await _unitOfWork.Places.FindByTypeAsync(request.Input.StreetId, Core.Models.Enums.Place.PlaceType.Street);
        if(street is null)return Response.Fail<ExtendOutputModel>(ResponseState.NotFound,Messages.StreetNotFound);

        var accountTreeMarket = await _unitOfWork.AccountsTrees.GetByNumberAsync("10301");
        if (accountTreeMarket is null) return Response.Fail<ExtendOutputModel>(ResponseState.NotFound, Messages.AccountsTreeNotFound);
        // The next child index is the returned count plus one, so a result of 41 gives 42.
        int maxMarket = await _unitOfWork.AccountsTrees.GetChildAccountNumbersAsync(accountTreeMarket.Id) + 1;
        // The suffix is five digits wide, so 99999 is the last index; 100000 would lengthen the
        // number and is rejected.
        if (maxMarket > 99999) return Response.Fail<ExtendOutputModel>(ResponseState.BadRequest, Messages.AccountsTreeIsFull);
        // Zero-padding keeps child numbers equal in length: index 42 becomes the parent's Number
        // followed by 00042.
        string accountNumberMarket = accountTreeMarket.Number + maxMarket.ToString().PadLeft(5, '0');
        var currency = await _unitOfWork.Currencies.GetBaseCurrencyAsync();
        var account = new Account(request.Input.Name, accountNumberMarket, AccountType.Market, request.Input.IsActive, accountTreeMarket,createdBy:default,currency);
        var customer = new Customer(account, CustomerType.Market,  request.Input.AllowedValue, request.Input.MaximumPaymentPeriod, request.Input.Number, request.Input.PhoneNumber, request.Input.IsVIP, request.Input.IsCompletedData, request.Input.Email, request.Input.Note, request.Input.StartDate, _currentUser.Id,request.Input.SecondPhoneNumber);
        var market = new Core.Entities.Markets.Market(customer,street, request.Input.OwnerName, request.Input.Classification, _currentUser.Id);
        // Only the market is passed to the repository; the customer and account are reached
        // through it.
        await _unitOfWork.Markets.AddAsync(market);
        // .Value cannot fail here because a null branch already returned early above.
        customer.SetDepartmentId(_currentUser.CurrentBranchId.Value);
        market.SetDepartmentId(_currentUser.CurrentBranchId.Value);
        
        // Each new entity is published with sequence 1 and then stores that sequence, so its
        // stored value matches the one sent.
        await _eventPublisher.PublishAsync(account.ToCreatedDto(), account.Id,1, cancellationToken);
        account.SetSequence(1);
        await _eventPublisher.PublishAsync(customer.ToCreatedDto(),customer.Id,1,cancellationToken);
        customer.SetSequence(1);
        await _eventPublisher.PublishAsync(market.ToCreatedDto(),market.Id,1,cancellationToken);
        market.SetSequence(1);
        // Everything is saved once, after all three events have been published.
        await _unitOfWork.CompleteAsync();
        return Response.SuccessCreate(market.ToExtendModel());
    }
}
