using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;

namespace IxdaLor.ERP.Application.Handlers.MeasureUnit.Commands.Update;


/// <summary>
/// Редактирование единицы измерения
/// </summary>
/// <param name="Id">Идентификатор единицы измерения</param>
/// <param name="Input">Входная модель единицы измерения</param>
public record UpdateMeasureUnitCommand(Guid Id, InputModel Input) : ICommand<OutputModel>;
