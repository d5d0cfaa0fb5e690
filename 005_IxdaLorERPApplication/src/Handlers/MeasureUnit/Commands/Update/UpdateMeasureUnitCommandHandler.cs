using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Application.Dtos.Send.MeasureUnits.V1;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.MeasureUnit.Commands.Update;


/// <summary>
/// Обработчик команды редактирования единицы измерения
/// </summary>
public class UpdateMeasureUnitCommandHandler : ICommandHandler<UpdateMeasureUnitCommand, OutputModel>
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
    /// Конструктор обработчика команды редактирования единицы измерения
    /// </summary>
    public UpdateMeasureUnitCommandHandler(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        IEventPublisher eventPublisher)
    {
        // The publisher is injected beside the unit of work because a rename must both save the
        // entity and announce the change with its previous name.
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        // The order in Handle matters: rights, existence, unchanged name, duplicate name, then
        // modify, publish and save.
        _eventPublisher = eventPublisher;
    }

    /// <inheritdoc />
    public async Task<Response<OutputModel>> Handle(UpdateMeasureUnitCommand request, CancellationToken cancellationToken)
    {
        // Проверка прав доступа
        if (!_currentUser.HasPermission(EnumPermission.EditMeasureUnit))
            return Response.Fail<OutputModel>(ResponseState.Forbidden, Messages.DontHavePermission);
        
        // Поиск изменяемой единицы измерения
        var measureUnit = await _unitOfWork.MeasureUnit.FindAsync(request.Id, true);

        // Единица измерения не найдена
        if (measureUnit is null)
            return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.Measureunitnotfound);
        
        // Название единицы измерения не изменилось
        if (measureUnit.Name == request.Input.Name)
            return Response.SuccessEdit(measureUnit.ToModel());

        // Единица измерения с такими параметрами уже существует
        if (await _unitOfWork.MeasureUnit.IsExistAsync(request.Id, request.Input.Name))
            return Response.Fail<OutputModel>(ResponseState.Conflict, Messages.MeasureUnitExist);
        
        // Сохраняем прежнее состояние для уведомления клиентов об его изменении
        var oldName = measureUnit.Name;

        // Изменение единицы измерения
        measureUnit.Modify(request.Input.Name, _currentUser.Id);

        // Публикация событий изменения единицы измерения
        await _eventPublisher.PublishAsync(
            measureUnit.ToUpdatedDto(oldName),
            measureUnit.Id, measureUnit.NextSequence(),
            cancellationToken);
        
        // Попытка сохранить изменения в базе данных
        try
        {
            // Publishing happens before this save, so a failure here returns an error even though
            // the rename event has already gone out; moving the save earlier changes that
            // contract.
            await _unitOfWork.CompleteAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // A concurrency conflict means the row changed or vanished since it was loaded; it is
            // reported as an error with the not-found message.
            return Response.Fail<OutputModel>(ResponseState.BadRequest, Messages.Measureunitnotfound);
        }
        catch (DbUpdateException)
        {
            // Any other save failure, such as a constraint violation, also ends as an error with
            // the same message rather than propagating.
            return Response.Fail<OutputModel>(ResponseState.BadRequest, Messages.Measureunitnotfound);
        }

        // Возврат изменённого значения
        return Response.SuccessEdit(measureUnit.ToModel());
    }
}
