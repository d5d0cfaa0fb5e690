/*
 * Checks an address in order: not blank, at most 254 characters, containing '@' and '.', then
 * parsable by MailAddress. It returns the first failing Arabic message, or (true, null).
 */
using IxdaLor.ERP.Application.Contracts;

namespace IxdaLor.ERP.Infrastructure.Services
{
    public class EmailValidator : IEmailValidator
    {
        public (bool IsValid, string Message) Validate(string? email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return (false, "عنوان البريد الإلكتروني فارغ");

            if (email.Length > 254)
                return (false, "عنوان البريد الإلكتروني يتجاوز 254 حرفاً");

            if (!email.Contains('@') || !email.Contains('.'))
                return (false, "عنوان البريد الإلكتروني لا يحتوي على @ أو .");

            try
            {
                // The object is built only as a parse check; any exception counts as an invalid
                // format.
                var _ = new System.Net.Mail.MailAddress(email);
            }
            catch
            {
                return (false, "تنسيق عنوان البريد الإلكتروني غير صالح");
            }

            return (true, null);
        }
    }
}
