using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Sales.Commands.Reverse;

/// <summary>
/// معالج أمر عكس فاتورة مبيعات
/// </summary>
public class ReverseSalesInvoiceCommandHandler : ICommandHandler<ReverseSalesInvoiceCommand>
{
    #region Properties

    /// <summary>
    /// The invoice is identified by its number, not its Guid id. ReverseAsync receives only that
    /// integer and returns its response unchanged.
    /// </summary>
    private readonly ISalesInvoiceBusiness _business;

    #endregion //Properties

    #region Constructors

    /// <summary>
    /// تهيئة نسخة جديدة من معالج الأمر
    /// </summary>
    /// <param name="business">منطق العمل لفواتير المبيعات</param>
    public ReverseSalesInvoiceCommandHandler(ISalesInvoiceBusiness business)
    {
        // The handler keeps no state, and the whole outcome of a reversal comes from the business
        // call.
        _business = business;
    }

    #endregion //Constructors

    #region Methods

    /// <summary>
    /// معالجة أمر عكس فاتورة المبيعات
    /// </summary>
    /// <param name="request">الأمر</param>
    /// <param name="cancellationToken">رمز الإلغاء</param>
    /// <returns>نتيجة عملية العكس</returns>
    public Task<Response> Handle(ReverseSalesInvoiceCommand request, CancellationToken cancellationToken)
        => _business.ReverseAsync(request.InvoiceNumber);

    #endregion //Methods
}
