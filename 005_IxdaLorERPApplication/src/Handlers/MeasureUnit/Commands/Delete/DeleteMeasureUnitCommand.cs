namespace IxdaLor.ERP.Application.Handlers.MeasureUnit.Commands.Delete;


/// <summary>
/// Удаление единицы измерения
/// </summary>
/// <param name="Id">Идентификатор единицы измерения</param>
public record DeleteMeasureUnitCommand(Guid Id) : ICommand;
