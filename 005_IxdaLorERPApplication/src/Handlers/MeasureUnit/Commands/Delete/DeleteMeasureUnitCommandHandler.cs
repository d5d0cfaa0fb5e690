using IxdaLor.ERP.Application.Dtos.Send.MeasureUnits.V1;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.MeasureUnit.Commands.Delete;


/// <summary>
/// Обработчик запроса удаления единицы измерения
/// </summary>
public class DeleteMeasureUnitCommandHandler : ICommandHandler<DeleteMeasureUnitCommand>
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
    /// Сервис публикации событий.
    /// Обеспечивает создание унифицированных событий и их отправку
    /// в транспорт данных через абстрактный интерфейс.
    /// </summary>
    private readonly IEventPublisher _eventPublisher;

    /// <summary>
    /// Конструктор обработчика запроса удаления единицы измерения
    /// </summary>
    /// <param name="unitOfWork">Доступ к единому хранилищу</param>
    /// <param name="currentUser">Доступ к информации о текущем пользователе</param>
    /// <param name="eventPublisher">Сервис публикации событий</param>
    public DeleteMeasureUnitCommandHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        IEventPublisher eventPublisher)
    {
        // The event publisher lets the deletion be announced, using the sequence from NextSequence
        // on the removed unit.
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        // Checks in Handle run cheapest first: rights, the fixed base ids without touching the
        // store, existence, then whether any item still uses the unit.
        _eventPublisher = eventPublisher;
    }

    /// <inheritdoc />
    public async Task<Response> Handle(DeleteMeasureUnitCommand request, CancellationToken cancellationToken)
    {
        // Проверка прав доступа
        if (!_currentUser.HasPermission(EnumPermission.DeleteMeasureUnit))
            return Response.Fail(ResponseState.Forbidden, Messages.DontHavePermission);
        
        // Нельзя удалить основные единицы измерения
        if (request.Id == Guid.Parse("0dc5541c-96f4-488e-996c-08d89ef29810")
            || request.Id == Guid.Parse("0dc0841c-66f4-218e-956c-08d14ef29855")
            || request.Id == Guid.Parse("0dc3641c-22f4-488e-922c-08d89ef29889"))
            return Response.Fail(ResponseState.Conflict, Messages.CannotRemoveBaseMeasureUnit);
        
        // Поиск удаляемой единицы измерения
        var measureUnitToRemove = await _unitOfWork.MeasureUnit.FindAsync(request.Id, true);

        // Единица измерения не найдена
        if (measureUnitToRemove is null)
            return Response.Fail(ResponseState.NotFound, Messages.Measureunitnotfound);
        
        // Единица измерения есть у номенклатуры
        if (await _unitOfWork.MeasureUnit.HasItemAsync(request.Id))
            return Response.Fail(ResponseState.Conflict, Messages.MeasureUnitHasItem);

        // Удаление единицы измерения
        await _unitOfWork.MeasureUnit.RemoveAsync(measureUnitToRemove);

        // Публикация событий удаления единицы измерения
        await _eventPublisher.PublishAsync(
            measureUnitToRemove.ToDeletedDto(),
            measureUnitToRemove.Id, measureUnitToRemove.NextSequence(),
            cancellationToken);

        // The removal and the published event are only made durable here; with no try block, save
        // failures propagate to the caller unlike in the update handler.
        await _unitOfWork.CompleteAsync();
        
        // Возврат положительного ответа
        return Response.SuccessDelete();
    }
}
