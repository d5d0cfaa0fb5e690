namespace IxdaLor.ERP.Application.Handlers.MeasureUnit.Queries.GetMeasureUnits;


/// <summary>
/// Поиск единиц измерения
/// </summary>
public record GetMeasureUnitsQuery : IQuery<List<KeyValuePair>>;
