using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;

namespace IxdaLor.ERP.Application.Handlers.MeasureUnit.Queries.GetMeasureUnit;


/// <summary>
/// Поиск единицы измерения по идентификатору
/// </summary>
/// <param name="Id">Идентификатор единицы измерения</param>
public record GetMeasureUnitQuery(Guid Id) : IQuery<OutputModel>;
