/*
 * Preload request with no parameters, answered with a model holding locker options.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Lockers;

namespace IxdaLor.ERP.Application.Handlers.Locker.Queries.Preload;

public class PreloadLockerQuery : IQuery<PreloadModel>
{
}
