/*
 * Creates a currency for a user holding the AddCurrecy permission. It builds the entity from the
 * input, adds it to the unit of work, publishes its created event with sequence 1, stores that
 * sequence on the entity and then commits. The mapped model is returned as a created response.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Currencies.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Currency.Commands.Create
{
    public record CreateCurrencyCommand(InputModel Input) : ICommand<OutputModel>;

    public class CreateCurrencyCommandHandler
        : ICommandHandler<CreateCurrencyCommand, OutputModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IEventPublisher _eventPublisher;

        public CreateCurrencyCommandHandler(
            IUnitOfWork unitOfWork,
            ICurrentUser currentUser,
            IEventPublisher eventPublisher)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _eventPublisher = eventPublisher;
        }

        public async Task<Response<OutputModel>> Handle(
            CreateCurrencyCommand request,
            CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.AddCurrecy))
                return Response.Fail(ResponseState.Forbidden);

            // The entity records the current user's Id as its last argument.
            var currency = new Core.Entities.Currency(
                request.Input.Name,
                request.Input.Code,
                request.Input.ExchangeRate,
                true,
                   _currentUser.Id);

            await _unitOfWork.Currencies.AddAsync(currency);

            // Publishing happens before CompleteAsync, so if PublishAsync throws, the currency is
            // never saved; the 1 passed here is the same number set on the entity next.
            await _eventPublisher.PublishAsync(currency.ToCreatedDto(), currency.Id, 1, cancellationToken);
            currency.SetSequence(1);
            await _unitOfWork.CompleteAsync();

            // The model is mapped after the commit, from the entity as saved.
            return Response.SuccessCreate(currency.ToModel());
        }
    }
}
