using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Sales.Queries.GetSalesInvoice;

/// <summary>
/// معالج استعلام الحصول على فاتورة مبيعات
/// </summary>
public class GetSalesInvoiceQueryHandler : IQueryHandler<GetSalesInvoiceQuery, ExtendOutputModel>
{
    #region Properties

    private readonly ISalesInvoiceBusiness _business;
    private readonly ICurrentUser _currentUser;

    #endregion //Properties

    #region Constructors

    /// <summary>
    /// تهيئة نسخة جديدة من معالج الاستعلام
    /// </summary>
    /// <param name="business">منطق العمل لفواتير المبيعات</param>
    /// <param name="currentUser">المستخدم الحالي</param>
    public GetSalesInvoiceQueryHandler(ISalesInvoiceBusiness business, ICurrentUser currentUser)
    {
        _business = business;
        _currentUser = currentUser;
    }

    #endregion //Constructors

    #region Methods

    /// <summary>
    /// معالجة استعلام الحصول على فاتورة المبيعات
    /// </summary>
    /// <param name="request">الاستعلام</param>
    /// <param name="cancellationToken">رمز الإلغاء</param>
    /// <returns>تفاصيل فاتورة المبيعات</returns>
    public async Task<Response<ExtendOutputModel>> Handle(GetSalesInvoiceQuery request, CancellationToken cancellationToken)
    {
        // The permission check runs first, so a caller without ShowSalesInvoice gets Forbidden
        // even for an id that does not exist.
        if (!_currentUser.HasPermission(EnumPermission.ViewSalesInvoice))
            return Response.Fail(ResponseState.Forbidden);

        // A missing invoice or any other failure comes back as the response from
        // GetSalesInvoiceAsync; nothing is wrapped or remapped here.
        return await _business.GetSalesInvoiceAsync(request.Id);
    }

    #endregion //Methods
}
