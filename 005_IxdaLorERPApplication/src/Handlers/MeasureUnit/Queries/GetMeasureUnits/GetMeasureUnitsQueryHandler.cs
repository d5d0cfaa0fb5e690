using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.MeasureUnit.Queries.GetMeasureUnits;


/// <summary>
/// Обработчик запроса поиска единиц измерения
/// </summary>
public class GetMeasureUnitsQueryHandler : IQueryHandler<GetMeasureUnitsQuery, List<KeyValuePair>>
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
    /// Конструктор обработчика запроса поиска единиц измерения
    /// </summary>
    /// <param name="unitOfWork">Доступ к единому хранилищу</param>
    /// <param name="currentUser">Доступ к информации о текущем пользователе</param>
    public GetMeasureUnitsQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        // The handler keeps no cached list; every call asks the store again, so renames and
        // deletions show up on the next request.
        _unitOfWork = unitOfWork;
        // The only check is ViewUnitOfMeasure; there is no paging or filter, so every unit comes
        // back as a key-value pair, and an empty store gives an empty successful list.
        _currentUser = currentUser;
    }

    /// <inheritdoc />
    public async Task<Response<List<KeyValuePair>>> Handle(GetMeasureUnitsQuery request, CancellationToken cancellationToken)
    {
        // Проверка прав доступа
        if (!_currentUser.HasPermission(EnumPermission.ViewMeasureUnit))
            return Response.Fail<List<KeyValuePair>>(ResponseState.Forbidden, Core.Resources.Messages.DontHavePermission);
        
        // Возврат найденных единиц измерения
        return Response.Success(await _unitOfWork.MeasureUnit.GetAllAsync(AsMeasureUnit.KeyValuePair));
    }
}
