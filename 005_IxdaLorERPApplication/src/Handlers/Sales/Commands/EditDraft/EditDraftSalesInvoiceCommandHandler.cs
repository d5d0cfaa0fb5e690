using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Sales.Commands.EditDraft;

/// <summary>
/// معالج أمر تعديل مسوّدة فاتورة مبيعات
/// </summary>
public class EditDraftSalesInvoiceCommandHandler : ICommandHandler<EditDraftSalesInvoiceCommand, Guid>
{
    #region Properties

    /// <summary>
    /// The EditModel goes to EditUncertifiedAsync as is, and the Guid it returns identifies the
    /// edited draft.
    /// </summary>
    private readonly ISalesInvoiceBusiness _business;

    #endregion //Properties

    #region Constructors

    /// <summary>
    /// تهيئة نسخة جديدة من معالج الأمر
    /// </summary>
    /// <param name="business">منطق العمل لفواتير المبيعات</param>
    public EditDraftSalesInvoiceCommandHandler(ISalesInvoiceBusiness business)
    {
        // The handler keeps no state, so every edit request depends only on its input and the
        // business layer.
        _business = business;
    }

    #endregion //Constructors

    #region Methods

    /// <summary>
    /// معالجة أمر تعديل مسوّدة فاتورة المبيعات
    /// </summary>
    /// <param name="request">الأمر</param>
    /// <param name="cancellationToken">رمز الإلغاء</param>
    /// <returns>معرف المسوّدة</returns>
    public Task<Response<Guid>> Handle(EditDraftSalesInvoiceCommand request, CancellationToken cancellationToken)
        => _business.EditUncertifiedAsync(request.Input);

    #endregion //Methods
}
