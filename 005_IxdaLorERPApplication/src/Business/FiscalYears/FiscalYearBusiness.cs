using MediatR;
using IxdaLor.ERP.Core.Domains.FiscalYears;
using IxdaLor.ERP.Core.Models.FiscalYears;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Handlers.FiscalYears.Commands.Create;
using IxdaLor.ERP.Application.Handlers.FiscalYears.Commands.Close;
using IxdaLor.ERP.Application.Handlers.FiscalYears.Queries.GetFiscalYears;

namespace IxdaLor.ERP.Application.Business.FiscalYears
{
    /// <summary>
    /// فئة المنطق التجاري لإدارة السنوات المالية
    /// </summary>
    public class FiscalYearBusiness : Business
    {
        /// <summary>
        /// Create, close and list operations are sent as MediatR requests, so their checks live in
        /// the handlers.
        /// </summary>
        private readonly IMediator _mediator;

        /// <summary>
        /// مُهيئ فئة المنطق التجاري للسنوات المالية
        /// </summary>
        /// <param name="parameters">معاملات التطبيق</param>
        public FiscalYearBusiness(ApplicationParameters parameters) : base(parameters)
        {
            // GetActiveAsync reads the repository directly and bypasses the mediator, so no
            // handler-side permission check applies to it.
            _mediator = parameters.Mediator;
        }

        /// <summary>
        /// إنشاء سنة مالية جديدة
        /// </summary>
        /// <param name="code">كود السنة المالية (2025)</param>
        /// <param name="startDate">بداية السنة المالية</param>
        /// <param name="endDate">نهاية السنة المالية</param>
        /// <returns>استجابة العملية مع أزواج المفاتيح والقيم</returns>
        public Task<Response<KeyValuePair>> CreateAsync(string code, DateTime startDate, DateTime endDate)
            => _mediator.Send(new CreateFiscalYearCommand(code, startDate, endDate));

        /// <summary>
        /// إغلاق السنة المالية
        /// </summary>
        /// <param name="fiscalYearId">معرف السنة المالية المراد إغلاقها</param>
        /// <returns>استجابة العملية</returns>
        public Task<Response> CloseAsync(Guid fiscalYearId)
            => _mediator.Send(new CloseFiscalYearCommand(fiscalYearId));

        /// <summary>
        /// الحصول على جميع السنوات المالية
        /// </summary>
        /// <returns>قائمة بجميع السنوات المالية</returns>
        public Task<Response<IEnumerable<OutputModel>>> GetAllAsync()
            => _mediator.Send(new GetFiscalYearsQuery());

        /// <summary>
        /// الحصول على السنة المالية النشطة
        /// </summary>
        /// <returns>السنة المالية النشطة</returns>
        public Task<FiscalYear?> GetActiveAsync()
            => UnitOfWork.FiscalYears.GetActiveAsync();
    }
}
