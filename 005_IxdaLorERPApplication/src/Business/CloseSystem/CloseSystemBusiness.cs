using IxdaLor.ERP.Application.Application;

namespace IxdaLor.ERP.Application.Business.CloseSystem
{
    /// <summary>
    /// وحدة إقفال الفترة المالية القديمة (غير مفعّلة).
    /// </summary>
    public class CloseSystemBusiness : Business
    {
        /// <summary>
        /// Only forwards the parameters to the base class; it adds no members of its own.
        /// </summary>
        public CloseSystemBusiness(ApplicationParameters parameters) : base(parameters) { }
    }
}
