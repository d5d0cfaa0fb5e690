/*
 * Gathers several things into one response after the view-permission check: the unfiltered
 * supplier search, its count, the next supplier number and the list of countries. It follows the
 * same steps as the list handler but uses a default filter and adds the countries as key-value
 * pairs.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Place;
using IxdaLor.ERP.Core.Models.Enums.Place;
using IxdaLor.ERP.Core.Models.Supplier;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Extensions;


namespace IxdaLor.ERP.Application.Handlers.Supplier.Queries.Preload
{
    public class PreloadSupplierQueryHandler : IQueryHandler<PreloadSupplierQuery, PreloadModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public PreloadSupplierQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            this._currentUser = currentUser;
        }

        public async Task<Response<PreloadModel>> Handle(PreloadSupplierQuery request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.ViewSupplier))
                return Response.Fail<PreloadModel>(ResponseState.Unauthorized, Messages.DontHavePermission);


            // A default FilterModel is shared by the search and the count, so both describe the
            // same set of suppliers.
            var filter = new FilterModel();
            var suppliers = await _unitOfWork.Suppliers.SearchAsync(filter, AsSupplier.IgnoreDeleted);
            int maxNumber = await _unitOfWork.Suppliers.GetMaxNumberAsync();
            // As in the list handler, one is added to the highest stored number, so a maximum of 7
            // gives 8.
            maxNumber = maxNumber + 1;

            // Countries come from places of type Country, projected as key-value pairs.
            var countries = await _unitOfWork.Places.GetAllAsync<KeyValuePair>(PlaceType.Country, AsPlace.KeyValuePair);
            var count = await _unitOfWork.Suppliers.GetCountAsync(filter, AsSupplier.IgnoreDeleted);

            return Response.Success(new PreloadModel
            {
                Suppliers = suppliers.ToModels(),
                Countries = countries,
                MaxNumber = maxNumber,
                Count = count,
            });
        }
    }


}
