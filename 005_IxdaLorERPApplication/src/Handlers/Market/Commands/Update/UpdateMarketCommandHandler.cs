/*
 * Edits an existing, non-deleted market, its customer and, when needed, its ledger account from
 * one input model. The account is modified and announced only if its name or active flag changed.
 * The customer and market are always modified, and each publishes an updated event. All events use
 * NextSequence and carry the account name as it was before the edit, and changes are saved last.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Customers.V1;
using IxdaLor.ERP.Application.Dtos.Send.Markets.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Markets;
using IxdaLor.ERP.Core.Models.Markets;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Market.Commands.Update;
public  class UpdateMarketCommandHandler(IUnitOfWork _unitOfWork,ICurrentUser _currentUser,IEventPublisher _eventPublisher) : ICommandHandler<UpdateMarketCommand,ExtendOutputModel>
{
    public async Task<Response<ExtendOutputModel>> Handle(UpdateMarketCommand request, CancellationToken cancellationToken)
    {
        if(!_currentUser.HasPermission(EnumPermission.EditShip))return Response.Fail<ExtendOutputModel>(ResponseState.Unacceptable);
        var market=await _unitOfWork.Markets.FindAsync(request.Id,true);
        if(market is null||market.IsDeleted)return Response.Fail<ExtendOutputModel>(ResponseState.NotFound, Messages.MarketNotFound);
        // The street is resolved again on every update, so a StreetId that no longer matches a
        // street fails even when only other fields changed.
        var street=await _unitOfWork.Places.FindByTypeAsync(request.Input.StreetId, Core.Models.Enums.Place.PlaceType.Street);
        if(street is null)return Response.Fail<ExtendOutputModel>(ResponseState.NotFound,Messages.StreetNotFound);
        // Captured before Modify so that all three updated events can report the previous name.
        var oldName=market.Customer.Account.Name;
        // Comparing first avoids modifying the account and emitting an account event when only
        // customer or market fields changed.
        if(market.Customer.Account.Name!=request.Input.Name||market.Customer.Account.IsActive!=request.Input.IsActive)
        {
            market.Customer.Account.Modify(request.Input.Name,request.Input.IsActive,default);
            await  _eventPublisher.PublishAsync(market.Customer.Account.ToUpdatedDto(oldName),market.Customer.Account.Id,market.Customer.Account.NextSequence(),cancellationToken);
        }
        market.Customer.Modify(request.Input.AllowedValue,request.Input.MaximumPaymentPeriod,request.Input.Number,request.Input.PhoneNumber,request.Input.IsVIP,request.Input.IsCompletedData,request.Input.Email,request.Input.Note,request.Input.StartDate,_currentUser.Id,request.Input.SecondPhoneNumber);
        market.Modify(street,request.Input.OwnerName,request.Input.Classification,_currentUser.Id);
        await  _eventPublisher.PublishAsync(market.Customer.ToUpdatedDto(oldName),market.Customer.Id,market.Customer.NextSequence(),cancellationToken);
        await  _eventPublisher.PublishAsync(market.ToUpdatedDto(oldName),market.Id,market.NextSequence(),cancellationToken);
        await _unitOfWork.CompleteAsync();
        return Response.SuccessEdit(market.ToExtendModel());
    }
}
