using MediatR;

namespace IxdaLor.ERP.Application.Handlers.Bank.Commands.BuildEvents;

/// <summary>
/// أمر بناء أحداث للبنوك الموجودة بدون EventStore
/// </summary>
public record BuildBankEventsModel : IRequest<bool>;
