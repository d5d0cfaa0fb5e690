using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.OrigenNumbers;

namespace IxdaLor.ERP.Application.Handlers.OrigenNumber.Queries.Preload;

/// <summary>
/// Este Query Recupera en base a un Listado, la informacuión de todas los Origenes del Numero SAI de la tabla 
/// tramoetapa.
/// </summary>
public class PreloadOrigenNumberQuery : IQuery<PreloadModel>
{
}
