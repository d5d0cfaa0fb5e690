/*
 * Returns every currency the repository's GetAllAsync yields, projected into OutputModel and
 * wrapped in a PreloadModel's Currencies property. It requires the same ViewCurrecy permission as
 * the single-currency query. No IsDeleted check appears in this handler.
 */
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Handlers.Currency.Queries.PreloadCurrencies;

public class PreloadCurrenciesQueryHandler : IQueryHandler<PreloadCurrenciesQuery, PreloadModel>
{
    #region _Section: Constructor

    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
     
    public PreloadCurrenciesQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork  = unitOfWork;
        _currentUser = currentUser;
    }
    #endregion

    public async Task<Response<PreloadModel>> Handle(PreloadCurrenciesQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewCurrecy))
        {
            return (Response<PreloadModel>)Response.Fail(ResponseState.Forbidden);
        }

       
        // The AsCurrencies.Model projection is passed to GetAllAsync, so mapping to OutputModel is
        // handed to the repository call.
        var result = await _unitOfWork.Currencies.GetAllAsync<OutputModel>(Core.Extensions.GeneralExtentions.AsCurrencies.Model);
        return  Response.Success<PreloadModel>(new PreloadModel
        {
            Currencies = result
        });
    }
}
