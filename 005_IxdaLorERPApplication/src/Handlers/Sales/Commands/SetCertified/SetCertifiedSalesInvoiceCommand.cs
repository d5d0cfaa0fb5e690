using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.SalesInvoice;

namespace IxdaLor.ERP.Application.Handlers.Sales.Commands.SetCertified;

/// <summary>
/// أمر اعتماد فاتورة مبيعات
/// </summary>
/// <param name="Id">معرف الفاتورة</param>
/// <param name="Input">بيانات الإدخال</param>
public record SetCertifiedSalesInvoiceCommand(Guid Id, InputModel Input) : ICommand<KeyValuePair<int, string>>;
