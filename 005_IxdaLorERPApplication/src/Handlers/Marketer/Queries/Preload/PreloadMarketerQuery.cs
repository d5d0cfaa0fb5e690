/*
 * Gathers the starting data for a marketer form: the current highest marketer number and the list
 * of cities. Callers need the AddCustomer permission; otherwise the handler answers BadRequest
 * before any data is read. Marketer numbers are looked up through the customers repository,
 * filtered by CustomerType.Marketer.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Place;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Models.Enums.Place;
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Application.Handlers.Marketer.Queries.Preload
{
    /// <summary>
    /// استعلام جلب البيانات الأولية للمسوقين
    /// </summary>
    public record PreloadMarketerQuery : IQuery<PreLoadModel>;

    /// <summary>
    /// معالج استعلام البيانات الأولية للمسوقين
    /// </summary>
    public class PreloadMarketerQueryHandler : 
        IQueryHandler<PreloadMarketerQuery, PreLoadModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;

        public PreloadMarketerQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
        }

        public async Task<Response<PreLoadModel>> Handle(
            PreloadMarketerQuery request,
            CancellationToken cancellationToken)
        {
            // التحقق من الصلاحيات
            if (!_currentUser.HasPermission(EnumPermission.AddCustomer))
                return Response.Fail(ResponseState.BadRequest);

            // الحصول على البيانات
            var maxNumber = await _unitOfWork.Customers.GetMaxNumberAsync(CustomerType.Marketer);
            // Only places of type City are fetched, each turned into a key-value pair for
            // selection lists.
            var cities = await _unitOfWork.Places.GetAllAsync(PlaceType.City, p => p.ToKeyValuePair());

            // Number carries the highest existing marketer number as returned; any increment for a
            // new entry is not done here.
            var viewModel = new PreLoadModel
            {
                Number = maxNumber,
                Cities = cities
            };

            // Both reads have finished before the response is built, so the model is complete when
            // returned.
            return Response.Success(viewModel);
        }
    }
}
