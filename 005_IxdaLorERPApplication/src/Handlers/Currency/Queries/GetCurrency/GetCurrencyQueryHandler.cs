/*
 * Returns a single currency as an OutputModel. It first requires the ViewCurrecy permission and
 * answers Forbidden without it. The currency is then looked up by Id. A missing currency, or one
 * flagged IsDeleted, yields NotFound with the CurrencyNotFound message. Only a found, undeleted
 * currency is mapped through AsCurrencies.ToModel.
 */
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
 
namespace IxdaLor.ERP.Application.Handlers.Currency.Queries.GetCurrency;

public class GetCurrencyQueryHandler : IQueryHandler<GetCurrencyQuery, OutputModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    public GetCurrencyQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    public async Task<Response<OutputModel>> Handle(GetCurrencyQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewCurrecy))
        {
            return (Response<OutputModel>)Response.Fail(ResponseState.Forbidden);

        }

        var currency = await _unitOfWork.Currencies.FindAsync(request.Id, false);
        if (currency is null || currency.IsDeleted)
        {
            return (Response<OutputModel>)Response.Fail(ResponseState.NotFound,Messages.CurrencyNotFound);
        }
        return Response.Success(Core.Extensions.GeneralExtentions.AsCurrencies.ToModel(currency));
    }
}
