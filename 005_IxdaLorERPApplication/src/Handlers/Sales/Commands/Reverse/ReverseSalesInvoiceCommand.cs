using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.Sales.Commands.Reverse;

/// <summary>
/// أمر عكس فاتورة مبيعات
/// </summary>
/// <param name="InvoiceNumber">رقم الفاتورة</param>
public record ReverseSalesInvoiceCommand(int InvoiceNumber) : ICommand;
