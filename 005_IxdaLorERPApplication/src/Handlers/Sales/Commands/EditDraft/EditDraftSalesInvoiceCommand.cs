using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.SalesInvoice;

namespace IxdaLor.ERP.Application.Handlers.Sales.Commands.EditDraft;

/// <summary>
/// أمر تعديل مسوّدة فاتورة مبيعات
/// </summary>
/// <param name="Input">بيانات التعديل</param>
public record EditDraftSalesInvoiceCommand(EditModel Input) : ICommand<Guid>;
