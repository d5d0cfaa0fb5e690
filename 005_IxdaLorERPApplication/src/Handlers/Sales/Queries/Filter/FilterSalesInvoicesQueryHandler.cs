using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Sales.Queries.Filter;

/// <summary>
/// معالج استعلام تصفية فواتير المبيعات
/// </summary>
public class FilterSalesInvoicesQueryHandler : IQueryHandler<FilterSalesInvoicesQuery, IEnumerable<OutputModel>>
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
    public FilterSalesInvoicesQueryHandler(ISalesInvoiceBusiness business, ICurrentUser currentUser)
    {
        _business = business;
        _currentUser = currentUser;
    }

    #endregion //Constructors

    #region Methods

    /// <summary>
    /// معالجة استعلام تصفية فواتير المبيعات
    /// </summary>
    /// <param name="request">الاستعلام</param>
    /// <param name="cancellationToken">رمز الإلغاء</param>
    /// <returns>قائمة بفواتير المبيعات الموجزة</returns>
    public async Task<Response<IEnumerable<OutputModel>>> Handle(FilterSalesInvoicesQuery request, CancellationToken cancellationToken)
    {
        // Filtering uses the same ShowSalesInvoice permission as reading a single invoice, so list
        // and detail access stay consistent.
        if (!_currentUser.HasPermission(EnumPermission.ViewSalesInvoice))
            return Response.Fail(ResponseState.Forbidden);

        // The filter is passed through unchanged. Its validation and the handling of an empty
        // result belong to IndexAsync.
        return await _business.IndexAsync(request.Filter);
    }

    #endregion //Methods
}
