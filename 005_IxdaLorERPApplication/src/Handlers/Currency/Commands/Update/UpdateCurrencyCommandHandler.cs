/*
 * Updates a currency's name, code and exchange rate. It checks permission first, then loads the
 * currency, treating one flagged IsDeleted as missing. An unchanged input returns early. Otherwise
 * the entity is modified, an updated-event carrying the previous name is published, and the unit
 * of work is saved. Both the success and no-change paths return the same mapped OutputModel.
 */
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Currencies.V1;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Handlers.Currency.Commands.Update;

public class UpdateCurrencyCommandHandler : ICommandHandler<UpdateCurrencyCommand, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly IEventPublisher _eventPublisher;

    public UpdateCurrencyCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _eventPublisher = eventPublisher;
    }

    public async Task<Response<OutputModel>> Handle(UpdateCurrencyCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.EditCurrecy))
        {
            return (Response<OutputModel>)Response.Fail(ResponseState.Forbidden);
        }

        #region _Section: Find Currency
        var currency = await _unitOfWork.Currencies.FindAsync(request.Id, false);
        if (currency is null || currency.IsDeleted)
        {
            return (Response<OutputModel>)Response.Fail(ResponseState.NotFound, Messages.CurrencyNotFound);
        }
        #endregion

        // The old name is captured before Modify overwrites it, because ToUpdatedDto needs it for
        // the event.
        var oldName = currency.Name;
        
        #region _Section: NotChanged
        // Comparison is ordinal, so "Euro" versus "euro" counts as a change. When all three fields
        // match, the handler returns success without calling Modify, publishing or saving.
        if (string.Equals(oldName,request.Input.Name, StringComparison.Ordinal)&&
            string.Equals(currency.Code,request.Input.Code, StringComparison.Ordinal)&&
            currency.ExchangeRate == request.Input.ExchangeRate)
        {
            return Response.SuccessEdit(Core.Extensions.GeneralExtentions.AsCurrencies.ToModel(currency));
        }

        #endregion

        // Modify receives the current user's id along with the new values; the event below is
        // built from the modified entity.
        currency.Modify(request.Input.Name, request.Input.Code, request.Input.ExchangeRate, _currentUser.Id);
        await _eventPublisher.PublishAsync(
            currency.ToUpdatedDto(oldName),
            currency.Id,
            currency.NextSequence(),
            cancellationToken);
 
        // The save happens after the publish, so a failed publish leaves the change unsaved.
        await _unitOfWork.CompleteAsync();
         
        return Response.SuccessEdit(Core.Extensions.GeneralExtentions.AsCurrencies.ToModel(currency));
    }
}
