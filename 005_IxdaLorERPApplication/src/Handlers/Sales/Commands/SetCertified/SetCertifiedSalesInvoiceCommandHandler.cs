using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Handlers.Sales.Commands.Create;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Sales.Commands.SetCertified;

/// <summary>
/// معالج أمر اعتماد فاتورة مبيعات
/// </summary>
public class SetCertifiedSalesInvoiceCommandHandler : ICommandHandler<SetCertifiedSalesInvoiceCommand, KeyValuePair<int, string>>
{
    #region Properties

    /// <summary>
    /// Handle attaches the caller's open POS session as the create handler does, then passes the
    /// input and the id to SetCertifiedAsync in that argument order and returns its response as is.
    /// </summary>
    private readonly ISalesInvoiceBusiness _business;
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    #endregion //Properties

    #region Constructors

    /// <summary>
    /// تهيئة نسخة جديدة من معالج الأمر
    /// </summary>
    /// <param name="business">منطق العمل لفواتير المبيعات</param>
    public SetCertifiedSalesInvoiceCommandHandler(ISalesInvoiceBusiness business, IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        // The handler keeps no state of its own, so a single instance can serve any number of
        // certify requests.
        _business = business;
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    #endregion //Constructors

    #region Methods

    /// <summary>
    /// معالجة أمر اعتماد فاتورة المبيعات
    /// </summary>
    /// <param name="request">الأمر</param>
    /// <param name="cancellationToken">رمز الإلغاء</param>
    /// <returns>نتيجة عملية الاعتماد</returns>
    public async Task<Response<KeyValuePair<int, string>>> Handle(SetCertifiedSalesInvoiceCommand request, CancellationToken cancellationToken)
    {
        await CreateSalesInvoiceCommandHandler.AttachOpenSessionAsync(request.Input, _unitOfWork, _currentUser);
        return await _business.SetCertifiedAsync(request.Input, request.Id);
    }

    #endregion //Methods
}
