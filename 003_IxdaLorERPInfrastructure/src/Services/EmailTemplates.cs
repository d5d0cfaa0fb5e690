/*
 * Builds the HTML for three account mails. Each public method builds a body of paragraphs and
 * passes it to Wrap, which adds the right-to-left document, the title as a heading and a closing
 * note. Every caller-supplied string goes through Encode, so markup in an email, user name, code
 * or link is shown as text.
 */
using System.Net;

namespace IxdaLor.ERP.Infrastructure.Services;

/// <summary>
/// HTML bodies for the account mails (right-to-left, Arabic), used when EnableEmailTemplates is on.
/// </summary>
public static class EmailTemplates
{
    public static string GetEmailConfirmationTemplate(string email, string confirmationLink) =>
        Wrap("تأكيد الحساب",
            $"<p>تم إنشاء حساب للبريد {Encode(email)}.</p><p>لتأكيد الحساب افتح الرابط التالي:</p>{Link(confirmationLink)}");

    public static string GetPasswordResetTemplate(string email, string resetLink) =>
        Wrap("إعادة تعيين كلمة المرور",
            $"<p>طُلبت إعادة تعيين كلمة المرور للحساب {Encode(email)}.</p><p>لتعيين كلمة مرور جديدة افتح الرابط التالي:</p>{Link(resetLink)}");

    /// <summary>
    /// validMinutes is inserted unencoded because it is an int; the code gets its own large,
    /// spaced-out paragraph.
    /// </summary>
    public static string GetPasswordResetCodeTemplate(string userName, string code, int validMinutes) =>
        Wrap("رمز استرداد كلمة المرور",
            $"<p>مرحباً {Encode(userName)}،</p><p>رمز استرداد كلمة المرور:</p><p style=\"font-size:24px;font-weight:bold;letter-spacing:4px\">{Encode(code)}</p><p>الرمز صالح لمدة {validMinutes} دقيقة.</p>");

    /// <summary>
    /// The URL fills both href and the visible text. HtmlEncode also escapes quotes, so a quote in
    /// the URL cannot close the attribute.
    /// </summary>
    private static string Link(string url) => $"<p><a href=\"{Encode(url)}\">{Encode(url)}</a></p>";

    /// <summary>
    /// Null becomes an empty string before encoding, so a missing value leaves a gap instead of
    /// throwing.
    /// </summary>
    private static string Encode(string? text) => WebUtility.HtmlEncode(text ?? string.Empty);

    /// <summary>
    /// The title goes in twice, in &lt;title&gt; and in &lt;h2&gt;, without encoding; the three
    /// callers pass only fixed text.
    /// </summary>
    private static string Wrap(string title, string content) =>
        $"<!DOCTYPE html><html dir=\"rtl\" lang=\"ar\"><head><meta charset=\"utf-8\"><title>{title}</title></head>" +
        $"<body style=\"font-family:Tahoma,Arial,sans-serif\"><h2>{title}</h2>{content}" +
        "<p style=\"color:#888\">إذا لم تطلب ذلك فتجاهل هذه الرسالة.</p></body></html>";
}
