using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Place;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Models.Enums.Place;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Market.Queries.Preload;

/// <summary>
/// استعلام تحميل بيانات الوسطاء المسبق
/// Preload Market Query
/// </summary>
public record PreloadMarketQuery : IQuery<PreLoadModel>;

/// <summary>
/// معالج استعلام تحميل بيانات الوسطاء المسبق
/// Preload Market Query Handler
/// </summary>
public class PreloadMarketQueryHandler : IQueryHandler<PreloadMarketQuery, PreLoadModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    public PreloadMarketQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    public async Task<Response<PreLoadModel>> Handle(PreloadMarketQuery request, CancellationToken cancellationToken)
    {
        // التحقق من الصلاحيات - Check permissions
        if (!_currentUser.HasPermission(EnumPermission.ViewCustomer))
        {
            // Viewing markets is gated by the customers permission, the same one the get and
            // filter handlers check.
            return Response.Fail(ResponseState.Forbidden);
        }

        // جلب آخر رقم وسيط - Get last market number
        int number = await _unitOfWork.Customers.GetMaxNumberAsync(CustomerType.Market);

        // جلب قائمة المدن - Get cities list
        var cities = await _unitOfWork.Places.GetAllAsync<Core.Shared.KeyValuePair>(PlaceType.City, AsPlace.KeyValuePair);

        // بناء النتيجة - Build response
        var result = new PreLoadModel
        {
            Number = number,
            Cities = cities
        };

        // Both lookups run one after the other on the same unit of work, since EF Core does not
        // allow parallel queries on one context.
        return Response.Success(result);
    }
}
