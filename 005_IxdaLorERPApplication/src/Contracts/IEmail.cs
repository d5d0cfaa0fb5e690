
namespace IxdaLor.ERP.Application.Contracts
{
    /// <summary>
    /// نوع البريد الإلكتروني
    /// </summary>
    public enum EmailType
    {
        /// <summary>
        /// Explicit values; keep them stable wherever the type is stored or sent.
        /// </summary>
        General = 0,
        Confirmation = 1,
        PasswordReset = 2,
        Welcome = 3,
        Notification = 4
    }

    /// <summary>
    /// واجهة خدمة البريد الإلكتروني
    /// </summary>
    public interface IEmailService
    {
        /// <summary>
        /// إرسال بريد إلكتروني عام
        /// </summary>
        Task<bool> SendEmailAsync(string to, string subject, string body);

        /// <summary>
        /// إرسال بريد تأكيد البريد الإلكتروني
        /// </summary>
        Task<bool> SendEmailConfirmationAsync(string email, string confirmationLink);

        /// <summary>
        /// إرسال بريد إعادة تعيين كلمة المرور
        /// </summary>
        Task<bool> SendPasswordResetAsync(string email, string resetLink);

        /// <summary>
        /// إرسال رمز إعادة تعيين كلمة المرور مع مدة الصلاحية
        /// </summary>
        Task<bool> SendPasswordResetCodeAsync(string email, string userName, string code, int validMinutes);

        /// <summary>
        /// التحقق من وجود البريد الإلكتروني في النظام
        /// </summary>
        Task<bool> ValidateEmailAsync(string email);

        /// <summary>
        /// الحصول على إحصائيات البريد
        /// </summary>
        EmailStatistics GetEmailStatistics();
    }

    /// <summary>
    /// واجهة التحقق من صحة البريد الإلكتروني
    /// </summary>
    public interface IEmailValidator
    {
        /// <summary>
        /// التحقق من صحة البريد الإلكتروني
        /// </summary>
        (bool IsValid, string Message) Validate(string email);
    }

    public interface IEmailSender
    {
        /// <summary>
        /// Unlike IEmailService, the sender address and display name are supplied on every call.
        /// </summary>
        Task<bool> SendAsync(string to, string subject, string body, string fromEmail, string fromName);
    }

    public interface IEmailRateLimiter
    {
        /// <summary>
        /// CanSend only queries. Sends count toward the limit only through RecordSend, so call it
        /// after each successful send.
        /// </summary>
        bool CanSend(string emailAddress);
        void RecordSend(string emailAddress);
        bool IsDailyLimitReached();
        /// <summary>
        /// Reset is not implied by the other members; call this before IsDailyLimitReached.
        /// </summary>
        void ResetDailyCounterIfNewDay();
    }
}
