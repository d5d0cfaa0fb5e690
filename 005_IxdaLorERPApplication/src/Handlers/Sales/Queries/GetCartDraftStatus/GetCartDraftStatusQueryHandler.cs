/*
 * Returns a short status of one sales invoice draft for the current user. Handle first requires
 * either the add or the edit invoice permission, then loads the invoice by id through the unit of
 * work. It answers NotFound unless the record exists and belongs to the current user, and
 * otherwise returns a small summary built from the stored record.
 */
using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Sales.Queries.GetCartDraftStatus;

/// <summary>
/// معالج استعلام حالة مسوّدة فاتورة المبيعات
/// </summary>
public class GetCartDraftStatusQueryHandler : IQueryHandler<GetCartDraftStatusQuery, CartStatusModel>
{
    #region Constants

    /// <summary>
    /// The same text is sent whether the draft is missing or owned by someone else, so the caller
    /// cannot tell the two apart.
    /// </summary>
    private const string NotFoundMessage = "المسوّدة غير موجودة أو حُذفت";

    #endregion //Constants

    #region Properties

    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    #endregion //Properties

    #region Constructors

    /// <summary>
    /// تهيئة نسخة جديدة من معالج الاستعلام
    /// </summary>
    /// <param name="unitOfWork">وحدة العمل</param>
    /// <param name="currentUser">المستخدم الحالي</param>
    public GetCartDraftStatusQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    #endregion //Constructors

    #region Methods

    /// <summary>
    /// معالجة الاستعلام وإرجاع حالة المسوّدة
    /// </summary>
    /// <param name="request">الاستعلام</param>
    /// <param name="cancellationToken">رمز الإلغاء</param>
    /// <returns>حالة المسوّدة الموجزة</returns>
    public async Task<Response<CartStatusModel>> Handle(GetCartDraftStatusQuery request, CancellationToken cancellationToken)
    {
        // Either permission is enough; a user holding only the view permission is refused here.
        if (!_currentUser.HasPermission(EnumPermission.AddSalesInvoice) &&
            !_currentUser.HasPermission(EnumPermission.EditSalesInvoice))
            return Response.Fail(ResponseState.Forbidden);

        var draft = await _unitOfWork.SalesInvoices.FindAsync(request.Id, false);

        // A draft owned by another user gets the same NotFound answer as a missing one.
        if (draft == null || draft.UserId != _currentUser.Id)
            return Response.Fail(ResponseState.NotFound, NotFoundMessage);

        // Total is filled from NetValue, not from any other amount on the invoice.
        return Response.Success(new CartStatusModel
        {
            Id = draft.Id,
            Number = draft.Number,
            IsCertified = draft.IsCertified,
            Total = draft.NetValue
        });
    }

    #endregion //Methods
}
