using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.OrigenNumbers;

namespace IxdaLor.ERP.Application.Handlers.OrigenNumber.Queries.GetOrigenNumber;

/// <summary>
/// Este Query Recupera en base a un identificado la informacuión de un Origen del Numero SA de la tabla tramoetapa.
/// </summary>
public record GetOrigenNumberQuery(Guid Id) : IQuery<OutputModel>;
