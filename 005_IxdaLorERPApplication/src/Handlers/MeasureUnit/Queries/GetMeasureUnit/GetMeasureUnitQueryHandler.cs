using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.MeasureUnit.Queries.GetMeasureUnit;


/// <summary>
/// Обработчик поиска единицы измерения по идентификатору
/// </summary>
public class GetMeasureUnitQueryHandler : IQueryHandler<GetMeasureUnitQuery, OutputModel>
{
    /// <summary>
    /// Доступ к единому хранилищу
    /// </summary>
    private readonly IUnitOfWork _unitOfWork;

    /// <summary>
    /// Доступ к информации о текущем пользователе
    /// </summary>
    private readonly ICurrentUser _currentUser;

    /// <summary>
    /// Конструктор обработчика запроса поиска единицы измерения по идентификатору
    /// </summary>
    /// <param name="unitOfWork">Доступ к единому хранилищу</param>
    /// <param name="currentUser">Доступ к информации о текущем пользователе</param>
    public GetMeasureUnitQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        // Both dependencies are injected per request; the permission check reads _currentUser on
        // every call, so the handler holds no user state of its own.
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    /// <inheritdoc />
    public async Task<Response<OutputModel>> Handle(GetMeasureUnitQuery request, CancellationToken cancellationToken)
    {
        // Проверка прав доступа
        if (!_currentUser.HasPermission(EnumPermission.ViewMeasureUnit))
            return Response.Fail<OutputModel>(ResponseState.Forbidden, Core.Resources.Messages.DontHavePermission);
        
        // Поиск единицы измерения
        var measureUnit = await _unitOfWork.MeasureUnit.FindAsync(request.Id, true);
        
        // A missing unit yields NotFound rather than an exception, and the permission check above
        // runs first, so a user without view rights never learns whether the id exists.
        if (measureUnit is null)
            return Response.Fail<OutputModel>(ResponseState.NotFound, Core.Resources.Messages.Measureunitnotfound);
        
        // Возврат найденной единицы измерения
        return Response.Success(measureUnit.ToModel());
    }
}
