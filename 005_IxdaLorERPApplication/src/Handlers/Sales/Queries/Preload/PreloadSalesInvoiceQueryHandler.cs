using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Sales.Queries.Preload;

/// <summary>
/// معالج استعلام التحميل المبدئي لفواتير المبيعات
/// </summary>
public class PreloadSalesInvoiceQueryHandler : IQueryHandler<PreloadSalesInvoiceQuery, PreLoadModel>
{
    #region Properties

    private readonly ISalesInvoiceBusiness _business;
    private readonly ICurrentUser _currentUser;

    #endregion //Properties

    #region Constructors

    /// <summary>
    /// تهيئة نسخة جديدة من معالج استعلام التحميل المبدئي
    /// </summary>
    /// <param name="business">منطق العمل لفواتير المبيعات</param>
    /// <param name="currentUser">المستخدم الحالي</param>
    public PreloadSalesInvoiceQueryHandler(ISalesInvoiceBusiness business, ICurrentUser currentUser)
    {
        _business = business;
        _currentUser = currentUser;
    }

    #endregion //Constructors

    #region Methods

    /// <summary>
    /// معالجة استعلام التحميل المبدئي لفواتير المبيعات
    /// </summary>
    /// <param name="request">الاستعلام</param>
    /// <param name="cancellationToken">رمز الإلغاء</param>
    /// <returns>بيانات التحميل المبدئي</returns>
    public async Task<Response<PreLoadModel>> Handle(PreloadSalesInvoiceQuery request, CancellationToken cancellationToken)
    {
        // Checked before any data is loaded, so a user without ShowSalesInvoice gets Forbidden and
        // LoadAsync is never called.
        if (!_currentUser.HasPermission(EnumPermission.ViewSalesInvoice))
            return Response.Fail(ResponseState.Forbidden);

        // The business layer's response, success or failure, is returned unchanged. The request
        // carries nothing the load depends on.
        return await _business.LoadAsync();
    }

    #endregion //Methods
}
