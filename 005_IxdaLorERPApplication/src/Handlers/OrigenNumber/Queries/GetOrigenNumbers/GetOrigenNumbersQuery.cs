using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.OrigenNumber.Queries.GetOrigenNumbers;

/// <summary>
/// Este Request recupera todos los Origenes del Numero SAI en forma de Listado.
/// </summary>
public record GetOrigenNumbersQuery() : IQuery<List<KeyValuePair>>;
