using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;

namespace IxdaLor.ERP.Application.Handlers.MeasureUnit.Commands.Create;


/// <summary>
/// Создание единицы измерения
/// </summary>
/// <param name="Input">Входная модель единицы измерения</param>
public record CreateMeasureUnitCommand(InputModel Input) : ICommand<OutputModel>;
