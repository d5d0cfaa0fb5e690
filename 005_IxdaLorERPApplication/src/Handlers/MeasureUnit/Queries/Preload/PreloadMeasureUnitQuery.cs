using IxdaLor.ERP.Core.Extensions;
using Messages = IxdaLor.ERP.Core.Resources.Messages;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;

namespace IxdaLor.ERP.Application.Handlers.MeasureUnit.Queries.Preload;

/// <summary>
/// استعلام التحميل المسبق لوحدات القياس
/// </summary>
public class PreloadMeasureUnitQuery : IQuery<PreloadModel>;

/// <summary>
/// معالج استعلام التحميل المسبق لوحدات القياس
/// </summary>
public class PreloadMeasureUnitQueryHandler : IQueryHandler<PreloadMeasureUnitQuery, PreloadModel>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;

    /// <summary>
    /// تهيئة معالج استعلام التحميل المسبق لوحدات القياس
    /// </summary>
    /// <param name="unitOfWork">وحدة العمل</param>
    /// <param name="currentUser">المستخدم الحالي</param>
    public PreloadMeasureUnitQueryHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
    }

    /// <summary>
    /// معالجة استعلام التحميل المسبق
    /// </summary>
    /// <param name="request">طلب الاستعلام</param>
    /// <param name="cancellationToken">رمز الإلغاء</param>
    /// <returns>نتيجة الاستجابة</returns>
    public async Task<Response<PreloadModel>> Handle(PreloadMeasureUnitQuery request, CancellationToken cancellationToken)
    {
        // فحص الصلاحية
        if (!_currentUser.HasPermission(EnumPermission.ViewMeasureUnit))
        {
            return Response.Fail<PreloadModel>(state: ResponseState.Forbidden, message: Messages.DontHavePermission);
        }

        // Only the key/value projection is loaded, which is the shape a preload list needs. If
        // there are no measure units, an empty list is returned with success.
        List<KeyValuePair> measureUnits = await _unitOfWork.MeasureUnit.GetAllAsync(AsMeasureUnit.KeyValuePair);

        return Response.Success(new PreloadModel
        {
            MeasureUnits = measureUnits
        });
    }
}
